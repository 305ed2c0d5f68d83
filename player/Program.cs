// The player: does Unity's part and no more. It builds what the boot scene holds (VLaunchManager with the entry prefab
// from StreamingAssets/boot.json), runs the stand-in's player loop, and reads console commands for the finger and the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Dalmevia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BouncePlayer
{
    public class GamePlayer
    {
        public void Boot()
        {
            AssetBundle boot = AssetLoader.Load(Path.Combine(Application.streamingAssetsPath, "boot.json"));
            // Reads the asset named entry from the bundle built from boot.json and hands it to a
            // new launch manager.
            new GameObject("LaunchManager").AddComponent<VLaunchManager>().entryPrefab = boot.LoadAsset<GameObject>("entry");
        }

        public void Frames(int n)
        {
            // Stops early once the application asks to quit; an n of zero or less runs no frame.
            for (int i = 0; i < n && !Application.QuitRequested; i++)
            {
                Engine.Frame();
                Input.EndFrame();
            }
        }

        /// <summary>Runs until the screen has not changed for two seconds (at most two minutes of game time).</summary>
        public void Idle()
        {
            string last = null;
            // Samples the screen every 30 frames: four equal samples in a row (120 frames) end the
            // wait, and 240 samples (7200 frames) cap it. Because last starts null, the first
            // sample never counts as still.
            for (int still = 0, i = 0; still < 4 && i < 240 && !Application.QuitRequested; i++)
            {
                Frames(30);
                string now = Screen();
                still = now == last ? still + 1 : 0;
                last = now;
            }
        }

        static bool Visible(Component c)
        {
            Canvas canvas = c.GetComponentInParent<Canvas>();
            // A component is hidden when its object is inactive, when it is a disabled Behaviour,
            // or when the nearest Canvas on or above it is disabled. Components that are not
            // Behaviours skip the enabled test.
            return c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled) && (canvas == null || canvas.enabled);
        }

        /// <summary>
        /// Joins names with slashes from the root down, e.g. Canvas/Panel/OK. Screen and Find use
        /// the same form.
        /// </summary>
        public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        static IEnumerable<Canvas> Canvases(bool world)
        {
            return Engine.RootObjects().SelectMany(g => g.GetComponentsInChildren<Canvas>())
                .Where(c => c.enabled && (c.renderMode == RenderMode.WorldSpace) == world && (c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null));
        }

        /// <summary>What a screen would show: the open panels, top first, with each visible Text and Button; then the world's numbers.</summary>
        public string Screen()
        {
            StringBuilder sb = new StringBuilder();
            // The top canvas comes first: higher camera depth, then higher sortingOrder. A canvas
            // with no world camera counts as depth 0.
            foreach (Canvas c in Canvases(false).OrderByDescending(c => c.worldCamera != null ? c.worldCamera.depth : 0).ThenByDescending(c => c.sortingOrder))
            {
                sb.AppendLine("[" + c.name + "]");
                foreach (Component e in c.GetComponentsInChildren<Component>().Where(e => (e is Text || e is Button) && Visible(e)))
                {
                    Text text = e as Text;
                    // Empty texts are dropped, and line breaks are flattened so each entry stays
                    // on one line.
                    if (text != null && !string.IsNullOrEmpty(text.text)) sb.AppendLine("  text   " + text.text.Replace("\n", " "));
                    Button b = e as Button;
                    if (b != null) sb.AppendLine("  button " + PathOf(b.transform) + (b.interactable ? "" : " (disabled)"));
                }
            }
            foreach (Canvas c in Canvases(true))
            {
                sb.AppendLine("[world " + c.name + "]");
                foreach (Text t in c.GetComponentsInChildren<Text>().Where(t => Visible(t) && !string.IsNullOrEmpty(t.text)))
                {
                    Vector3 p = t.transform.position;
                    // Labels each world text with its parent's name and its position to two
                    // decimals, e.g. Block at (1.00, 2.50): 3.
                    sb.AppendLine(string.Format("  {0} at ({1:F2}, {2:F2}): {3}", t.transform.parent.name, p.x, p.y, t.text));
                }
            }
            return sb.ToString();
        }

        /// <summary>Finds a visible button by its whole path or by the end of it.</summary>
        public GameObject FindButton(string path) { Button b = Find<Button>(path); return b == null ? null : b.gameObject; }

        T Find<T>(string path) where T : Component
        {
            List<T> all = Engine.RootObjects().SelectMany(g => g.GetComponentsInChildren<T>()).Where(Visible).ToList();
            int hash = path.LastIndexOf('#'), n;
            // The suffix counts from 1: OK#2 takes the second visible match whose path is OK or
            // ends in /OK. #0 also gives the first match.
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n))
            {
                // PATH#N: the Nth of the buttons that share the path, in screen order.
                string p = path.Substring(0, hash);
                return all.Where(x => PathOf(x.transform) == p || PathOf(x.transform).EndsWith("/" + p)).Skip(n - 1).FirstOrDefault();
            }
            // Without a suffix, an exact full path wins. Otherwise the last visible match whose
            // path ends with /path is used, so a bare OK finds Canvas/Panel/OK.
            return all.FirstOrDefault(x => PathOf(x.transform) == path) ?? all.LastOrDefault(x => PathOf(x.transform).EndsWith("/" + path));
        }

        public string Command(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return "";
            // Parses with the invariant culture, so 1.5 reads the same on every locale.
            Func<int, float> num = i => float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture);
            switch (w[0])
            {
                // The count is truncated, so frames 2.7 runs two frames. With no count, one frame
                // runs.
                case "frames": Frames(w.Length > 1 ? (int)num(1) : 1); return "";
                case "idle": Idle(); return "";
                case "screen": return Screen();
                case "click":
                    // The words after click are rejoined with spaces, so a path may contain
                    // spaces. One frame runs either way, and a failed click echoes the line back
                    // as refused.
                    GameObject go = FindButton(string.Join(" ", w.Skip(1)));
                    bool ok = go != null && Pointer.Click(go);
                    Frames(1);
                    return ok ? "" : "refused: " + line + "\n";
                case "type":
                    // The second word names the field. The remaining words, rejoined with spaces,
                    // become its text, which is set in one step.
                    InputField field = Find<InputField>(w.Length > 1 ? w[1] : "");
                    bool typed = field != null && field.IsInteractable();
                    if (typed) field.text = string.Join(" ", w.Skip(2));
                    Frames(1);
                    return typed ? "" : "refused: " + line + "\n";
                case "down": Pointer.Down(new Vector2(num(1), num(2))); Frames(1); return "";
                case "drag": Pointer.Drag(new Vector2(num(1), num(2))); Frames(1); return "";
                case "up": Pointer.Up(new Vector2(num(1), num(2))); Frames(1); return "";
                // Escape is held for one frame and released in the next, so it reads as a single
                // press.
                case "back": Input.PressKey(KeyCode.Escape); Frames(1); Input.ReleaseKey(KeyCode.Escape); Frames(1); return "";
                // Focus is lost before the pause is sent. The resume command sends them in the
                // reverse order.
                case "pause": Engine.Broadcast("OnApplicationFocus", false); Engine.Broadcast("OnApplicationPause", true); Frames(1); return "";
                case "resume": Engine.Broadcast("OnApplicationPause", false); Engine.Broadcast("OnApplicationFocus", true); Frames(1); return "";
                default: return "unknown command: " + line + "\n";
            }
        }

        static void Main(string[] args)
        {
            GamePlayer player = new GamePlayer();
            player.Boot();
            // Commands come from the file named by the first argument, otherwise from standard
            // input.
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            bool any = false;
            string line;
            while (!Application.QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                any = true;
                Console.Write(player.Command(line));
            }
            // When no command line was read, waits for the screen to settle and prints it once.
            if (!any)
            {
                player.Idle();
                Console.Write(player.Screen());
            }
        }
    }
}
