// Stand-in for the Unity engine: objects, components and the scene hierarchy, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        [NonSerialized] internal bool destroyed;

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) && IsNull(b) || ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, original.transform.rotation);
        }

        // Copies the whole hierarchy; references inside it point at the copies.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var list = original.transform.Hierarchy().SelectMany(t => t.gameObject.components.Prepend<Object>(t.gameObject)).ToList();
            foreach (var o in list) map[o] = RuntimeHelpers.GetUninitializedObject(o.GetType());
            foreach (var o in list) CopyFields(o, map[o], map);
            foreach (var o in list) Engine.Register((Object)map[o]);
            var clone = (GameObject)map[original];
            clone.name = original.name + "(Clone)";
            clone.transform.parentTransform = null;
            clone.transform.localPosition = position;
            clone.transform.localRotation = rotation;
            Engine.Wake(clone);
            return clone;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Delegate _: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsValueType || value is string || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here, and a component throws
            // InvalidCastException; Unity's Destroy also removes single components.
            Engine.doomed.Add((GameObject)obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.components.OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        bool active = true;
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            Engine.Register(this);
            transform = (Transform)AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
            Engine.Wake(this);
            return c;
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // By name, or by a path of names ("Canvas/Popup/Button"; a leading "/" starts at a root).
        public static GameObject Find(string path)
        {
            var names = path.TrimStart('/').Split('/');
            return Engine.objects.FirstOrDefault(go => go.activeInHierarchy && go.transform.Matches(names, path.StartsWith("/")));
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Any tag string is accepted, and an unmatched one gives null; Unity throws when the
            // tag is not defined in the project.
            return Engine.objects.FirstOrDefault(go => go.activeInHierarchy && go.CompareTag(tag));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine { public IEnumerator steps; public float until; }

        [NonSerialized] internal bool awoken, started;
        [NonSerialized] List<Routine> routines;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Returns nothing here; Unity returns a Coroutine that can be passed to StopCoroutine.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Method(methodName).Invoke(this, null));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            (routines = routines ?? new List<Routine>()).Add(new Routine { steps = routine });
            Advance(routines.Last());
        }

        void Advance(Routine r)
        {
            if (!r.steps.MoveNext()) routines.Remove(r);
            else r.until = Time.time + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0);
        }

        internal void RunCoroutines()
        {
            // A coroutine of an inactive object only pauses here and goes on once the object is
            // active again; Unity stops it when the object is deactivated.
            if (routines == null || !gameObject.activeInHierarchy) return;
            foreach (var r in routines.ToArray()) if (Time.time >= r.until) Advance(r);
        }

        MethodInfo Method(string name)
        {
            var key = (GetType(), name);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Calls a message (Start, Update, OnTriggerEnter...) if this behaviour has it.
        internal void Send(string message, params object[] args)
        {
            try { Method(message)?.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// Only adds the parents' positions, when reading and when writing; Unity also applies the
        /// parents' rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// Ignores the parents' rotations; Unity's rotation combines the whole chain of parents.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root { get { return parent == null ? this : parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            if (parent != null) parent.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var name in path.Split('/')) t = t?.children.FirstOrDefault(c => c.name == name);
            return t;
        }

        internal IEnumerable<Transform> Hierarchy()
        {
            return children.ToArray().SelectMany(c => c.Hierarchy()).Prepend(this);
        }

        internal bool Matches(string[] names, bool fromRoot)
        {
            var t = this;
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != names[i]) return false;
            return !fromRoot || t == null;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A writable field here; Unity's RectTransform.rect is read-only and computed from the
        /// anchors and size.
        /// </summary>
        public Rect rect;
    }
}
