// Stand-in for the game engine: the scene, the life cycle of scripts, frames and scene loading.
// The host (example/ or a test) drives it: Begin loads the first scene, Step runs one frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Component> toStart = new List<Component>();
        static readonly List<(Object target, float delay)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static double fixedTimeOwed;
        internal static string pendingScene;

        /// <summary>What the engine would show or play: "scene NAME", "sound NAME".</summary>
        public static event Action<string> Reported;

        internal static void Report(string line) => Reported?.Invoke(line);

        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Takes an object and its children out of the scene: not awoken, updated, simulated or found.</summary>
        public static void KeepAsPrefab(GameObject prefab)
        {
            foreach (var go in Tree(prefab))
            {
                go.inScene = false;
                objects.Remove(go);
            }
        }

        /// <summary>Forgets every scene object, time, input and physics setting, then loads the scene.</summary>
        public static void Begin(string sceneName)
        {
            Time.timeScale = 1f;
            Input.axes.Clear();
            Input.down.Clear();
            Physics.Reset();
            Load(sceneName);
        }

        public static void SetAxis(string name, float value) => Input.axes[name] = value;

        /// <summary>The key is down for the next frame only.</summary>
        public static void PressKey(KeyCode key) => Input.down.Add(key);

        /// <summary>One frame: Start, fixed steps with physics, Update, destroys, then a pending scene load.</summary>
        public static void Step(float seconds)
        {
            float scaled = seconds * Time.timeScale;
            fixedTimeOwed += scaled;
            // Fixed steps run until the owed time is spent, with no cap per frame. Unity differs
            // here: its Time.maximumDeltaTime limits the catch-up after a long frame. With a fixed
            // step of 0.02, Step(1) runs 50 steps.
            while (fixedTimeOwed >= Time.fixedDeltaTime - 1e-6)
            {
                fixedTimeOwed -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                StartPending();
                Send("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;
            Time.timeSinceLevelLoad += scaled;
            StartPending();
            Send("Update");
            var due = new List<Object>();
            for (int i = destroys.Count - 1; i >= 0; i--)
            {
                var delay = destroys[i].delay - scaled;
                if (delay <= 0f)
                {
                    due.Add(destroys[i].target);
                    destroys.RemoveAt(i);
                }
                else
                {
                    destroys[i] = (destroys[i].target, delay);
                }
            }
            due.ForEach(DestroyNow);
            Input.down.Clear();
            if (pendingScene != null)
            {
                Load(pendingScene);
            }
        }

        static void Load(string sceneName)
        {
            pendingScene = null;
            // Every scene object is destroyed on load. This stub has nothing like Unity's
            // DontDestroyOnLoad.
            foreach (var go in objects.ToList())
            {
                DestroyNow(go);
            }
            toStart.Clear();
            destroys.Clear();
            Physics.Reset(keepLayers: true);
            Time.timeSinceLevelLoad = 0f;
            fixedTimeOwed = 0;
            building = true;
            if (builders.TryGetValue(sceneName, out var build))
            {
                build();
            }
            building = false;
            foreach (var go in objects.ToList())
            {
                AwakeTree(go);
            }
            Report("scene " + sceneName);
        }

        internal static void Enter(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
        }

        /// <summary>Active scene objects, in the order they were made.</summary>
        internal static List<GameObject> Live() => objects.Where(go => go.activeInHierarchy && !go.destroyed).ToList();

        internal static List<T> Live<T>() => Live().SelectMany(go => go.components.OfType<T>().Where(c => !(c as Object).destroyed)).ToList();

        static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.children.SelectMany(child => Tree(child.gameObject)));

        internal static void AwakeTree(GameObject root)
        {
            foreach (var go in Tree(root).ToList())
            {
                foreach (var c in go.components.ToList())
                {
                    Awake(c);
                }
            }
        }

        internal static void Awake(Component c)
        {
            // While a builder runs, Awake is held back and later sent to the whole scene. Unity
            // instead calls Awake inside AddComponent, so here a builder's setup code sees only
            // the fields it sets by hand.
            if (!(c is MonoBehaviour) || c.awoken || building || !c.gameObject.inScene || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            c.awoken = true;
            toStart.Add(c);
            Invoke(c, "Awake");
        }

        static void StartPending()
        {
            List<Component> ready;
            while ((ready = toStart.Where(c => c.gameObject.activeInHierarchy).ToList()).Count > 0)
            {
                foreach (var c in ready)
                {
                    toStart.Remove(c);
                    if (!c.destroyed)
                    {
                        c.started = true;
                        Invoke(c, "Start");
                    }
                }
            }
        }

        static void Send(string message)
        {
            foreach (var c in Live<MonoBehaviour>())
            {
                if (c.started && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Invoke(c, message);
                }
            }
        }

        /// <summary>Sends a message with one argument to every script on the object.</summary>
        internal static void Send(GameObject go, string message, object argument)
        {
            foreach (var c in go.components.ToList())
            {
                if (!c.destroyed && go.activeInHierarchy)
                {
                    Invoke(c, message, argument);
                }
            }
        }

        static void Invoke(Component c, string message, params object[] arguments)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = c.GetType(); method == null && type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                }
                messages[key] = method;
            }
            method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<Object, Object>();
            var copy = Clone(source, null, copies);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Fields that point inside the original now point at the copy's own parts.
            foreach (var component in copies.Values.OfType<Component>())
            {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out var replacement))
                        {
                            field.SetValue(component, replacement);
                        }
                    }
                }
            }
            AwakeTree(copy);
            return (T)copies[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            // A copy keeps its source's name. Unity appends "(Clone)" to the instantiated root, so
            // names printed by the host lack that suffix.
            var go = new GameObject(source.name) { layer = source.layer };
            go.SetActive(source.activeSelf);
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            copies[source] = go;
            copies[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)c.CloneFields();
                copy.gameObject = go;
                copy.awoken = copy.started = false;
                go.components.Add(copy);
                copies[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                Clone(child.gameObject, go.transform, copies);
            }
            return go;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null)
            {
                destroys.Add((obj, delay));
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (obj is GameObject root)
            {
                foreach (var go in Tree(root).ToList())
                {
                    go.destroyed = true;
                    go.components.ForEach(part => part.destroyed = true);
                    objects.Remove(go);
                }
                root.transform.SetParent(null);
            }
        }
    }
}
