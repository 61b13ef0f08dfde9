/*
 * Synchronises a networked car's look. The local player reads its saved parts from PlayerPrefs and
 * sends them 0.2 s after start, and again whenever netInfo reports more joined players. A client
 * sends them through CmdUpdateParts, which checks the indices, relays them to the clients with
 * RpcUpdateParts and applies them on the server; the host calls the RPC directly. The component
 * also waits for the player's name in the user list to pick a start offset and restart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NetCarParts : NetworkBehaviour {

	public CarParts carParts;
	public GameObject[] carTypes;
	public MeshFilter bodyFilter;
	public MeshFilter spoilerFilter;
	public MeshFilter[] rimFilters;
	public MeshRenderer mainRender;
	public MeshRenderer spoilerRender;
	public Material bodyMat;
	public Material rimMat;
	public Material spoilerMat;
	public NetInfo info;
	int players;
	public int joinPos;

	/// <summary>
	/// Size of the body texture rebuilt from the sent bytes; at ARGB32 that is 32*64*4 = 8192
	/// bytes.
	/// </summary>
	int width = 32; int height = 64;

	/// <summary>
	/// Index into carTypes; AnimatePlayer reads it to pick which chassis' wheels to animate.
	/// </summary>
	public int currentChassis;

	// Use this for initialization
	void Start () {
		info = GameObject.Find ("NetInfo").GetComponent<NetInfo>();
		carParts = GameObject.FindGameObjectWithTag ("CarParts").GetComponent<CarParts> ();
		if(isLocalPlayer){
			players = info.playersJoined;
			Invoke("UpdateStuff", 0.2f);
			GetPlayerPosition ();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// A rise in playersJoined resends the parts, so players who joined later also receive this
		// car's look.
		if(isLocalPlayer && info.playersJoined > players){
			Invoke ("UpdateStuff", 0.2f);
			players = info.playersJoined;
			print ("Update Vehicle");
		}
		
	}

	void GetPlayerPosition(){
		// Retries every 0.1 s until the saved UserName appears in info.users.
		if (!info.users.Contains (PlayerPrefs.GetString ("UserName"))) {
			Invoke ("GetPlayerPosition", 0.1f);
		} else {
			joinPos = info.users.IndexOf (PlayerPrefs.GetString ("UserName")) + 1;
			// Spreads players to alternating sides. List index 0 gives joinPos 1 and offset 0,
			// index 1 gives joinPos 2 and +1, index 2 gives joinPos 3 and -1, and index 3 gives
			// joinPos 4 and +2. The offset is this number times 1.3.
			int wholeNum = joinPos / 2;
			print (wholeNum);
			if (joinPos % 2 == 1) {
				wholeNum = -wholeNum;
			}

			Restart reset = null;
			// Scene 5 uses the Restart on FreeCanvas, and every other scene uses the one on
			// RaceCanvas.
			if(SceneManager.GetActiveScene().buildIndex != 5){
				reset = GameObject.Find ("RaceCanvas").GetComponent<Restart> ();
			}
			if (SceneManager.GetActiveScene().buildIndex == 5) {
				reset = GameObject.Find ("FreeCanvas").GetComponent<Restart> ();
			}
			reset.startPosOffset = wholeNum * 1.3f;
			reset.OnClick ();
		}
	}

	byte[] StringToByte(string raw){
		return System.Convert.FromBase64String (raw);
	}

	void UpdateStuff(){
		int car = PlayerPrefs.GetInt ("currentCar");

		// Keys are prefixed with the car number, so car 2 reads 2chassisType.
		currentChassis = PlayerPrefs.GetInt (car + "chassisType");
		int body = PlayerPrefs.GetInt (car + "bodyType");
		int spoiler = PlayerPrefs.GetInt (car + "spoilerType");
		int rim = PlayerPrefs.GetInt (car + "rimType");
		int micro = PlayerPrefs.GetInt (car + "micro");
		// MPTexture holds Base64 text, which is decoded into the raw texture bytes.
		byte[] tex = StringToByte (PlayerPrefs.GetString ("MPTexture"));

		if (!isServer) {
			CmdUpdateParts (car, currentChassis, body, spoiler, rim, bodyMat.color, rimMat.color, spoilerMat.color, micro, tex);
		} else {
			RpcUpdateParts (car, currentChassis, body, spoiler, rim, bodyMat.color, rimMat.color, spoilerMat.color, micro, tex);
		}
	}

	/// <summary>
	/// False for a null list or an index outside 0..Count-1, for example index 3 on a list of 3.
	/// </summary>
	static bool InRange<T>(System.Collections.Generic.IList<T> list, int index){
		return list != null && index >= 0 && index < list.Count;
	}

	bool PartsInRange(int chas, int body, int spoiler, int rim){
		return InRange (carTypes, chas) && InRange (carParts.bodies, body) && InRange (carParts.spoilers, spoiler) && InRange (carParts.rims, rim);
	}

	[Command]
	public void CmdUpdateParts(int currentCar, int currentChas, int currentBody, int currentSpoiler, int currentRim, Color mainCol, Color rimCol, Color spoilerCol, int micro, byte[] tex){
		// Indices from the client are checked against carTypes and the part lists before any relay
		// or use, and any index out of range drops the whole update.
		if (!PartsInRange (currentChas, currentBody, currentSpoiler, currentRim)) {
			return;
		}
		// Relays to the clients first, then applies the same changes to the server's copy.
		RpcUpdateParts (currentCar, currentChas, currentBody, currentSpoiler, currentRim, mainCol, rimCol, spoilerCol, micro, tex);

		bodyFilter.mesh = carParts.bodies [currentBody];
		spoilerFilter.mesh = carParts.spoilers [currentSpoiler];
		foreach (MeshFilter i in rimFilters) {
			i.mesh = carParts.rims [currentRim];
		}

		// Only the chosen chassis stays active.
		foreach (GameObject i in carTypes) {
			i.SetActive (false);
		}
		carTypes [currentChas].SetActive (true);

		spoilerRender.materials [0].color = spoilerCol;
		mainRender.materials [0].color = mainCol;
		Texture2D t = new Texture2D (width, height, TextureFormat.ARGB32, false);
		t.LoadRawTextureData (tex);
		t.Apply ();
		mainRender.materials [0].mainTexture = t;
		foreach(MeshFilter i in rimFilters){
			// Rim colour goes to the second material of each rim renderer.
			i.GetComponent<MeshRenderer> ().materials [1].color = rimCol;
		}

		if (micro == 1) {
			// A micro value of 1 halves the car's scale.
			transform.localScale = Vector3.one * 0.5f;
		} else {
			transform.localScale = Vector3.one;
		}
		currentChassis = currentChas;

	}

	[ClientRpc]
	public void RpcUpdateParts (int currentCar, int currentChas, int currentBody, int currentSpoiler, int currentRim, Color mainCol, Color rimCol, Color spoilerCol, int micro, byte[] tex){
		if (!PartsInRange (currentChas, currentBody, currentSpoiler, currentRim)) {
			return;
		}
		bodyFilter.mesh = carParts.bodies [currentBody];
		spoilerFilter.mesh = carParts.spoilers [currentSpoiler];
		foreach (MeshFilter i in rimFilters) {
			i.mesh = carParts.rims [currentRim];
		}

		foreach (GameObject i in carTypes) {
			i.SetActive (false);
		}
		carTypes [currentChas].SetActive (true);

		spoilerRender.materials [0].color = spoilerCol;
		mainRender.materials [0].color = mainCol;
		Texture2D t = new Texture2D (width, height, TextureFormat.ARGB32, false);
		t.LoadRawTextureData (tex);
		t.Apply ();
		mainRender.materials [0].mainTexture = t;
		foreach(MeshFilter i in rimFilters){
			i.GetComponent<MeshRenderer> ().materials [1].color = rimCol;
		}

		if (micro == 1) {
			transform.localScale = Vector3.one * 0.5f;
		} else {
			transform.localScale = Vector3.one;
		}
		currentChassis = currentChas;

	}
}
