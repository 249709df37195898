// Stand-in for Unity's textures, sprites and text assets (the engine is not available here). Texture2D keeps real
// pixels, row 0 at the bottom as in Unity; PNG/JPG go through StbImageSharp / StbImageWriteSharp.
using System;
using System.IO;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0, R8G8B8_UNorm = 7, R8G8B8A8_UNorm = 8 }
}

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public virtual GraphicsFormat graphicsFormat { get { return GraphicsFormat.R8G8B8A8_UNorm; } }
    }

    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only one level of pixels is kept, whereas Unity allocates the
        /// mipmap levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Init(width, height, textureFormat);
        }
        public Texture2D(int width, int height, GraphicsFormat format, bool mipChain)
        {
            Init(width, height, format == GraphicsFormat.R8G8B8_UNorm ? TextureFormat.RGB24 : TextureFormat.RGBA32);
        }

        void Init(int w, int h, TextureFormat f)
        {
            width = w; height = h; format = f;
            pixels = new Color32[w * h];
            if (f == TextureFormat.RGB24) for (int i = 0; i < pixels.Length; i++) pixels[i].a = 255;
        }

        public override GraphicsFormat graphicsFormat
        {
            get { return format == TextureFormat.RGB24 ? GraphicsFormat.R8G8B8_UNorm : GraphicsFormat.R8G8B8A8_UNorm; }
        }

        Color32 Stored(Color32 c) { if (format == TextureFormat.RGB24) c.a = 255; return c; }

        public Color GetPixel(int x, int y)
        {
            x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels[y * width + x] = Stored(color);
        }

        public Color[] GetPixels()
        {
            Color[] result = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++) result[i] = pixels[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Stored(colors[i]);
        }

        /// <summary>
        /// Both Apply overloads do nothing, unlike Unity, which uploads the pixels to the GPU;
        /// reads here see SetPixel changes without calling Apply.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        // New size, pixels cleared.
        public bool Reinitialize(int width, int height)
        {
            Init(width, height, format);
            return true;
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Init(img.Width, img.Height, TextureFormat.RGBA32);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int d = (y * width + x) * 4;
                    rgba[d] = c.r; rgba[d + 1] = c.g; rgba[d + 2] = c.b; rgba[d + 3] = c.a;
                }
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        // Copies from RenderTexture.active (the blank screen when none) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sw = rt != null ? rt.width : Screen.width;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    Color32 c = rt != null ? rt.pixels[sy * sw + sx] : new Color32(0, 0, 0, 255);
                    SetPixel(destX + x, destY + y, c);
                }
        }
    }

    public class RenderTexture : Texture
    {
        internal Color32[] pixels;
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            // depth is ignored, whereas Unity uses it for the bits of the depth buffer.
            this.width = width; this.height = height;
            pixels = new Color32[width * height];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // pivot is dropped, unlike Unity, which stores it on the sprite.
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return new StreamReader(new MemoryStream(data)).ReadToEnd(); } }
        public byte[] bytes { get { return data; } }
    }
}
