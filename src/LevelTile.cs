/*
 * Holds the name and title texts, level number and download button of one level entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTile : MonoBehaviour
{
    public Text Name;
    public Text Title;
    public int levelNumber;
    public GameObject downloadButton;
}
