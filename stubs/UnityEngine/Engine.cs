// Stand-in of Unity: the player's frame (messages, coroutines, end-of-frame destruction) and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Exception> errors = new List<Exception>();
        internal static int frame;

        internal static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        static MonoBehaviour[] Live() => Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None);

        // Awake once, when the object is first active in a loaded scene.
        internal static void Wake(GameObject go)
        {
            if (go.scene == null || go.scene == SceneManager.building || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken) continue;
                mb.awoken = true;
                // Only Awake goes out here; Unity also sends OnEnable to each enabled behaviour
                // right after its Awake, which this stub never does.
                mb.Send("Awake");
            }
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        internal static void Frame()
        {
            frame++;
            Time.Advance(Host.FrameTime);
            Physics.Step();
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled) { mb.started = true; mb.Send("Start"); }
            }
            // Start, Update and OnGUI are the only messages sent each frame; Unity also sends
            // FixedUpdate and LateUpdate, which no object receives in this stub.
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) mb.Send("Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (frame >= c.resumeFrame && Time.time >= c.resumeTime && (c.inner == null || c.inner.done)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);

            SceneManager.Process();
            FlushDestroyed();
            GUI.drawn.Clear();
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) mb.Send("OnGUI");
        }

        internal static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more)
            {
                // As in Unity, a coroutine waiting on this one goes on in the same frame.
                c.done = true;
                foreach (Coroutine waiter in coroutines.Where(w => w.inner == c && !w.done).ToList()) Advance(waiter);
                return;
            }

            object wait = c.routine.Current;
            c.resumeFrame = frame + 1;
            // Anything yielded other than WaitForSeconds or a Coroutine, an AsyncOperation
            // included, resumes on the next frame; Unity holds a coroutine on an AsyncOperation
            // until the operation is done.
            c.resumeTime = wait is WaitForSeconds w ? Time.time + w.seconds : float.MinValue;
            c.inner = wait as Coroutine;
        }

        internal static void FlushDestroyed()
        {
            List<Object> batch = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object o in batch) DestroyNow(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform) DestroyNow(child.gameObject);
                g.transform.parentTransform?.children.Remove(g.transform);
                // Components are only marked destroyed, with no message; Unity sends OnDestroy to
                // the awoken behaviours of a destroyed object.
                foreach (Component c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                c.owner.components.Remove(c);
            }
            o.destroyed = true;
            foreach (Coroutine c in coroutines) if (c.owner.destroyed) c.done = true;
        }

        // A deep copy of the hierarchy; references into the original point into the copy.
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> originals = new List<GameObject>();
            Collect(source, originals);
            foreach (GameObject g in originals)
            {
                GameObject copy = (GameObject)g.CloneRaw();
                copy.components = new List<Component>();
                copy.scene = parent != null ? parent.gameObject.scene : SceneManager.building;
                map[g] = copy;
                objects.Add(copy);
                foreach (Component c in g.components)
                {
                    Component cc = (Component)c.CloneRaw();
                    if (cc is MonoBehaviour mb) mb.awoken = mb.started = false;
                    if (cc is UI.Button button) button.onClick = new UI.Button.ButtonClickedEvent();
                    map[c] = cc;
                    copy.components.Add(cc);
                }
            }
            foreach (Object copy in map.Values.ToList()) Remap(copy, map);

            GameObject root = (GameObject)map[source];
            root.transform.parentTransform = null;
            root.transform.SetParent(parent, false);
            Wake(root);
            return root;
        }

        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform child in g.transform) Collect(child.gameObject, into);
        }

        static void Remap(Object copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array copied = (Array)array.Clone();
                        for (int i = 0; i < copied.Length; i++)
                        {
                            if (copied.GetValue(i) is Object item && map.TryGetValue(item, out Object m)) copied.SetValue(m, i);
                        }
                        f.SetValue(copy, copied);
                    }
                    else if (value is List<Transform> list) f.SetValue(copy, list.Select(x => (Transform)map[x]).ToList());
                }
            }
        }

        internal static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            pendingDestroy.Clear();
            coroutines.Clear();
            errors.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Release();
            GUI.drawn.Clear();
            Application.quitRequested = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine inner;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
