using System;
using UnityEngine;

namespace UndSpritLibrary
{
    /// <summary>
    /// Scales a texture in place. Written by the issue 'Room editor'.
    /// </summary>
    public static class TextureScale
    {
        public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
        {
            throw new NotImplementedException("issue 'Room editor'");
        }
    }
}
