using System.Collections.Generic;
using UnityEngine;

public partial class CombineTextures : MonoBehaviour
{
    public Texture2D blank;
    Texture2D tex1;
    public List<int> groups;
    public List<int> layers;
    public Material carColor;
    public CarParts parts;
    public List<Vector3> colors;
    // Start is called before the first frame update
    void Start()
    {
        // A writable copy of blank, so decals are painted without touching the source texture.
        tex1 = new Texture2D(blank.width, blank.height, TextureFormat.ARGB32, false);
        tex1.wrapMode = TextureWrapMode.Clamp;
        // Changing texture pixels of blank image to dynamic texture
        tex1.SetPixels(blank.GetPixels(0));
        tex1.Apply();
        carColor.mainTexture = tex1;
    }
    public void SetTextures()
    {
        // Starts again from blank each time so earlier decals are not painted twice.
        tex1.SetPixels(blank.GetPixels(0));
        tex1.Apply();
        for (int i = 0; i < groups.Count; i++)
        {
            Texture2D t = tex1;
            // Layers apply in list order, later ones over earlier ones; groups, layers and colors
            // must be the same length.
            AddTex(t, groups[i], layers[i], colors[i]);
        }

        //save tex1 as data string

        Texture2D outTex = new Texture2D(256, 512, TextureFormat.ARGB32, false);
        outTex.SetPixels(tex1.GetPixels());
        // Shrinks to 32x64 by point sampling before encoding, keeping the saved string small.
        TextureScale.Point(outTex, 32, 64);
        outTex.Apply();

        string encodedText = System.Convert.ToBase64String(outTex.GetRawTextureData());
        PlayerPrefs.SetString("MPTexture", encodedText);
        print("Building texture");
    }

    void AddTex(Texture2D baseTex, int group, int t2, Vector3 rgb)
    {
        Color[] pixels = baseTex.GetPixels(0);
        // The decal texture must have at least as many pixels as the base, since both are read by
        // the same index.
        Color[] pixels2 = parts.decals[group].textures[t2].GetPixels(0);

        Color decalColor = new Color(rgb.x, rgb.y, rgb.z, 1);
        for (int i = 0; i < pixels.Length; i++)
        {
            // Fully transparent decal pixels leave the base unchanged.
            if (pixels2[i].a != 0)
            {
                Color tempLerp = decalColor;
                if (pixels[i].a > 0)
                {
                    // Decal alpha weights the mix where the base has colour: alpha 0.25 keeps 75%
                    // of the base.
                    tempLerp = Color.Lerp(decalColor, pixels[i], 1 - pixels2[i].a);
                }
                pixels[i] = new Color(tempLerp.r, tempLerp.g, tempLerp.b, Mathf.Clamp01(pixels[i].a + (pixels2[i].a)));
            }
        }

        tex1.SetPixels(pixels);
        tex1.wrapMode = TextureWrapMode.Clamp;
        // Apply all SetPixel calls
        tex1.Apply();
        carColor.mainTexture = tex1;
    }
}
