/*
 * Prefills the join field with the last IP and clears AttemptJoin; Join stores the IP, sets
 * AttemptJoin and loads scene 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelectJoin : MonoBehaviour {

	public InputField joinIPText;

	void Start(){
		joinIPText.text = PlayerPrefs.GetString ("LastJoinedIP");
		PlayerPrefs.SetInt ("AttemptJoin", 0);
	}

	public void Join(Text ip){
		PlayerPrefs.SetString ("LastJoinedIP", ip.text);
		PlayerPrefs.SetInt ("AttemptJoin", 1);
		SceneManager.LoadScene (2);
	}
}
