/*
 * Race checkpoint that adds itself to a Timer's count and list at start. On trigger entry it
 * counts once toward passedCheckpoints and plays a ding. It also turns its two markers green until
 * Reset clears the pass and turns them red.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    public Timer raceTimer;
    private bool passed = false;
    public MeshRenderer mat;
    public MeshRenderer mapMat;
    public AudioSource ding;
    // Start is called before the first frame update
    void Start()
    {
        //find self and add to checkpoints
        if (raceTimer)
        {
            // Both the counter and the list are only touched when a timer is assigned, so a
            // checkpoint without one never counts toward the race.
            raceTimer.totalCheckpoints += 1;
            raceTimer.checkpoints.Add(this);
        }

    }
    private void OnTriggerEnter(Collider other)
    {
        // The passed flag stops a second entry from counting again until Reset clears it.
        if (raceTimer && !passed)
        {
            raceTimer.passedCheckpoints += 1;
            passed = true;
            // The ding is skipped only when the SoundFX preference is exactly 1; an unset key
            // reads as 0, so sound plays by default.
            if (PlayerPrefs.GetInt("SoundFX") != 1)
            {
                ding.Play();
            }
        }
        // Recoloring runs on every trigger entry, even with no timer or after the first pass;
        // index 1 is the mesh's second material slot.
        mat.materials[1].color = Color.green;
        mapMat.material.color = Color.green;
    }
    public void Reset()
    {
        passed = false;
        mat.materials[1].color = Color.red;
        mapMat.material.color = Color.red;
    }
}
