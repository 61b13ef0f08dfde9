/*
 * Rebuilds a saved level under this object from the tempLevel string: old children are queued for
 * destruction, then each entry spawns a prefab as a new child.
 */
using System.Globalization;
using UnityEngine;

public class LoadLevel : MonoBehaviour {

	public GameObject[] prefabs;

	public void UnSerializeTemp(){
		// Destroy takes effect at the end of the frame, so childCount does not shrink during this
		// loop.
		for (int i = 0; i < transform.childCount; i++) {
			Destroy (transform.GetChild (i).gameObject);
		}
		// Entries split on ';' hold five comma fields: prefab index, x, y, z and yaw; "0,1,0,2,90"
		// puts prefab 0 at (1, 0, 2) turned 90 degrees about y.
		foreach (string piece in PlayerPrefs.GetString ("tempLevel").Split (new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)) {
			string[] values = piece.Split (',');
			Vector3 position = new Vector3 (Parse (values [1]), Parse (values [2]), Parse (values [3]));
			Instantiate (prefabs [int.Parse (values [0])], position, Quaternion.Euler (0, Parse (values [4]), 0)).transform.parent = transform;
		}
	}

	float Parse(string value){
		// Invariant culture reads '.' as the decimal point whatever the device locale.
		return float.Parse (value, CultureInfo.InvariantCulture);
	}
}
