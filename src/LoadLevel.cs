using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LoadLevel : MonoBehaviour {

	public GameObject[] prefabs;
	List<GameObject> pieces = new List<GameObject>();

	public void UnSerializeTemp(){
		foreach (GameObject piece in pieces) {
			Destroy (piece);
		}
		pieces.Clear ();
		foreach (string piece in PlayerPrefs.GetString ("tempLevel").Split (new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)) {
			string[] values = piece.Split (',');
			Vector3 position = new Vector3 (Parse (values [1]), Parse (values [2]), Parse (values [3]));
			pieces.Add (Instantiate (prefabs [int.Parse (values [0])], position, Quaternion.Euler (0, Parse (values [4]), 0)));
		}
	}

	float Parse(string value){
		return float.Parse (value, CultureInfo.InvariantCulture);
	}
}
