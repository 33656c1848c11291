// Stand-in for the Unity engine: the immediate-mode GUI. Nothing is rendered; each call of a frame
// is recorded in GUI.Drawn so that the start program can print what the frame showed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public RectOffset padding { get; } = new RectOffset();

        /// <summary>A plain metric: each character is half the font size wide, a line 1.2 sizes high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : font != null ? font.fontSize : 13;
            int length = content.text == null ? 0 : content.text.Length;
            return new Vector2(length * size * 0.5f, size * 1.2f);
        }
    }

    /// <summary>One thing a frame drew: a text, a texture or a box, with its screen rectangle.</summary>
    public class DrawCall
    {
        public string kind;
        public Rect rect;
        public string content;
        public int depth;
        public int alpha;
        public float angle;
        /// <summary>For a texture drawn from a strip of frames: which frame, and of how many.</summary>
        public int frame, frames;

        public override string ToString()
        {
            string a = alpha < 255 ? " alpha " + alpha : string.Empty;
            string t = angle != 0 ? " turned " + angle : string.Empty;
            string f = frames > 1 ? " frame " + frame + "/" + frames : string.Empty;
            return kind + " " + rect + " \"" + content + "\"" + f + a + t;
        }
    }

    /// <summary>The GUI's transform; here only a rotation is kept.</summary>
    public struct Matrix4x4
    {
        internal float angle;
    }

    public static class GUIUtility
    {
        /// <summary>Turns what is drawn next by the angle in degrees.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            GUI.matrix = new Matrix4x4 { angle = GUI.matrix.angle + angle };
        }
    }

    public static class GUI
    {
        public static readonly List<DrawCall> Drawn = new List<DrawCall>();

        public static int depth { get; set; }
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("text", position, text);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Record("box", position, text);
        }

        /// <summary>True in the frame the mouse button is released over it.</summary>
        public static bool Button(Rect position, string text)
        {
            Record("button", position, text);
            Vector3 m = Input.mousePosition;
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("texture", position, image == null ? null : image.name);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            Record("texture", position, image == null ? null : image.name);
            DrawCall d = Drawn[Drawn.Count - 1];
            d.frames = (int)System.Math.Round(1 / texCoords.width);
            d.frame = (int)(texCoords.x / texCoords.width + 0.001f);
        }

        static void Record(string kind, Rect position, string content)
        {
            Drawn.Add(new DrawCall { kind = kind, rect = position, content = content, depth = depth, alpha = (int)System.Math.Round(color.a * 255), angle = matrix.angle });
        }

        internal static void BeginFrame()
        {
            Drawn.Clear();
            depth = 0;
            color = Color.white;
            matrix = new Matrix4x4();
        }

        internal static void Reset()
        {
            BeginFrame();
        }
    }
}
