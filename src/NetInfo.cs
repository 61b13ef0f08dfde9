/*
 * Each call to UpdatePlayers records the level in play, adds the local user name to users once,
 * and counts the call in playersJoined.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NetInfo : NetworkBehaviour {

	public string levelInfo = "";
	public List<string> users = new List<string>();
	public int playersJoined;

	public void UpdatePlayers(){
		// In the scene with build index 5, levelInfo is the fixed text Skatepark; in any other it
		// is the saved tempLevel string.
		if (SceneManager.GetActiveScene().buildIndex == 5) {
			levelInfo = "Skatepark";
		} else {
			levelInfo = PlayerPrefs.GetString ("tempLevel");
		}
		string user = PlayerPrefs.GetString ("UserName");
		if (!users.Contains (user)) {
			users.Add (user);
		}
		playersJoined++;
	}
}
