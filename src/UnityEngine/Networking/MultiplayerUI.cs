using UnityEngine;
using System.ComponentModel;
using UnityEngine.SceneManagement;

#if ENABLE_UNET
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    [AddComponentMenu("Network/NetworkManagerHUD")]
    [RequireComponent(typeof(NetworkManager))]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MultiplayerUI : MonoBehaviour
    {
		public NetworkManager manager;
		public GameObject hostMenu;
		public GameObject joinMenu;
		public GameObject connecting;
		public GameObject startMenu;
		public UnityEngine.UI.Text hostText;
		public UnityEngine.UI.Text connectingIP;
		public UnityEngine.UI.InputField joinIPText;

	bool connected;
	public PauseMenu pause;
	float timer;
	void Start(){
		if (Network.player.ipAddress == "0.0.0.0") {
		}
		joinIPText.text = PlayerPrefs.GetString ("LastJoinedIP");
		if (PlayerPrefs.GetInt ("AttemptJoin") == 1) {
			if (startMenu != null) {
				startMenu.SetActive (false);
			}
			pause.OnClick (pause.pauseButton);
			Join (joinIPText.textComponent);
		}
	}
	public void Host(){
		manager.connectionConfig.PacketSize = 3000;
		manager.StartHost();
		hostMenu.SetActive (true);
		hostText.text = "IP Adress:\n" +  Network.player.ipAddress;
	}

	public void ShowJoin(){
		joinMenu.SetActive (true);
	}

	public void Join(UnityEngine.UI.Text ip){
		
		manager.networkAddress = ip.text;
		manager.StartClient();
		connectingIP.text = manager.networkAddress;
		connecting.SetActive (true);
		timer = 6f;

	}

	void Update(){
		if (connected && manager.client == null) {
			SceneManager.LoadScene (4);
		}

		if (connecting.activeSelf && manager.client != null && manager.client.isConnected && !connected) {
			timer = 0;
			connectingIP.text = "Connected!";
			PlayerPrefs.SetString ("LastJoinedIP", manager.networkAddress);
			connected = true;
			PlayerPrefs.SetInt ("AttemptJoin", 0);
			if (Time.timeScale == 0) {
				pause.OnClick (pause.pauseButton);
			}
		}

		if (timer > 0) {
			timer -= Time.unscaledDeltaTime;
			if (timer < 0) {
				TimeOut ();
			}
		}
	}

	void TimeOut(){
		manager.StopClient ();
		connecting.SetActive (false);
		if(PlayerPrefs.GetInt ("AttemptJoin") == 1){
			SceneManager.LoadScene(3);
		}
	}

	void OnDestroy(){
		manager.StopHost ();
		manager.StopClient ();
	}

	public void HostClose(){
		SceneManager.LoadScene (SceneManager.GetActiveScene().buildIndex);
	}
}
}
#endif //ENABLE_UNET
