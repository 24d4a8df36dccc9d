// Stand-in for the Unity player: starts the game's scripts on the engine stand-in and runs frames, fed by typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class PlayerOptions
    {
        public string DataPath;        // Application.persistentDataPath (PlayerPrefs file, saves); default: ~/.jets
        public string ScenesPath;      // folder of <name>.scene files; null = none
        public string ResourcesPath;   // Assets/Resources; default: found by walking up from AppContext.BaseDirectory
        public Dictionary<string, string> Hosts = new Dictionary<string, string>();   // "jetsbe.example" -> "http://127.0.0.1:5080"
        public string User;            // sign-in stand-in's local user
        public string Zone;            // Indoors stand-in's zone
        public TextWriter Output;      // where commands and Debug.Log print; default Console.Out
    }

    public class Player : IDisposable
    {
        private readonly PlayerOptions options;
        private readonly StringBuilder printed = new StringBuilder();
        private readonly TextWriter output;
        private bool ended;

        public Player(PlayerOptions options)
        {
            this.options = options;
            output = new Echo(options.Output ?? Console.Out, printed);
        }

        // True once the game called Application.Quit or the `quit` command ran.
        public bool HasQuit { get { return ended || EngineHost.QuitRequested; } }

        public void Start()
        {
            EngineHost.Reset();
            EngineHost.Output = output;
            EngineHost.Options.DataPath = options.DataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jets");
            EngineHost.Options.ScenesPath = options.ScenesPath;
            EngineHost.Options.ResourcesPath = options.ResourcesPath ?? FindResources();
            EngineHost.Options.User = options.User;
            EngineHost.Options.Zone = options.Zone;
            foreach (KeyValuePair<string, string> host in options.Hosts)
                EngineHost.Options.Hosts[host.Key] = host.Value;
            Directory.CreateDirectory(EngineHost.Options.DataPath);
            PlayerPrefs.Load();
            foreach (string assembly in new[] { "Plugins", "Assembly-CSharp" })
                foreach (Type type in Assembly.Load(assembly).GetTypes())
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                            Guard(() => method.Invoke(null, null));
            RunFrames(1);
        }

        private static string FindResources()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "Resources")))
                    return Path.Combine(dir.FullName, "Assets", "Resources");
            return null;
        }

        // Frames of 1/30 s game time; none after the game has quit.
        public void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++)
                EngineHost.RunFrame();
        }

        // One command of the player's table; gives back what it printed.
        public string Execute(string line)
        {
            printed.Clear();
            int comment = line.IndexOf('#');
            if (comment == 0 || (comment > 0 && char.IsWhiteSpace(line[comment - 1])))
                line = line.Substring(0, comment);
            line = line.Trim();
            if (line.Length > 0)
                Guard(() => Run(line));
            return printed.ToString();
        }

        private void Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "wait":
                    RunFrames((int)Math.Round(Number(args[0]) * 30f));
                    break;
                case "click":
                    Use<Button>(rest, "Button", b => b.onClick.Invoke(), () => GUI.Press(rest));
                    break;
                case "toggle":
                    Use<Toggle>(rest, "Toggle", t => t.isOn = !t.isOn, () => false);
                    break;
                case "type":
                    string text = rest.Substring(args[0].Length).Trim();
                    Use<InputField>(args[0], "InputField", f => f.text = text, () => GUI.Type(args[0], text));
                    break;
                case "key":
                    KeyCode code;
                    string key = Enum.TryParse(rest, true, out code) ? Input.Name(code) : rest.ToLowerInvariant();
                    Press(key, null, null);
                    break;
                case "tap":
                    Press("mouse 0", Point(args, 0), null);
                    break;
                case "swipe":
                    Press("mouse 0", Point(args, 0), Point(args, 2));
                    break;
                case "tilt":
                    Input.acceleration = new Vector3(Number(args[0]), Number(args[1]), Number(args[2]));
                    break;
                case "network":
                    EngineHost.NetworkOn = rest == "on";
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Dispose();
                    break;
                default:
                    output.WriteLine("Unknown command: " + line);
                    break;
            }
        }

        private static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
        private static Vector2 Point(string[] args, int at) { return new Vector2(Number(args[at]), Number(args[at + 1])); }

        // Down for a frame, moved over five more when the finger slides, then up.
        private void Press(string key, Vector2? from, Vector2? to)
        {
            if (from.HasValue)
                Input.mousePosition = from.Value;
            Input.Press(key, true);
            RunFrames(1);
            for (int i = 1; to.HasValue && i <= 5; i++)
            {
                Input.mousePosition = from.Value + (i / 5f) * (to.Value - from.Value);
                RunFrames(1);
            }
            Input.Press(key, false);
            RunFrames(1);
        }

        // The first object on screen of that name (or path end) whose control can be used; with none of that name, the control
        // the last GUI pass drew, used in the next frame's pass and its outcome drawn in the one after; else says why none can.
        private void Use<T>(string name, string what, Action<T> act, Func<bool> drawn) where T : Selectable
        {
            List<GameObject> shown = Shown(true);
            GameObject first = null, cover = null;
            foreach (GameObject go in shown)
            {
                string path = PathOf(go);
                if (path != name && !path.EndsWith("/" + name))
                    continue;
                first = first ?? go;
                T control = go.GetComponent<T>();
                if (control != null && control.Usable)
                {
                    cover = Cover(go, shown);
                    if (cover != null)
                        continue;
                    act(control);
                    return;
                }
            }
            if (first == null && drawn())
                RunFrames(2);
            else if (first == null)
                output.WriteLine("Nothing on screen named " + name);
            else if (cover != null)
                output.WriteLine(name + " is under " + PathOf(cover));
            else if (first.GetComponent<T>() == null)
                output.WriteLine(name + " has no " + what);
            else
                output.WriteLine(name + " is not interactable");
        }

        // Active objects in the order of the hierarchy; with onScreen, only those under enabled canvases that a person can see.
        private static List<GameObject> Shown(bool onScreen)
        {
            var found = new List<GameObject>();
            foreach (GameObject go in EngineHost.GameObjects.ToArray())
                if (go.transform.parent == null && go.activeInHierarchy)
                    Walk(go.transform, found, onScreen, false);
            return found;
        }

        private static void Walk(Transform t, List<GameObject> found, bool onScreen, bool underCanvas)
        {
            if (!t.gameObject.activeSelf)
                return;
            if (onScreen)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if ((canvas != null && !canvas.enabled) || (group != null && group.alpha <= 0f) || !(t is RectTransform))
                    return;
                underCanvas |= canvas != null;
            }
            if (!onScreen || (underCanvas && Seen(t)))
                found.Add(t.gameObject);
            foreach (Transform child in t)
                Walk(child, found, onScreen, underCanvas);
        }

        // Drawn where a person can see it: no Graphic of it faded to nothing, its rect not wholly off the screen.
        private static bool Seen(Transform t)
        {
            foreach (Graphic g in t.gameObject.GetComponents<Graphic>())
                if (g.color.a <= 0f)
                    return false;
            Rect r = ScreenRect(t);
            return r.x < UnityEngine.Screen.width && r.x + r.width > 0f && r.y < UnityEngine.Screen.height && r.y + r.height > 0f;
        }

        // World positions of the UI are screen pixels.
        private static Rect ScreenRect(Transform t)
        {
            var corners = new Vector3[4];
            ((RectTransform)t).GetWorldCorners(corners);
            float x0 = corners[0].x, y0 = corners[0].y, x1 = x0, y1 = y0;
            foreach (Vector3 c in corners)
            {
                x0 = Math.Min(x0, c.x);
                y0 = Math.Min(y0, c.y);
                x1 = Math.Max(x1, c.x);
                y1 = Math.Max(y1, c.y);
            }
            return new Rect(x0, y0, x1 - x0, y1 - y0);
        }

        // What takes a tap anywhere on the control instead of it: an enabled image outside it, drawn later on the same canvas,
        // under no CanvasGroup that lets rays through, whose rect holds the control's and is larger. The views leave labels,
        // list items and icons on one default square, so a Text or an image of the control's own size is taken to lie beside it.
        private static GameObject Cover(GameObject control, List<GameObject> shown)
        {
            Rect own = ScreenRect(control.transform);
            Canvas canvas = control.GetComponentInParent<Canvas>();
            for (int i = shown.IndexOf(control) + 1; i < shown.Count; i++)
            {
                Graphic graphic = shown[i].GetComponent<Graphic>();
                if (graphic == null || graphic is Text || !graphic.enabled || Within(shown[i].transform, control.transform)
                    || !CatchesRays(shown[i].transform) || shown[i].GetComponentInParent<Canvas>() != canvas)
                    continue;
                Rect r = ScreenRect(shown[i].transform);
                if (r.x <= own.x && r.y <= own.y && r.x + r.width >= own.x + own.width && r.y + r.height >= own.y + own.height
                    && r.width * r.height > own.width * own.height)
                    return shown[i];
            }
            return null;
        }

        private static bool Within(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
                if (t == ancestor)
                    return true;
            return false;
        }

        private static bool CatchesRays(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                    return false;
            }
            return true;
        }

        private static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        // What a person would see: each UI object with its text, toggle state and usable buttons, then what the last GUI pass drew.
        private void Screen()
        {
            int lines = 0;
            List<GameObject> shown = Shown(true);
            foreach (GameObject go in shown)
            {
                var parts = new List<string>();
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled)
                    parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null && toggle.enabled)
                    parts.Add(toggle.isOn ? "[Toggle on]" : "[Toggle off]");
                Button button = go.GetComponent<Button>();
                if (button != null && button.Usable && Cover(go, shown) == null)
                    parts.Add("[Button]");
                if (parts.Count == 0)
                    continue;
                output.WriteLine(PathOf(go) + " " + string.Join(" ", parts));
                lines++;
            }
            foreach (GUI.Drawn drawn in GUI.LastPass)
            {
                output.WriteLine("\"" + drawn.text.Replace("\n", "\\n") + "\"" + (drawn.kind == "Button" ? " [Button]" : drawn.kind == "TextField" ? " [TextField]" : ""));
                lines++;
            }
            if (lines == 0)
                output.WriteLine("(nothing on screen)");
        }

        // An exception from the game is logged as Unity does, and the run goes on.
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Quit: OnApplicationQuit, every object destroyed, PlayerPrefs saved, the world cleared.
        public void Dispose()
        {
            if (ended)
                return;
            ended = true;
            EngineHost.Broadcast("OnApplicationQuit", null, false);
            foreach (GameObject go in EngineHost.GameObjects.ToArray())
                if (go.transform.parent == null)
                    Guard(() => UnityEngine.Object.DestroyImmediate(go));
            PlayerPrefs.Save();
            EngineHost.Reset();
        }

        // Writes to the output and keeps a copy of what the current command printed.
        private class Echo : TextWriter
        {
            private readonly TextWriter target;
            private readonly StringBuilder copy;

            public Echo(TextWriter target, StringBuilder copy)
            {
                this.target = target;
                this.copy = copy;
            }

            public override Encoding Encoding { get { return target.Encoding; } }

            public override void Write(char value)
            {
                target.Write(value);
                copy.Append(value);
            }

            public override void Write(string value)
            {
                target.Write(value);
                copy.Append(value);
            }
        }
    }
}
