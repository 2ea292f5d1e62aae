/*
 * Stand-in for the Unity engine's textures: Texture, Texture2D (real pixels of 8 bits a channel,
 * kept bottom row first), RenderTexture (pixels a Camera renders into) and ImageConversion
 * (PNG bytes read and written with the BigGustave package).
 */
using System;
using BigGustave;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public sealed class Texture2D : Texture
    {
        internal TextureFormat m_Format;
        internal Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored, so only one level of pixels is kept, whereas Unity builds a mipmap
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            Resize(width, height);
        }

        internal bool HasAlpha { get { return m_Format != TextureFormat.RGB24; } }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            return m_Pixels[(y % m_Height + m_Height) % m_Height * m_Width + (x % m_Width + m_Width) % m_Width];
        }

        public Color[] GetPixels()
        {
            return (Color[])m_Pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = Stored(color);
            }
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++)
            {
                m_Pixels[i] = Stored(colors[i]);
            }
        }

        /// <summary>Copies the source rectangle of RenderTexture.active (bottom-left origin) to destX, destY.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            if (from == null)
            {
                // Nothing is copied when no RenderTexture is active, whereas Unity then reads from
                // the screen.
                return;
            }
            int x0 = (int)source.x, y0 = (int)source.y;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = x0 + i, sy = y0 + j;
                    if (sx >= 0 && sy >= 0 && sx < from.m_Width && sy < from.m_Height)
                    {
                        SetPixel(destX + i, destY + j, from.m_Pixels[sy * from.m_Width + sx]);
                    }
                }
            }
        }

        /// <summary>
        /// This is empty because pixel writes take effect at once here, while Unity needs Apply to
        /// upload them to the GPU.
        /// </summary>
        public void Apply() { }

        Color Stored(Color c)
        {
            return new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), HasAlpha ? Quantize(c.a) : 1f);
        }

        static float Quantize(float v)
        {
            return Byte(v) / 255f;
        }

        internal static byte Byte(float v)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
        }
    }

    public sealed class RenderTexture : Texture
    {
        static RenderTexture()
        {
            Host.Resetting += () => active = null;
        }

        internal readonly Color[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public static RenderTexture active { get; set; }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var png = PngBuilder.Create(tex.width, tex.height, tex.HasAlpha);
            for (int y = 0; y < tex.height; y++)
            {
                for (int x = 0; x < tex.width; x++)
                {
                    var c = tex.m_Pixels[y * tex.width + x];
                    png.SetPixel(new Pixel(Texture2D.Byte(c.r), Texture2D.Byte(c.g), Texture2D.Byte(c.b), Texture2D.Byte(c.a), false), x, tex.height - 1 - y);
                }
            }
            return png.Save();
        }

        /// <summary>Replaces the texture's size and pixels with the PNG's; false when the bytes are not a PNG.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                // Only PNG is read here, so JPG bytes give false, whereas Unity also loads JPG.
                return false;
            }
            tex.m_Format = TextureFormat.RGBA32;
            tex.Resize(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
            {
                for (int x = 0; x < png.Width; x++)
                {
                    var p = png.GetPixel(x, png.Height - 1 - y);
                    tex.m_Pixels[y * png.Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            }
            return true;
        }
    }
}
