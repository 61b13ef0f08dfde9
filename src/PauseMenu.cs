/*
 * Toggles pause when the pause button is clicked: time scale 0 with the menu shown, or back to 1
 * with it hidden.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public GameObject pauseButton;
    public GameObject pauseMenu;

    public void OnClick(GameObject button)
    {
        if (button == pauseButton)
        {
            // Any nonzero scale, such as 0.5, counts as running, and resuming always sets 1.
            bool pausing = Time.timeScale != 0;
            Time.timeScale = pausing ? 0 : 1;
            pauseMenu.SetActive(pausing);
        }
    }
}
