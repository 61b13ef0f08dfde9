/*
 * Sets two engine sounds each frame. source2 follows how far the wheels' summed angular speed
 * divided by 4 differs from the body's angular speed, and source1 follows the magnitude of the
 * throttle axis.
 */
using UnityEngine;

public class MotorSound : MonoBehaviour {
	public Rigidbody parent;
	public Rigidbody[] wheels;
	public AudioSource source1;
	public AudioSource source2;
	public Controls rcControls;
	public float rollingVolumeMult;
	public float rollingPitchMult;

	public float pitchMult;
	public float pitchStart;
	public float volumeMult;

	// Update is called once per frame
	void Update () {

		float wheelSpeed = 0;
		foreach(Rigidbody i in wheels) {
			wheelSpeed += i.angularVelocity.magnitude;
		}

		wheelSpeed /= 4;
		wheelSpeed -= parent.angularVelocity.magnitude;
		wheelSpeed = Mathf.Abs (wheelSpeed);

		source2.volume = wheelSpeed * rollingVolumeMult;
		source2.pitch = wheelSpeed * rollingPitchMult;
		// Rolling pitch is kept within 0.5 to 1.8 however fast the wheels spin.
		source2.pitch = Mathf.Clamp (source2.pitch, 0.5f, 1.8f);


		source1.volume = Mathf.Abs(rcControls.axis1) * volumeMult - 0.06f;
		source1.pitch = Mathf.Abs(rcControls.axis1) * pitchMult + pitchStart;
	}
}
