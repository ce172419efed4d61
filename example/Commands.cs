using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Turns the typed commands into frames, touches and keys, and prints what the screen holds.
    /// </summary>
    public static class Commands
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Runs one command line; returns false when the line is not a command.</summary>
        public static bool Execute(string line, TextWriter output)
        {
            // Runs of spaces or tabs count as one separator, so extra whitespace between words
            // changes nothing.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // A blank line or one starting with # is accepted as a command that does nothing, so
            // scripts may hold comments and empty lines.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            // A missing argument, a bad number or key name, or an unknown swipe direction all end
            // in the catch below, and such a line still counts as a command.
            try
            {
                switch (words[0])
                {
                    case "tap":
                        Tap(ScreenPointOf(words[1]));
                        return true;
                    case "drag":
                        // Offsets use the invariant culture, so 1.5 means one and a half whatever
                        // the machine's locale.
                        Drag(ScreenPointOf(words[1]), new Vector2(float.Parse(words[2], Inv), float.Parse(words[3], Inv)), 6);
                        return true;
                    case "swipe":
                        Swipe(words[1]);
                        return true;
                    case "doubletap":
                        // Two full taps at the centre, four frames in all, with no wait between
                        // them.
                        Tap(Centre);
                        Tap(Centre);
                        return true;
                    case "key":
                        // Key names match KeyCode members regardless of case. The frame after
                        // queueing lets the game see the key.
                        Host.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        Host.Frame();
                        return true;
                    case "wait":
                        Host.Run(float.Parse(words[1], Inv));
                        return true;
                    case "show":
                        Show(output);
                        return true;
                }
            }
            catch (Exception e)
            {
                output.WriteLine("error: " + e.Message);
                return true;
            }
            // Only here is false returned. Errors thrown by a known command still return true.
            output.WriteLine("error: unknown command " + words[0]);
            return false;
        }

        static Vector2 Centre
        {
            // At 960 by 640 this is (480, 320).
            get { return new Vector2(Screen.width / 2f, Screen.height / 2f); }
        }

        /// <summary>
        /// Began and Ended go out on separate frames, always as touch 0.
        /// </summary>
        static void Tap(Vector2 point)
        {
            Host.QueueTouch(0, point, TouchPhase.Began);
            Host.Frame();
            Host.QueueTouch(0, point, TouchPhase.Ended);
            Host.Frame();
        }

        /// <summary>
        /// Takes steps + 2 frames. With steps 6 and by (60, 0), the Moved points lie at x +10, +20
        /// up to +60, so the last Moved already sits where Ended lands.
        /// </summary>
        static void Drag(Vector2 from, Vector2 by, int steps)
        {
            Host.QueueTouch(0, from, TouchPhase.Began);
            Host.Frame();
            for (int i = 1; i <= steps; i++)
            {
                Host.QueueTouch(0, from + by * (i / (float)steps), TouchPhase.Moved);
                Host.Frame();
            }
            Host.QueueTouch(0, from + by, TouchPhase.Ended);
            Host.Frame();
        }

        static void Swipe(string direction)
        {
            // A third of the screen height, also for left and right: at 640 pixels high, that is
            // about 213 pixels either way.
            float d = Screen.height / 3f;
            Vector2 by;
            switch (direction)
            {
                case "left": by = new Vector2(-d, 0); break;
                case "right": by = new Vector2(d, 0); break;
                case "up": by = new Vector2(0, d); break;
                case "down": by = new Vector2(0, -d); break;
                default: throw new ArgumentException("swipe left|right|up|down");
            }
            // Three steps make five frames from Began to Ended.
            Drag(Centre, by, 3);
        }

        /// <summary>The active object of that name, one on the screen with a collider first.</summary>
        public static GameObject Find(string name)
        {
            List<GameObject> found = Host.SceneObjects().Where(o => o.name == name && o.activeInHierarchy).ToList();
            // The order of preference is on screen with an enabled collider, then on screen, then
            // any active match.
            GameObject best = found.FirstOrDefault(o => OnScreen(o) && o.collider != null && o.collider.enabled)
                ?? found.FirstOrDefault(OnScreen) ?? found.FirstOrDefault();
            if (best == null)
                throw new ArgumentException("no active object named " + name);
            return best;
        }

        /// <summary>Whether the object is active and its middle is in the main camera's view.</summary>
        public static bool OnScreen(GameObject go)
        {
            if (!go.activeInHierarchy)
                return false;
            // A GUIText is placed in viewport fractions rather than the world, so it counts as on
            // screen. With no main camera, every active object does.
            if (go.GetComponent<GUIText>() != null || Camera.main == null)
                return true;
            Vector3 world = go.collider != null ? go.collider.bounds.center : go.transform.position;
            Vector3 view = Camera.main.WorldToViewportPoint(world);
            // z > 0 drops points behind the camera, whose x and y could otherwise land in range.
            return view.z > 0 && view.x >= 0 && view.x <= 1 && view.y >= 0 && view.y <= 1;
        }

        static Vector2 ScreenPointOf(string name)
        {
            GameObject go = Find(name);
            // GUIText positions are fractions of the screen: (0.5, 0.5) at 960 by 640 gives (480,
            // 320).
            if (go.GetComponent<GUIText>() != null)
                return new Vector2(go.transform.position.x * Screen.width, go.transform.position.y * Screen.height);
            Vector3 world = go.collider != null ? go.collider.bounds.center : go.transform.position;
            // With no main camera this throws, and Execute reports it as an error.
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            return new Vector2(screen.x, screen.y);
        }

        /// <summary>The texts on the screen, then one line of the game's state.</summary>
        public static void Show(TextWriter output)
        {
            foreach (GameObject go in Host.SceneObjects())
            {
                if (!OnScreen(go))
                    continue;
                TextMesh mesh = go.GetComponent<TextMesh>();
                GUIText gui = go.GetComponent<GUIText>();
                // A TextMesh counts only while its renderer is enabled. Otherwise the GUIText's
                // text, if any, is used.
                string text = mesh != null && go.renderer != null && go.renderer.enabled ? mesh.text : gui != null ? gui.text : null;
                if (string.IsNullOrEmpty(text))
                    continue;
                MenuButton button = go.GetComponent<MenuButton>();
                // Line breaks become " / " so each object keeps to one output line.
                output.WriteLine("text " + go.name + ": " + text.Replace("\n", " / ") + (button != null && button.Marked ? " [marked]" : ""));
            }
            output.WriteLine(State());
        }

        public static string State()
        {
            List<string> s = new List<string>();
            s.Add("scene=" + Application.loadedLevelName);
            GameManager manager = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
            s.Add("state=" + (manager != null ? manager.State.ToString() : "-"));
            // The menu is named only while a GameManager exists and the active element is itself
            // active.
            s.Add("menu=" + (MenuManager.ActiveElement != null && manager != null && MenuManager.ActiveElement.gameObject.activeInHierarchy ? MenuManager.ActiveElement.name : "-"));
            s.Add("coins=" + UserData.coins);
            s.Add("diamonds=" + UserData.upgradeLevel_diamonds);
            s.Add("run_coins=" + global::Hud.Coins);
            s.Add("score=" + global::Hud.Score);
            CharacterManager characters = (CharacterManager)UnityEngine.Object.FindObjectOfType(typeof(CharacterManager));
            if (characters != null)
                s.Add("lives=" + characters.Life + "/" + characters.MaxLife);
            global::Hud hud = (global::Hud)UnityEngine.Object.FindObjectOfType(typeof(global::Hud));
            if (hud != null && hud.PowerUpsText != null)
                s.Add("powerups=[" + hud.PowerUpsText.text.Replace("\n", ", ").Trim(' ', ',') + "]");
            PlayerMove player = (PlayerMove)UnityEngine.Object.FindObjectOfType(typeof(PlayerMove));
            if (player != null)
            {
                s.Add("lane=" + player.currentSpline);
                // The invariant culture keeps the decimal point a dot on every locale.
                s.Add("pos=" + player.pos.ToString("0.0", Inv));
                s.Add("speed=" + player.speed.ToString("0.00", Inv));
                s.Add(player.IsDead ? "dead" : "alive");
                if (player.isJumping)
                    s.Add("jumping");
                if (player.isRolling)
                    s.Add("rolling");
            }
            WorldManager world = (WorldManager)UnityEngine.Object.FindObjectOfType(typeof(WorldManager));
            if (world != null && world.currentNode != null)
                s.Add("segment=" + world.currentNode.NodePrefab.name + (world.BonusLevelEnabled ? " bonus" : ""));
            return "state: " + string.Join(" ", s);
        }
    }
}
