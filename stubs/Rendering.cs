// Stand-in for Unity's rendering and audio components: they hold what the scripts set and draw or play nothing.
// Texture2D keeps its pixels in memory, with raw data of 4 bytes a pixel in its format's byte order.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32, ARGB32 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Object
    {
        internal Color[] pixels;
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureFormat format { get; }
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        int Wrap(int v, int size) => wrapMode == TextureWrapMode.Clamp ? Math.Min(Math.Max(v, 0), size - 1) : (v % size + size) % size;
        public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];
        public Color[] GetPixels(int miplevel = 0) => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }

        public byte[] GetRawTextureData()
        {
            byte[] raw = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                float[] order = format == TextureFormat.ARGB32 ? new[] { c.a, c.r, c.g, c.b } : new[] { c.r, c.g, c.b, c.a };
                for (int k = 0; k < 4; k++) raw[i * 4 + k] = (byte)Mathf.RoundToInt(Mathf.Clamp01(order[k]) * 255);
            }
            return raw;
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length != pixels.Length * 4) throw new ArgumentException("Not enough data provided (" + data.Length + " bytes, " + pixels.Length * 4 + " needed)");
            for (int i = 0; i < pixels.Length; i++)
            {
                float p0 = data[i * 4] / 255f, p1 = data[i * 4 + 1] / 255f, p2 = data[i * 4 + 2] / 255f, p3 = data[i * 4 + 3] / 255f;
                pixels[i] = format == TextureFormat.ARGB32 ? new Color(p1, p2, p3, p0) : new Color(p0, p1, p2, p3);
            }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture2D mainTexture;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component
    {
        public Material[] materials = { new Material() };
        /// <summary>
        /// The getter returns the stored material itself; Unity's copies it for this renderer on
        /// first access.
        /// </summary>
        public Material material { get => materials[0]; set => materials[0] = value; }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        // Orthographic: the screen point lies on the camera's plane, and the ray goes along its forward.
        public Ray ScreenPointToRay(Vector3 position)
        {
            // This stub has no perspective mode; a Unity camera is perspective unless orthographic
            // is set.
            float unit = orthographicSize / (Screen.height / 2f);
            Vector3 origin = transform.position + transform.right * ((position.x - Screen.width / 2f) * unit) + transform.up * ((position.y - Screen.height / 2f) * unit);
            return new Ray(origin, transform.forward);
        }
    }

    public class AudioSource : Component
    {
        public float volume = 1, pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true after Play here; Unity reports false when there is no clip or the
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}
