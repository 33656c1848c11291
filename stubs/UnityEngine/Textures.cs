// Stand-in for the Unity engine: textures. A PNG's size is read from its header; its pixels are
// decoded (by the BigGustave package) only when a script reads them. EncodeToJPG writes a baseline
// JPEG through the JpegLibrary package.
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using BigGustave;
using JpegLibrary;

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
            // The format and mipChain are ignored; every texture keeps one float Color per pixel.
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

        /// <summary>Gives the texture a new size; its pixels are then undefined until set.</summary>
        public bool Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            pixels = new Color[width * height];
            return true;
        }

        /// <summary>
        /// Does nothing here, since pixels are read straight from the array, whereas Unity uploads
        /// them to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public static class ImageConversion
    {
        /// <summary>The texture as a JPEG file of quality 75.</summary>
        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            JpegEncoder encoder = new JpegEncoder();
            encoder.SetQuantizationTable(JpegStandardQuantizationTable.ScaleByQuality(JpegStandardQuantizationTable.GetLuminanceTable(JpegElementPrecision.Precision8Bit, 0), 75));
            encoder.SetQuantizationTable(JpegStandardQuantizationTable.ScaleByQuality(JpegStandardQuantizationTable.GetChrominanceTable(JpegElementPrecision.Precision8Bit, 1), 75));
            encoder.SetHuffmanTable(true, 0, JpegStandardHuffmanEncodingTable.GetLuminanceDCTable());
            encoder.SetHuffmanTable(false, 0, JpegStandardHuffmanEncodingTable.GetLuminanceACTable());
            encoder.SetHuffmanTable(true, 1, JpegStandardHuffmanEncodingTable.GetChrominanceDCTable());
            encoder.SetHuffmanTable(false, 1, JpegStandardHuffmanEncodingTable.GetChrominanceACTable());
            encoder.AddComponent(1, 0, 0, 0, 1, 1);
            encoder.AddComponent(2, 1, 1, 1, 1, 1);
            encoder.AddComponent(3, 1, 1, 1, 1, 1);
            encoder.SetInputReader(new YCbCrReader(tex));
            ArrayBufferWriter<byte> output = new ArrayBufferWriter<byte>();
            encoder.SetOutput(output);
            encoder.Encode();
            return output.WrittenSpan.ToArray();
        }

        /// <summary>Hands the encoder 8x8 blocks of Y, Cb or Cr, rows from the top.</summary>
        class YCbCrReader : JpegBlockInputReader
        {
            readonly Texture2D tex;

            public YCbCrReader(Texture2D tex)
            {
                this.tex = tex;
            }

            public override int Width
            {
                get { return tex.width; }
            }

            public override int Height
            {
                get { return tex.height; }
            }

            public override void ReadBlock(ref short blockRef, int componentIndex, int x, int y)
            {
                for (int j = 0; j < 8; j++)
                    for (int i = 0; i < 8; i++)
                    {
                        Color c = tex.GetPixel(x + i, tex.height - 1 - (y + j));
                        float r = c.r * 255, g = c.g * 255, b = c.b * 255;
                        float v = componentIndex == 0 ? 0.299f * r + 0.587f * g + 0.114f * b
                            : componentIndex == 1 ? 128 - 0.168736f * r - 0.331264f * g + 0.5f * b
                            : 128 + 0.5f * r - 0.418688f * g - 0.081312f * b;
                        Unsafe.Add(ref blockRef, j * 8 + i) = (short)Math.Clamp((int)Math.Round(v), 0, 255);
                    }
            }
        }
    }
}
