/*
 * Adds frame time to raceTime and shows it with two decimals until passedCheckpoints reaches
 * totalCheckpoints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Text timeText;
    public float raceTime;
    public int totalCheckpoints;
    public int passedCheckpoints;
    public List<CheckPoint> checkpoints = new List<CheckPoint>();

    void Update()
    {
        // With totalCheckpoints at 0 the clock never runs, and the text is never written.
        if (passedCheckpoints < totalCheckpoints)
        {
            raceTime += Time.deltaTime;
            timeText.text = raceTime.ToString("0.00");
        }
    }
}
