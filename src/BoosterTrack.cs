/*
 * Spins two wheel transforms every frame and pushes Player-tagged rigidbodies entering its trigger
 * by boostForce.
 */
using UnityEngine;

public class BoosterTrack : MonoBehaviour {

    public Transform wheel1, wheel2;
    public float boostForce;

	void Update () {

        if(wheel1 != null)
        {
            wheel1.Rotate(Vector3.forward * -10);
            wheel2.Rotate(Vector3.forward * 10);
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Rigidbody>())
        {
            if(other.tag == "Player")
            {
                // Vector3.left is converted from local to world space, so the push follows the
                // track's rotation.
                Vector3 direction = transform.TransformDirection(Vector3.left * boostForce);
                other.GetComponent<Rigidbody>().AddForce(direction);
            }
        }
    }
}
