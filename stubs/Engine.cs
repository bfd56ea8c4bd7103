// Stands in for the Unity engine's player loop: scenes, frames, messages, delayed calls and destruction.
// The host (example/, or a test) registers the scenes and runs the frames, as Unity itself would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s, unlike Unity, where Time.deltaTime follows the real
        /// frame time.
        /// </summary>
        const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int building;
        internal static string activeScene = "";
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(float due, Object owner, Action call, string invoked)> scheduled = new List<(float, Object, Action, string)>();
        static string pendingScene;
        static int frame;

        /// <summary>Registers a scene, built by code in place of a saved scene.</summary>
        public static void AddScene(string name, Action build) { scenes[name] = build; }

        /// <summary>An object outside every scene, with no messages and no physics, until it is instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            MakeAsset(prefab);
            return prefab;
        }

        /// <summary>Sets a serialized field by its name, as a saved scene would.</summary>
        public static T Set<T>(this T component, string field, object value) where T : Component
        {
            Serialization.Set(component, field, value);
            return component;
        }

        /// <summary>Starts again from nothing: no objects, no saved values, time zero.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            scheduled.Clear();
            pendingScene = null;
            activeScene = "";
            frame = 0;
            Time.time = 0;
            Input.NextFrame(new KeyCode[0]);
            Input.NextFrame(new KeyCode[0]);
            PlayerPrefs.values.Clear();
            Physics2D.touching.Clear();
        }

        /// <summary>Runs one frame with these keys held: a pending scene load, Start, physics, Update, delayed calls, LateUpdate, then destruction.</summary>
        public static void RunFrame(IEnumerable<KeyCode> held)
        {
            frame++;
            Time.time = frame * FrameTime;
            Time.deltaTime = FrameTime;
            Input.NextFrame(held);
            if (pendingScene != null) LoadPendingScene();
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Messages.Send(behaviour, "Start");
            }
            // Physics steps exactly once per frame, between Start and Update, unlike Unity, which
            // steps physics and FixedUpdate on their own fixed timestep, zero or more times per
            // frame.
            Physics2D.Step();
            foreach (var behaviour in Behaviours().Where(b => b.started)) Messages.Send(behaviour, "Update");
            RunScheduled();
            foreach (var behaviour in Behaviours().Where(b => b.started)) Messages.Send(behaviour, "LateUpdate");
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToList();
                destroyQueue.Clear();
                queue.ForEach(DestroyNow);
            }
        }

        /// <summary>The active object of this name, or null.</summary>
        public static GameObject Find(string name)
        {
            return objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        }

        /// <summary>The screen: each active object with its position, its text and its animator's true bools.</summary>
        public static IEnumerable<string> Show()
        {
            foreach (var o in objects.Where(o => o.activeInHierarchy))
            {
                var p = o.transform.position;
                var line = string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.00}, {2:0.00}, {3:0.00})", Path(o), p.x, p.y, p.z);
                var text = o.GetComponent<TMPro.TMP_Text>();
                if (text != null) line += " \"" + text.text + "\"";
                var animator = o.GetComponent<Animator>();
                if (animator != null && animator.TrueBools.Any()) line += " [" + string.Join(", ", animator.TrueBools) + "]";
                yield return line;
            }
        }

        internal static void Print(string line) { Console.WriteLine(line); }

        internal static string Path(GameObject o)
        {
            return o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;
        }

        internal static void LoadScene(string name) { pendingScene = name; }

        static void LoadPendingScene()
        {
            var name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded.");
                return;
            }
            foreach (var o in objects.Where(o => !Root(o).keptOnLoad).ToList()) DestroyNow(o);
            activeScene = name;
            Print("Scene loaded: " + name);
            building++;
            build();
            building--;
            foreach (var o in objects.ToList()) Awaken(o);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>()
                .Where(b => b.enabled).ToList();
        }

        /// <summary>Awake for each behaviour of the object and its children that is active and not yet awake.</summary>
        internal static void Awaken(GameObject o)
        {
            if (building > 0 || o.isAsset) return;
            foreach (var child in Hierarchy(o).Where(c => c.activeInHierarchy).ToList())
                foreach (var behaviour in child.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
                {
                    behaviour.awoken = true;
                    if (!behaviour.destroyed) Messages.Send(behaviour, "Awake");
                }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject o)
        {
            return new[] { o }.Concat(o.transform.children.SelectMany(c => Hierarchy(c.gameObject)));
        }

        internal static GameObject Root(Object o)
        {
            var go = o as GameObject ?? ((Component)o).gameObject;
            return go.transform.parent == null ? go : Root(go.transform.parent);
        }

        internal static void MakeAsset(GameObject o)
        {
            foreach (var child in Hierarchy(o))
            {
                child.isAsset = true;
                objects.Remove(child);
            }
        }

        /// <summary>
        /// Sends no OnDestroy, unlike Unity, which calls OnDestroy on the awoken behaviours it
        /// destroys.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var go = (GameObject)o;
            go.transform.parent?.children.Remove(go.transform);
            foreach (var child in Hierarchy(go).ToList())
            {
                child.destroyed = true;
                child.components.ForEach(c => c.destroyed = true);
                objects.Remove(child);
            }
        }

        internal static void Schedule(float delay, Object owner, Action call, string invoked = null)
        {
            scheduled.Add((Time.time + delay, owner, call, invoked));
        }

        internal static void CancelInvoke(Object owner, string invoked)
        {
            scheduled.RemoveAll(s => ReferenceEquals(s.owner, owner) && s.invoked == invoked);
        }

        static void RunScheduled()
        {
            while (true)
            {
                var due = scheduled.Where(s => s.due <= Time.time + 0.0001f).OrderBy(s => s.due).ToList();
                if (due.Count == 0) return;
                foreach (var s in due)
                {
                    if (scheduled.Remove(s) && s.owner) s.call();
                }
            }
        }
    }
}
