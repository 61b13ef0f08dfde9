/*
 * Puts the Player-tagged car back at the start, moved sideways by startPosOffset along
 * start.right, and stops its motion. When a timer is set, it also zeroes race time and checkpoint
 * count and resets each checkpoint the timer lists.
 */
using UnityEngine;

public class Restart : MonoBehaviour
{
    public Transform start;
    public Timer raceTimer;
    public float startPosOffset;

    public void OnClick()
    {
        GameObject car = GameObject.FindGameObjectWithTag("Player");
        car.transform.position = start.position + start.right * startPosOffset;
        car.transform.rotation = start.rotation;
        Rigidbody body = car.GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        // False when no timer is assigned or it was destroyed, leaving race state as it is.
        if (raceTimer)
        {
            raceTimer.raceTime = 0;
            raceTimer.passedCheckpoints = 0;
            foreach (CheckPoint checkpoint in raceTimer.checkpoints)
            {
                checkpoint.Reset();
            }
        }
    }
}
