/*
 * Builds the car's paint texture by layering decal textures over a blank base, then stores a copy
 * for other uses. Start creates a writable copy of blank and assigns it to the carColor material,
 * so Start must run before SetTextures. SetTextures resets to blank and calls AddTex for each
 * matching entry of groups, layers and colors. It then saves a base64 string of the result's raw
 * bytes under MPTexture in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombineTextures : MonoBehaviour
{
    public Texture2D blank;
    Texture2D combinedTex;
    public List<int> groups;
    public List<int> layers;
    public Material carColor;
    public CarParts parts;
    public List<Vector3> colors;
    // Start is called before the first frame update
    void Start()
    {
        // The working texture matches blank's size, has no mipmaps and clamps at the edges, so
        // decals on the border do not wrap.
        combinedTex = new Texture2D(blank.width, blank.height, TextureFormat.ARGB32, false);
        combinedTex.wrapMode = TextureWrapMode.Clamp;
        // Changing texture pixels of blank image to dynamic texture
        combinedTex.SetPixels(blank.GetPixels(0));
        combinedTex.Apply();
        carColor.mainTexture = combinedTex;
    }
    public void SetTextures()
    {
        // Resetting to blank first means each call rebuilds from scratch instead of stacking over
        // the previous result.
        combinedTex.SetPixels(blank.GetPixels(0));
        combinedTex.Apply();
        // groups, layers and colors are read by the same index, so colors and layers must be at
        // least as long as groups.
        for (int i = 0; i < groups.Count; i++)
        {
            AddTex(combinedTex, groups[i], layers[i], colors[i]);
        }

        //save combinedTex as data string

        Texture2D outTex = new Texture2D(256, 512, TextureFormat.ARGB32, false);
        // SetPixels needs combinedTex to hold exactly 256 by 512 pixels, so blank must be that
        // size for this copy to work.
        outTex.SetPixels(combinedTex.GetPixels());
        // The call receives 32 and 64 as its target width and height.
        TextureScale.Point(outTex, 32, 64);
        outTex.Apply();

        // The raw bytes of the ARGB32 texture are encoded as base64 text, since PlayerPrefs stores
        // only strings, ints and floats.
        string encodedText = System.Convert.ToBase64String(outTex.GetRawTextureData());
        PlayerPrefs.SetString("MPTexture", encodedText);
        print("Building texture");
    }

    void AddTex(Texture2D baseTex, int group, int layer, Vector3 rgb)
    {
        Color[] pixels = baseTex.GetPixels(0);
        // The decal must have the same pixel count as the base, because its pixels are read by the
        // base's index.
        Color[] decalPixels = parts.decals[group].textures[layer].GetPixels(0);

        Color decalColor = new Color(rgb.x, rgb.y, rgb.z, 1);
        for (int i = 0; i < pixels.Length; i++)
        {
            // Fully transparent decal pixels leave the base untouched.
            if (decalPixels[i].a != 0)
            {
                Color tempLerp = decalColor;
                // On a transparent base the decal color is used as is; on an opaque one the two
                // are mixed by decal alpha, e.g. alpha 0.5 gives the midpoint of both colors.
                if (pixels[i].a > 0)
                {
                    tempLerp = Color.Lerp(decalColor, pixels[i], 1 - decalPixels[i].a);
                }
                // Alpha adds up and is clamped to 1, so alpha 1 stays 1 and a decal of alpha 0.3
                // on an empty pixel leaves 0.3.
                pixels[i] = new Color(tempLerp.r, tempLerp.g, tempLerp.b, Mathf.Clamp01(pixels[i].a + (decalPixels[i].a)));
            }
        }

        // Results are written to combinedTex, not to baseTex, which matches only because
        // SetTextures passes combinedTex.
        combinedTex.SetPixels(pixels);
        combinedTex.wrapMode = TextureWrapMode.Clamp;
        // Apply all SetPixel calls
        combinedTex.Apply();
        carColor.mainTexture = combinedTex;
    }
}
