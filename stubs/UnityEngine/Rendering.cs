// Stand-in of Unity: cameras, lights, audio, sprites, the immediate-mode GUI and the canvas, as plain records.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public sealed class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public sealed class AudioClip : Object
    {
        public readonly float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        private float startedAt = -1f;

        /// <summary>
        /// Playback is only a timer on Time.unscaledTime and no sound is made, unlike Unity, which
        /// plays the clip; a non-looping clip counts as stopped once its length has passed.
        /// </summary>
        public bool isPlaying => startedAt >= 0f && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);
        public void Play() { startedAt = Time.unscaledTime; }
        public void Stop() { startedAt = -1f; }
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public sealed class Texture2D : Object
    {
        public static readonly Texture2D whiteTexture = new Texture2D { name = "white" };
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable values, unlike Unity, where Screen.width and Screen.height are
        /// read-only and report the real window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();
        public static Color color = Color.white;

        /// <summary>
        /// Both GUI calls only record a line of text in drawn and draw nothing, unlike Unity, which
        /// renders them and accepts them only during OnGUI.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            drawn.Add(string.Format("GUI \"{0}\" at ({1:F0}, {2:F0})", text, position.x, position.y));
        }

        public static void DrawTexture(Rect position, Texture2D image)
        {
            drawn.Add(string.Format("GUI {0} {1:F0}x{2:F0} at ({3:F0}, {4:F0}) alpha {5:F1}", image.name, position.width, position.height, position.x, position.y, color.a));
        }
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public sealed class Canvas : Behaviour
    {
        internal static readonly List<string> shown = new List<string>();

        // Rebuilds what the canvases show: texts and buttons that are active and under no CanvasGroup at alpha 0.
        public static void ForceUpdateCanvases()
        {
            shown.Clear();
            foreach (UI.Text t in Object.FindObjectsByType<UI.Text>(FindObjectsSortMode.None))
            {
                if (t.enabled && IsShown(t.transform) && !string.IsNullOrEmpty(t.text))
                {
                    shown.Add("[" + t.name + "] " + Regex.Replace(t.text, "</?color[^>]*>", "").Replace("\n", " / "));
                }
            }
            foreach (UI.Button b in Object.FindObjectsByType<UI.Button>(FindObjectsSortMode.None))
            {
                if (b.enabled && IsShown(b.transform)) shown.Add("<" + b.name + ">");
            }
        }

        internal static bool IsShown(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return false;
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f) return false;
            }
            return true;
        }
    }
}
