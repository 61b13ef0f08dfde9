/*
 * Extends NetworkManager to fit the scene to networked play. Starting a server or connecting as a
 * client hides the replay, leaderboard and online-time UI outside build index 5. Each server
 * connection makes netInfo refresh its players after 0.2 s. Connecting as a client schedules
 * LoadLevel, which loads or sets up the scene named by netInfo.levelInfo.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class HostServer : NetworkManager {
	
	int playerCount;
	public GameObject replays;
	public GameObject replayUserUI;
	public GameObject bestLaps;
	public GameObject bestLapTime;
	public GameObject leaderboardButton;
	public GameObject onlineTime;
	public NetInfo netInfo;
	public LoadLevel level;
	public Restart reset;
	public PauseMenu pause;
	/// <summary>
	/// Set only in OnStartServer, so LoadLevel skips loading the temporary level on the host.
	/// </summary>
	bool isServer;

	public override void OnStartServer ()
	{
		base.OnStartServer ();
		if (SceneManager.GetActiveScene().buildIndex != 5) {
			replays.SetActive (false);
			replayUserUI.SetActive (false);
			bestLaps.SetActive (true);
			bestLapTime.SetActive (false);
			leaderboardButton.SetActive (false);
			onlineTime.SetActive (false);
		}
		isServer = true;
	}

	int connectionCount;
	public override void OnServerConnect (NetworkConnection conn)
	{
		base.OnServerConnect (conn);
		netInfo.Invoke ("UpdatePlayers", 0.2f);
		// The first connection, counted from zero, leaves a pause as it is; any later one resumes
		// a game paused with timeScale 0.
		if (connectionCount != 0) {
			if (Time.timeScale == 0) {
				pause.OnClick (pause.pauseButton);
			}
		}
		connectionCount++;
	}

	public override void OnClientConnect (NetworkConnection conn)
	{
		print ("Joined Server");
		base.OnClientConnect (conn);
		Invoke ("LoadLevel", 0.1f);
		if (SceneManager.GetActiveScene().buildIndex != 5) {
			replays.SetActive (false);
			replayUserUI.SetActive (false);
			bestLaps.SetActive (true);
			bestLapTime.SetActive (false);
			leaderboardButton.SetActive (false);
			onlineTime.SetActive (false);
		}
	}

	void LoadLevel(){
		if (netInfo.levelInfo == "Skatepark") {
			if (SceneManager.GetActiveScene().buildIndex != 5) {
				if (PlayerPrefs.GetInt ("FreeRoamUnlocked") == 1) {
					PlayerPrefs.SetInt ("AttemptJoin", 1);
					SceneManager.LoadScene (5);
				} else {
					SceneManager.LoadScene (4);
				}
			} else {
				PlayerPrefs.SetInt ("IsOnline", 1);
			}
		} 
		else {
			// While levelInfo is empty, LoadLevel reschedules itself every 0.1 s until it is
			// filled.
			if (netInfo.levelInfo != string.Empty) {
				if (SceneManager.GetActiveScene().buildIndex == 5) {
					PlayerPrefs.SetInt ("AttemptJoin", 1);
					SceneManager.LoadScene (2);
				} else {
					PlayerPrefs.SetInt ("IsOnline", 1);
					// A pure client stores the level in tempLevel with UseTemp set and
					// unserializes it before the restart below.
					if (!isServer) {
						PlayerPrefs.SetInt ("UseTemp", 1);
						PlayerPrefs.SetString ("tempLevel", netInfo.levelInfo);
						level.UnSerializeTemp ();
					}
					reset.Invoke ("OnClick", 0.1f);
				}
			} else {
				Invoke ("LoadLevel", 0.1f);
			}
		}
	}
}
