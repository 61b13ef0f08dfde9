/*
 * Eases the slider back toward zero whenever it is not held; SetBool sets whether it is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class CenterSlider : MonoBehaviour
{
    public Slider slider;
    public InputHandler input;
    bool holdingSlider;

    // Update is called once per frame
    void Update()
    {
        if (!holdingSlider)
        {
            // Each frame closes a fraction deltaTime times snapAnalogSpeed of the remaining gap,
            // so 0.02 times 5 closes 10%, giving an exponential return that never quite reaches
            // zero.
            slider.value = Mathf.Lerp(slider.value, 0, Time.deltaTime * input.snapAnalogSpeed);
        }
    }
    public void SetBool(bool on)
    {
        holdingSlider = on;
    }
}
