using System;
using System.Globalization;
using System.Text;
using Tellaren;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Valve.Interop;

namespace Player
{
    /// <summary>
    /// The typed commands: each moves the pointer, presses keys or uGUI controls, and runs the frames
    /// that take; "screen" tells what the last frame showed.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Runs one frame per call. Frames stops calling it once Quit is set, so no frame runs
        /// after a quit.
        /// </summary>
        readonly Action frame;
        /// <summary>
        /// How many sound, URL and Steam records "screen" has already printed, so each record is
        /// reported once only.
        /// </summary>
        int soundsSeen, urlsSeen, steamSeen;

        /// <param name="frame">Runs one frame (and, in the player, waits for its time).</param>
        public Commands(Action frame)
        {
            this.frame = frame;
        }

        public bool Quit { get; private set; }

        /// <summary>Carries out one command line; gives back what it prints.</summary>
        public string Execute(string line)
        {
            // Splits on spaces and drops empty pieces. A blank line prints nothing and runs no
            // frame.
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
                return string.Empty;
            string said = Run(a, line);
            // Adds "quit" when this command, or a quit request raised during its frames, ended the
            // run, so whoever reads the output sees the end.
            return Quit ? said + "quit\n" : said;
        }

        string Run(string[] a, string line)
        {
            switch (a[0])
            {
                case "click":
                    // The pointer moves and a frame runs before the press. Each change of button
                    // state gets its own frame, so the UI sees the move, the press and the release
                    // as separate events.
                    Point(N(a[1]), N(a[2]));
                    Frames(1);
                    Input.SetMouseButton(true);
                    Frames(1);
                    Input.SetMouseButton(false);
                    Frames(1);
                    break;
                case "drag":
                    Point(N(a[1]), N(a[2]));
                    Frames(1);
                    Input.SetMouseButton(true);
                    Frames(1);
                    // Ten even steps from the start point to the end point. From (0,0) to
                    // (100,50), step 3 lands at (30,15).
                    for (int i = 1; i <= 10; i++)
                    {
                        Point(N(a[1]) + (N(a[3]) - N(a[1])) * i / 10, N(a[2]) + (N(a[4]) - N(a[2])) * i / 10);
                        Frames(1);
                    }
                    Input.SetMouseButton(false);
                    Frames(1);
                    break;
                case "move":
                    Point(N(a[1]), N(a[2]));
                    Frames(1);
                    break;
                case "key":
                    Input.SetKey(a[1], true);
                    // Types the key's character as well as holding the key. The key stays down for
                    // the given number of frames, one when none is given.
                    Input.Type(a[1]);
                    Frames(a.Length > 2 ? (int)N(a[2]) : 1);
                    Input.SetKey(a[1], false);
                    Frames(1);
                    break;
                case "press":
                    GameObject b = GameObject.Find(a[1]);
                    // Only a present, interactable Button is clicked. Anything else prints a
                    // message and runs no frame.
                    if (b == null || b.GetComponent<Button>() == null || !b.GetComponent<Button>().interactable)
                        return "no button " + a[1] + " to press\n";
                    Engine.Guard(b.GetComponent<Button>().onClick.Invoke);
                    Frames(1);
                    break;
                case "set":
                    // The value is the rest of the line after the control's name, with its inner
                    // spaces kept. The search starts at 4, past "set ", so "set NameInputField My
                    // room" gives "My room".
                    return Set(a[1], line.Trim().Substring(line.Trim().IndexOf(a[1], 4) + a[1].Length).Trim());
                case "pick":
                    // Only the first list found is used. Items are numbered from 1, so "pick 1" is
                    // Items[0].
                    foreach (ListView list in Engine.FindAll<ListView>())
                    {
                        int n = (int)N(a[1]);
                        if (n < 1 || n > list.Items.Count)
                            return "no item " + n + "\n";
                        Engine.Guard(() => list.Items[n - 1].OnPointerClick(new PointerEventData()));
                        Frames(1);
                        return string.Empty;
                    }
                    return "no list\n";
                case "wait":
                    Frames((int)N(a[1]));
                    break;
                case "screen":
                    return Screen();
                case "quit":
                    Quit = true;
                    Engine.Quit();
                    return string.Empty;
                default:
                    return "unknown command " + a[0] + "\n";
            }
            return string.Empty;
        }

        string Set(string name, string value)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
                return "no control " + name + "\n";
            if (go.GetComponent<Slider>() != null)
                Engine.Guard(() => go.GetComponent<Slider>().value = N(value));
            else if (go.GetComponent<Dropdown>() != null)
                Engine.Guard(() => go.GetComponent<Dropdown>().value = (int)N(value));
            else if (go.GetComponent<InputField>() != null)
                go.GetComponent<InputField>().text = value;
            else
                return "no control " + name + "\n";
            Frames(1);
            return string.Empty;
        }

        /// <summary>
        /// Stops early once Quit is set. A quit the application requested during a frame ends the
        /// run here, just as the "quit" command does.
        /// </summary>
        void Frames(int n)
        {
            for (int i = 0; i < n && !Quit; i++)
            {
                frame();
                if (Application.quitRequested)
                {
                    Quit = true;
                    Engine.Quit();
                }
            }
        }

        static void Point(float x, float y)
        {
            // Commands count y from the top, and the mouse position counts it from the bottom.
            // With a height of 600, y 100 becomes 500.
            Input.SetMousePosition(x, UnityEngine.Screen.height - y);
        }

        static float N(string s)
        {
            // The invariant culture makes "0.5" read the same on every machine. Text that is not a
            // number throws.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        string Screen()
        {
            StringBuilder o = new StringBuilder();
            // The page is the dialog page's type name. If one of the canvases exists, its name
            // replaces it, and the last one found wins.
            GameManager gm = GameObject.Find("root").GetComponent<GameManager>();
            string page = gm.getDialogPage() == null ? null : gm.getDialogPage().GetType().Name;
            foreach (string canvas in new[] { "CanvasSettings", "CanvasEditorRoomList", "CanvasCloneRoomList" })
                if (GameObject.Find(canvas) != null)
                    page = canvas;
            o.AppendLine("page: " + page);
            // Drawn calls are listed by depth, highest first. Calls without content are left out.
            foreach (DrawCall d in System.Linq.Enumerable.OrderByDescending(GUI.Drawn, d => d.depth))
                if (!string.IsNullOrEmpty(d.content))
                    o.AppendLine("  " + d);
            foreach (Text t in Engine.FindAll<Text>())
                if (t.enabled && t.text.Length > 0 && t.GetComponent<ListItem>() == null)
                    o.AppendLine("  ui " + t.gameObject.name + " \"" + t.text + "\"");
            foreach (ListView list in Engine.FindAll<ListView>())
                for (int i = 0; i < list.Items.Count; i++)
                    o.AppendLine("  item " + (i + 1) + " \"" + list.Items[i].Label + "\"" + (list.Items[i] == list.SelectedItem ? " selected" : string.Empty));
            foreach (Selectable s in Engine.FindAll<Selectable>())
                o.AppendLine("  ui " + s.gameObject.name + (s.interactable ? string.Empty : " disabled") + Value(s));
            // Only records added since the last "screen" are printed.
            for (; soundsSeen < AudioSource.Played.Count; soundsSeen++)
                o.AppendLine("sound " + AudioSource.Played[soundsSeen]);
            for (; urlsSeen < Application.openedURLs.Count; urlsSeen++)
                o.AppendLine("url " + Application.openedURLs[urlsSeen]);
            for (; steamSeen < SteamClient.Recorded.Count; steamSeen++)
                o.AppendLine("steam " + SteamClient.Recorded[steamSeen]);
            return o.ToString();
        }

        static string Value(Selectable s)
        {
            if (s is Slider sl)
                return " " + sl.value;
            if (s is Dropdown d)
                return " " + d.value + " of " + d.options.Count + " \"" + d.captionText.text + "\"";
            if (s is InputField f)
                return " \"" + f.text + "\"";
            return string.Empty;
        }
    }
}
