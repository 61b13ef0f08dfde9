/*
 * Copies the throttle and steering slider values into axis1 and axis2 each frame, and keeps two
 * held flags that SetAxis1 and SetAxis2 set.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputHandler : MonoBehaviour
{
    public Slider throttleSlider;
    public Slider steeringSlider;
    public float snapAnalogSpeed;
    [HideInInspector] public float axis1;
    [HideInInspector] public float axis2;
    [HideInInspector] public bool onAxis1;
    [HideInInspector] public bool onAxis2;

    void Update()
    {
        // Refreshed only in Update, so a slider change shows in axis1 on the next frame.
        axis1 = throttleSlider.value;
        axis2 = steeringSlider.value;
    }
    public void SetAxis1(bool on)
    {
        onAxis1 = on;
    }
    public void SetAxis2(bool on)
    {
        onAxis2 = on;
    }
}
