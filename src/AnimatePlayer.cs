/*
 * Each frame turns the movement of baseRot into wheel animation for the chassis chosen by
 * parts.currentChassis: the distance travelled since the previous frame spins every wheel, and the
 * change in yaw steers both hubs.
 */
using UnityEngine;

public class AnimatePlayer : MonoBehaviour {

	[System.Serializable]
	public struct animParts {
		public	Transform rHub;
		public	Transform lHub;
		public	Transform[] wheels;
	}

	public animParts[] carTypes;

	int currentVehicle;

	public NetCarParts parts;

	public float spinSpeed;
	public float steerAmount;
	float lastRot;
	public Transform baseRot;

	float steerAngle;
	Vector3 lastPos;

	// Update is called once per frame
	void Update () {
		float mag = Vector3.Distance (lastPos, baseRot.position);
		float rotDiff = lastRot - baseRot.eulerAngles.y;
		foreach (Transform i in carTypes[parts.currentChassis].wheels) {
			i.Rotate (Vector3.up * mag * spinSpeed, Space.Self);
		}

		// Eases toward the yaw change times steerAmount at a rate of deltaTime*2, then clamps to
		// ±55 degrees, and both hubs share that angle.
		steerAngle = Mathf.Lerp (steerAngle, rotDiff * steerAmount, Time.deltaTime * 2f);
		steerAngle = Mathf.Clamp (steerAngle, -55f, 55f);
		carTypes [parts.currentChassis].rHub.localEulerAngles = Vector3.forward * steerAngle;
		carTypes [parts.currentChassis].lHub.localEulerAngles = Vector3.forward * steerAngle;


		lastPos = baseRot.position;
		lastRot = baseRot.eulerAngles.y;
	}
}
