// Stand-in for the Unity engine's player loop: scenes, frames, triggers. Not part of Unity's API.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static object nextScene;
        static bool building;

        public static bool QuitRequested { get; internal set; }

        // Scenes are added in build order: the first is index 0.
        public static void AddScene(string name, Action build)
        {
            scenes.Add((name, build));
        }

        public static void Reset()
        {
            scenes.Clear();
            QuitRequested = false;
            nextScene = null;
            Time.timeScale = 1;
        }

        internal static void RequestLoad(object scene)
        {
            nextScene = scene;
        }

        public static void LoadScene(object scene)
        {
            foreach (var o in objects.Concat<Object>(components)) o.destroyed = true;
            objects.Clear();
            components.Clear();
            doomed.Clear();
            touching.Clear();
            building = true;
            // Loads at once, where Unity's SceneManager.LoadScene takes effect on the next frame;
            // a load requested during a frame waits for that frame's end.
            scenes[scene is int i ? i : scenes.FindIndex(s => s.name == (string)scene)].build();
            building = false;
            Wake(components.ToArray());
        }

        internal static void Register(Object o)
        {
            if (o is GameObject go) objects.Add(go);
            else components.Add((Component)o);
        }

        internal static void Wake(GameObject go)
        {
            if (go.transform != null) Wake(go.transform.Hierarchy().SelectMany(t => t.gameObject.components).ToArray());
        }

        // Awake for the behaviours that are active and have not woken yet, in creation order.
        static void Wake(Component[] list)
        {
            if (building) return;
            foreach (var b in list.OfType<MonoBehaviour>())
                if (!b.awoken && b.isActiveAndEnabled)
                {
                    b.awoken = true;
                    b.Send("Awake");
                }
        }

        // input runs where the engine handles clicks: after the physics step, before Update.
        public static void Frame(Action input = null)
        {
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            for (int i = 0; i < components.Count; i++)
                if (components[i] is MonoBehaviour b && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Send("Start");
                }
            // FixedUpdate, and the trigger check with it, runs exactly once a frame here; Unity
            // runs FixedUpdate as often as its fixed timestep needs, from none to several times a
            // frame.
            if (Time.timeScale > 0)
            {
                Send("FixedUpdate");
                Triggers();
            }
            if (input != null) input();
            Send("Update");
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.RunCoroutines();
            foreach (var go in doomed.ToArray()) Kill(go);
            doomed.Clear();
            if (nextScene != null)
            {
                var scene = nextScene;
                nextScene = null;
                LoadScene(scene);
            }
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds && !QuitRequested; t += FrameTime) Frame();
        }

        static void Send(string message)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                if (b.started && b.isActiveAndEnabled) b.Send(message);
        }

        static void Kill(GameObject go)
        {
            go.transform.SetParent(null);
            foreach (var t in go.transform.Hierarchy().ToArray())
            {
                foreach (var c in t.gameObject.components) c.destroyed = true;
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            components.RemoveAll(c => c.destroyed);
        }

        // A body (a non-trigger collider under a Rigidbody) inside an active trigger's box.
        static void Triggers()
        {
            // Unlike Unity, OnTriggerExit is never sent and only the body's position is tested
            // against the trigger. The Rigidbody must also sit on the body or its root, where
            // Unity also accepts one on the trigger.
            var now = new HashSet<(Collider, Collider)>();
            var colliders = components.OfType<Collider>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var body in colliders.Where(c => !c.isTrigger && (c.GetComponent<Rigidbody>() != null || c.transform.root.GetComponent<Rigidbody>() != null)))
                    if (trigger.Contains(body.transform.position))
                    {
                        now.Add((trigger, body));
                        foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled))
                        {
                            if (!touching.Contains((trigger, body))) b.Send("OnTriggerEnter", body);
                            b.Send("OnTriggerStay", body);
                        }
                    }
            touching = now;
        }

        // The nearest non-trigger box that the ray meets.
        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = new RaycastHit();
            direction = direction.normalized;
            float nearest = float.MaxValue;
            foreach (var c in components.OfType<Collider>().Where(c => !c.isTrigger && c.gameObject.activeInHierarchy))
            {
                float d = c.Distance(origin, direction);
                if (d < nearest)
                {
                    nearest = d;
                    hit.point = origin + direction * d;
                }
            }
            return nearest < float.MaxValue;
        }
    }
}
