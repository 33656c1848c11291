// Stand-in for the Unity engine: textures. A PNG's size is read from its header; its pixels are
// decoded (by the BigGustave package) only when a script reads them.
using System;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] png;
        Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        Texture2D()
        {
        }

        /// <summary>A small all-white texture, for filling rectangles.</summary>
        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "white", pixels = new[] { Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white } };

        internal static Texture2D FromPng(byte[] data)
        {
            Texture2D t = new Texture2D();
            t.png = data;
            t.width = ReadBigEndian(data, 16);
            t.height = ReadBigEndian(data, 20);
            return t;
        }

        static int ReadBigEndian(byte[] d, int at)
        {
            return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
        }

        /// <summary>Pixels row by row from the bottom row up, as Unity keeps them.</summary>
        Color[] Pixels
        {
            get
            {
                if (pixels == null)
                {
                    pixels = new Color[width * height];
                    Png image = Png.Open(new MemoryStream(png));
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            Pixel p = image.GetPixel(x, height - 1 - y);
                            pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                        }
                }
                return pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
                Pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            throw new NotImplementedException("issue 'Room editor'");
        }
    }
}
