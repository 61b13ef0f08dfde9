// Stand-in for the TextureScale helper script (outside code): resizes a texture in place by point sampling.
namespace UnityEngine
{
    public static class TextureScale
    {
        public static void Point(Texture2D tex, int newWidth, int newHeight)
        {
            Color[] scaled = new Color[newWidth * newHeight];
            for (int y = 0; y < newHeight; y++)
                for (int x = 0; x < newWidth; x++)
                    scaled[y * newWidth + x] = tex.pixels[y * tex.height / newHeight * tex.width + x * tex.width / newWidth];
            tex.width = newWidth;
            tex.height = newHeight;
            tex.pixels = scaled;
        }
    }
}
