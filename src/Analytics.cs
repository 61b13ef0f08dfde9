/*
 * Counts named events in PlayerPrefs; Awake publishes the latest instance in a static field.
 */
using UnityEngine;

public class Analytics : MonoBehaviour
{
    public static Analytics instance;

    void Awake()
    {
        instance = this;
    }

    public void UpdateValue(string valueName)
    {
        // A name never stored reads as 0, so its first call stores 1.
        PlayerPrefs.SetInt(valueName, PlayerPrefs.GetInt(valueName) + 1);
    }
}
