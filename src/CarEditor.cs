/*
 * Recolors the car part whose button was last selected. Select stores the button, and ColorChange
 * compares it with the four known buttons to tint the body, rim or spoiler material. For the decal
 * button, it instead replaces the last decal color in combine and rebuilds the textures.
 */
using UnityEngine;

public class CarEditor : MonoBehaviour
{
    public GameObject cGO;
    public GameObject bodyButton;
    public GameObject rimButton;
    public GameObject spoilerButton;
    public GameObject decalButton;
    public Material bodyMat;
    public Material rimMat;
    public Material spoilerMat;
    public CombineTextures combine;

    public void Select(GameObject button)
    {
        cGO = button;
    }

    public void ColorChange(Color color)
    {
        if (cGO == bodyButton)
        {
            bodyMat.color = color;
        }
        else if (cGO == rimButton)
        {
            rimMat.color = color;
        }
        else if (cGO == spoilerButton)
        {
            spoilerMat.color = color;
        }
        else if (cGO == decalButton)
        {
            // Only the red, green and blue parts are kept and alpha is dropped; an empty colors
            // list gives index -1 and the assignment throws.
            combine.colors[combine.colors.Count - 1] = new Vector3(color.r, color.g, color.b);
            combine.SetTextures();
        }
    }
}
