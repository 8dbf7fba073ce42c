// Stand-in for the Unity engine: Object, Component, Behaviour, MonoBehaviour, GameObject and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;
        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, null, null, null);
        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent, null, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, position, rotation);

        /// <summary>
        /// Only a GameObject can be passed here, while Unity's Destroy takes any Object, components
        /// and assets included.
        /// </summary>
        public static void Destroy(GameObject obj, float t = 0f) => Engine.Destroy(obj, t);

        /// <summary>Components of type T on active objects (not inactive ones, as in Unity).</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var g in Engine.objects.ToArray()) if (g.activeInHierarchy) list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        /// <summary>
        /// Only the getter is overridden, so setting a component's name here writes the component's
        /// own field and leaves the game object's name unchanged; in Unity, setting a component's
        /// name renames its game object.
        /// </summary>
        public override string name { get => go.name; }
        public string tag { get => go.tag; }
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb && !destroyed) Engine.Refresh(mb); }
        }
        public bool isActiveAndEnabled => !destroyed && _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true, dying;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined.
        /// </summary>
        public string tag = "Untagged";

        internal GameObject(bool raw) { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.Attach(this, new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent is null || transform.parent.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform) && !(transform is RectTransform)) return Engine.SwapTransform(this);
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.Attach(this, c);
            Engine.Register(c);
            if (c is MonoBehaviour mb) Engine.Refresh(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (var g in Engine.Subtree(this))
                if (includeInactive || g.activeInHierarchy) list.AddRange(g.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            // Only an exact name match is found here; Unity's GameObject.Find also accepts a '/'
            // path through the hierarchy.
            foreach (var g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)] public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
