/*
 * Smooths a networked object by lerping from the previous NetworkTransform target to the latest
 * one over the interval measured between the last two syncs.
 */
using UnityEngine.Networking;
using UnityEngine;

public class LerpMovement : MonoBehaviour {

	public NetworkTransform nwt;
	public float timeDiff;
	public float prevSync;
	public float timer;
	Vector3 syncPos, lastPos;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (nwt.targetSyncPosition != syncPos) {
			lastPos = syncPos;
			syncPos = nwt.targetSyncPosition;
		}

		if (nwt.lastSyncTime != prevSync) {
			timeDiff = nwt.lastSyncTime - prevSync;
			prevSync = nwt.lastSyncTime;
			timer = 0;
		}

		timer += Time.deltaTime;

		// Example: with syncs 0.1 s apart, 0.05 s after the latest one this gives 0.5, which
		// places the object halfway.
		float amt = timer / timeDiff;

		transform.position = Vector3.Lerp (lastPos, syncPos, amt);
	}
}
