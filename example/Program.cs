/*
 * Builds the race scene, holds the throttle at full and steps 200 frames. It passes one checkpoint
 * every 50 frames and prints wheel spin, engine pitch, race time and checkpoint count every 25
 * frames, eight lines in all.
 */
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        RaceScene scene = new RaceScene();
        // The player holds the throttle slider at full.
        scene.input.throttleSlider.value = 1;
        scene.input.SetAxis1(true);
        scene.throttle.SetBool(true);
        // Find returns the first live object of that name in creation order.
        Rigidbody wheel = GameObject.Find("TireFR").GetComponent<Rigidbody>();
        int passed = 0;
        for (int frame = 1; frame <= 200; frame++)
        {
            Engine.Step();
            // Checkpoints 0, 1 and 2 are passed at frames 50, 100 and 150; at frame 200 passed
            // equals the array length of 3, so nothing more is sent.
            if (frame % 50 == 0 && passed < scene.checkpoints.Length)
            {
                scene.Pass(passed++);
            }
            if (frame % 25 == 0)
            {
                MonoBehaviour.print("frame " + frame + ": wheel spin " + wheel.angularVelocity.magnitude.ToString("0.0") + " rad/s, engine pitch "
                    + scene.motor.source1.pitch.ToString("0.00") + ", race time " + scene.timer.timeText.text + " s, checkpoints "
                    + scene.timer.passedCheckpoints + "/" + scene.timer.totalCheckpoints);
            }
        }
    }
}
