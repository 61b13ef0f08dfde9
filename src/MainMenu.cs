/*
 * Drives the main menu through an orthographic UI camera eased between a start view and an edit
 * view, chosen by editVehicle. It picks 3D menu buttons by raycasting on mouse release. The play
 * button switches to the edit view and shows the edit controls after 0.5 s, and the edit button
 * sets PlayOrEdit and loads scene 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour {

	public Camera UICam;
	public GameObject playButton;
	public GameObject editButton;
	public GameObject aboutButton;

	public GameObject editControls;
	public GameObject splashScreen;
	public Vector3 editPosition;
	Vector3 startPosition;

	[HideInInspector]
	public bool editVehicle;

	void Start(){
		startPosition = UICam.transform.position;
		// Returning with FromGame set to 1 hides the splash, clears the flag and snaps straight to
		// the edit view instead of easing.
		if(PlayerPrefs.GetInt ("FromGame") == 1){
			splashScreen.SetActive (false);
			PlayerPrefs.SetInt ("FromGame", 0);
			editVehicle = true;
			Invoke ("enableEditor", 0f);
			UICam.orthographicSize = 2f;
			UICam.transform.position = editPosition;
		}
	}

	void Update(){
		if (editVehicle) {
			// Lerping by deltaTime*4 each frame closes a fixed share of the remaining gap, so size
			// and position approach their targets gradually.
			UICam.orthographicSize = Mathf.Lerp (UICam.orthographicSize, 2f, Time.deltaTime * 4f);
			UICam.transform.position = Vector3.Lerp (UICam.transform.position, editPosition, Time.deltaTime * 4f);
		} else {
			UICam.orthographicSize = Mathf.Lerp (UICam.orthographicSize, 6f, Time.deltaTime * 4f);
			UICam.transform.position = Vector3.Lerp (UICam.transform.position, startPosition, Time.deltaTime * 4f);
		}

		if (Input.GetMouseButtonUp (0)) {
			Ray ray = UICam.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 100f)) {
				if (hit.collider.gameObject == playButton) {
					editVehicle = true;
					Invoke ("enableEditor", 0.5f);
				} else if (hit.collider.gameObject == editButton) {
					PlayerPrefs.SetInt ("PlayOrEdit", 1);
					SceneManager.LoadScene (3);
				} else if (hit.collider.gameObject == aboutButton) {

				}
			}
		}
	}

	void enableEditor(){
		editControls.SetActive (true);
	}
}
