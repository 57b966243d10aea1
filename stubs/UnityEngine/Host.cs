// Stand-in of Unity's player, as text: reads one command a line, plays frames, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Each frame advances game time by exactly this step, however long the frame takes to
        /// play; Unity's player measures the real time between frames.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        const string Usage = "commands: press KEY | hold KEY[+KEY...] SECONDS | mouse DX DY | click | button NAME | wait SECONDS";

        public static IReadOnlyList<Exception> Errors => Engine.errors;
        public static bool QuitRequested => Application.quitRequested;

        public static void Load(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            SceneManager.Process();
        }

        public static void Reset() => Engine.Reset();

        static void Frame(IEnumerable<KeyCode> keys, Vector2 mouse = default, bool click = false)
        {
            Input.held = new HashSet<KeyCode>(keys);
            Input.mouseDelta = mouse;
            Input.mouseDown = click;
            Engine.Frame();
            Input.previous = Input.held;
            Input.mouseDelta = Vector2.zero;
            Input.mouseDown = false;
        }

        public static void Hold(float seconds, params KeyCode[] keys)
        {
            Input.Release();
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame(keys);
        }

        public static void Wait(float seconds) => Hold(seconds);
        public static void Press(KeyCode key) => Hold(FrameTime, key);

        public static void Mouse(float dx, float dy)
        {
            Input.Release();
            Frame(new KeyCode[0], new Vector2(dx, dy));
        }

        public static void Click()
        {
            Input.Release();
            Frame(new KeyCode[0], default, true);
        }

        // Clicks the shown Button of that name through the EventSystem, then plays half a second.
        public static bool Button(string buttonName)
        {
            Button button = Object.FindObjectsByType<Button>(FindObjectsSortMode.None)
                .FirstOrDefault(b => b.name == buttonName && b.enabled && Canvas.IsShown(b.transform));
            if (EventSystem.current == null || button == null) return false;
            button.onClick.Invoke();
            Hold(0.5f);
            return true;
        }

        public static string Screen()
        {
            Canvas.ForceUpdateCanvases();
            StringBuilder screen = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "--- {0:F1} s ---\n", Time.unscaledTime));
            foreach (string line in Canvas.shown.Concat(GUI.drawn)) screen.Append(line).Append('\n');
            foreach (AudioSource source in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
            {
                if (source.enabled && source.isPlaying) screen.Append("♪ ").Append(source.clip.name).Append('\n');
            }

            Camera camera = Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled);
            if (camera != null)
            {
                Transform t = camera.transform;
                float heading = (Mathf.Rad2Deg * (float)Math.Atan2(t.forward.x, t.forward.z) + 360f) % 360f;
                screen.AppendFormat(CultureInfo.InvariantCulture, "view {0} heading {1:F0}°", t.position, heading);
                if (Physics.Raycast(new Ray(t.position, t.forward), out RaycastHit hit, 50f))
                {
                    SpriteRenderer sprite = hit.collider.GetComponent<SpriteRenderer>();
                    screen.AppendFormat(CultureInfo.InvariantCulture, " → {0}{1} {2:F1} m", hit.collider.name,
                        sprite != null && sprite.sprite != null ? " (" + sprite.sprite.name + ")" : "", hit.distance);
                }
                foreach (Light light in Object.FindObjectsByType<Light>(FindObjectsSortMode.None).Where(l => l.enabled)) screen.Append(" | light ").Append(light.name);
                screen.Append('\n');
            }
            return screen.ToString();
        }

        public static void Run(TextReader input, TextWriter output)
        {
            Hold(FrameTime);
            output.Write(Screen());
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                output.Write(Command(words) ?? Screen());
            }
            output.WriteLine("(quit)");
        }

        static string Command(string[] words)
        {
            try
            {
                switch (words[0])
                {
                    case "press": Press(Key(words[1])); return null;
                    case "hold": Hold(Number(words[2]), words[1].Split('+').Select(Key).ToArray()); return null;
                    case "mouse": Mouse(Number(words[1]), Number(words[2])); return null;
                    case "click": Click(); return null;
                    case "wait": Wait(Number(words[1])); return null;
                    case "button":
                        string name = string.Join(" ", words.Skip(1));
                        return Button(name) ? null : "no button '" + name + "' is shown\n";
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                return e.Message + "\n" + Usage + "\n";
            }
            return Usage + "\n";
        }

        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}
