using UnityEngine;

/// <summary>
/// Textures the GUI draws itself, given in the scene.
/// </summary>
public class ResHolder : MonoBehaviour
{
    public Texture2D[] textures;

    public Texture2D FindTexture(string name)
    {
        foreach (Texture2D t in textures)
            if (t != null && t.name == name)
                return t;
        return null;
    }
}
