using UnityEngine;

namespace UndSpritLibrary
{
    /// <summary>
    /// Scales a texture in place, each new pixel blended from the four old ones around it.
    /// </summary>
    public static class TextureScale
    {
        public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
        {
            Color[] old = tex.GetPixels();
            int w = tex.width, h = tex.height;
            Color[] scaled = new Color[newWidth * newHeight];
            // The first pixel maps to the first and the last to the last. For 4 old columns and 7
            // new ones the ratio is 0.5, so new column 3 blends old columns 1 and 2 equally. A
            // single new column samples column 0.
            float ratioX = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0;
            float ratioY = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0;
            for (int y = 0; y < newHeight; y++)
            {
                float fy = y * ratioY;
                // Clamped because the last new row lands exactly on the old last row and must not
                // read past it.
                int y0 = (int)fy, y1 = System.Math.Min(y0 + 1, h - 1);
                float ty = fy - y0;
                for (int x = 0; x < newWidth; x++)
                {
                    float fx = x * ratioX;
                    int x0 = (int)fx, x1 = System.Math.Min(x0 + 1, w - 1);
                    float tx = fx - x0;
                    scaled[y * newWidth + x] = Lerp(Lerp(old[y0 * w + x0], old[y0 * w + x1], tx), Lerp(old[y1 * w + x0], old[y1 * w + x1], tx), ty);
                }
            }
            // The old pixels were read before this line, since Resize leaves the texture's content
            // undefined.
            tex.Resize(newWidth, newHeight);
            tex.SetPixels(scaled);
            tex.Apply();
        }

        private static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
