// Stand-in for the Unity engine: the player loop (lifecycle messages, frames, coroutines, destroy, Instantiate)
// and the host API that plays the engine's part for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>What the host (example, tests) uses to drive the engine.</summary>
    public static class Host
    {
        public static float Step = 0.02f;
        /// <summary>Exceptions thrown by script messages and coroutines (logged and swallowed, as Unity does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static bool pendingDown, pendingUp, overUI;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>A new object standing for a prefab asset: kept under an inactive root that scene loads leave alone,
        /// so it never runs itself, while its Instantiate copies are active.</summary>
        public static GameObject Prefab(string name)
        {
            if (!Engine.assets) { Engine.assets = new GameObject("[Assets]"); Engine.assets.SetActive(false); }
            var g = new GameObject(name);
            g.transform.SetParent(Engine.assets.transform, false);
            return g;
        }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - Step * 0.001f;
            while (Time.unscaledTime < end) Engine.Frame();
        }
        public static void SendPause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
        public static void SendQuit() => Engine.Broadcast("OnApplicationQuit");
        /// <summary>What the editor does on each repaint of the scene view.</summary>
        public static void DrawGizmos() => Engine.Broadcast("OnDrawGizmos");
        public static void PointerDown(Vector3 screenPos, bool overUI = false)
        {
            Input.mousePosition = screenPos;
            pendingDown = true;
            Host.overUI = overUI;
        }
        public static void PointerUp() { pendingUp = true; }

        /// <summary>Destroys every object at once and resets the engine's static state (scene builders stay registered).</summary>
        public static void Clear()
        {
            foreach (var g in Engine.objects.ToArray()) if (g && g.transform.parent is null) Engine.Kill(g);
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.cameras.Clear(); Engine.colliders.Clear();
            Engine.coroutines.Clear(); Engine.doomed.Clear();
            Engine.loading = null;
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Time.timeScale = 1; Time.frameCount = 0;
            Input.down = Input.up = pendingDown = pendingUp = overUI = false;
            Input.mousePosition = Vector3.zero;
            Screen.width = 1080; Screen.height = 1920;
            Shader.Globals.Clear();
            Application.targetFrameRate = -1;
            Errors.Clear();
            Doozy.Engine.Message.RemoveAllListeners();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Input
    {
        internal static bool down, up;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 ever reports a press or release here; Unity also reports the right and
        /// middle buttons (1 and 2).
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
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
        internal float until;
        internal int frame;
        internal bool done;
    }
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        internal string scene;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(GameObject obj, float due)> doomed = new List<(GameObject, float)>();
        internal static AsyncOperation loading;
        internal static GameObject assets;
        static readonly Dictionary<(Type, string), (MethodInfo m, Action<MonoBehaviour> call)> calls = new Dictionary<(Type, string), (MethodInfo, Action<MonoBehaviour>)>();

        // ---- messages: found by name on the script's class or its bases, any visibility ----
        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name);
            if (!calls.TryGetValue(key, out var c))
            {
                MethodInfo m = null;
                for (var t = key.Item1; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name) { m = mi; break; }
                Action<MonoBehaviour> call = null;
                if (m != null && m.GetParameters().Length == 0)
                {
                    var p = Expression.Parameter(typeof(MonoBehaviour));
                    call = Expression.Lambda<Action<MonoBehaviour>>(Expression.Call(Expression.Convert(p, m.DeclaringType), m), p).Compile();
                }
                calls[key] = c = (m, call);
            }
            if (c.m == null) return;
            try
            {
                if (c.call != null) c.call(mb);
                else c.m.Invoke(mb, args);
            }
            catch (TargetInvocationException e) { Fail(e.InnerException); }
            catch (Exception e) { Fail(e); }
        }
        static void Fail(Exception e)
        {
            Host.Errors.Add(e);
            Debug.LogError(e);
        }
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.isActiveAndEnabled) Send(mb, name, args);
        }

        // ---- objects ----
        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
        }
        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Camera cam) cameras.Add(cam);
            else if (c is Collider col) colliders.Add(col);
        }
        internal static Component SwapTransform(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.go = go;
            go.components[0] = rt;
            rt._parent = old._parent;
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
            foreach (var ch in old.children) { ch._parent = rt; rt.children.Add(ch); }
            old.destroyed = true;
            return rt;
        }
        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (var ch in list[i].transform.children) list.Add(ch.go);
            return list;
        }

        // Brings each behaviour's Awake/OnEnable/OnDisable state in line with its object's and its own state.
        internal static void Refresh(GameObject root)
        {
            foreach (var g in Subtree(root))
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) Refresh(mb);
        }
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            bool act = mb.go.activeInHierarchy && !mb.go.dying;
            if (act && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.destroyed) return;
            act = mb.go.activeInHierarchy && !mb.go.dying;
            if (act && mb._enabled && !mb.onEnabled) { mb.onEnabled = true; Send(mb, "OnEnable"); }
            else if ((!act || !mb._enabled) && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            if (!act) StopCoroutines(mb);
        }

        internal static void Destroy(GameObject obj, float t)
        {
            if (obj && !doomed.Exists(d => ReferenceEquals(d.obj, obj))) doomed.Add((obj, Time.time + t));
        }
        internal static void Kill(GameObject root)
        {
            if (!root) return;
            var all = Subtree(root);
            all.ForEach(g => g.dying = true);
            foreach (var g in all)
                foreach (var comp in g.components.ToArray())
                    if (comp is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            foreach (var g in all)
                foreach (var comp in g.components.ToArray())
                {
                    if (comp is MonoBehaviour mb) { StopCoroutines(mb); if (mb.awoken) Send(mb, "OnDestroy"); }
                    Unregister(comp);
                }
            foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
            root.transform._parent?.children.Remove(root.transform);
            root.transform._parent = null;
        }
        static void Unregister(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) behaviours.Remove(mb);
            else if (c is Camera cam) cameras.Remove(cam);
            else if (c is Collider col) colliders.Remove(col);
        }

        // ---- Instantiate ----
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(original, null, map);
            foreach (var kv in map)
                if (kv.Key is Component sc)
                {
                    CopyFields(sc, kv.Value, sc.GetType(), map);
                    if (sc is Behaviour b) ((Behaviour)kv.Value)._enabled = b._enabled;
                }
            root.name = original.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent.children.Add(t);
            }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent == null) { t.position = original.transform.position; t.rotation = original.transform.rotation; }
            foreach (var g in Subtree(root)) { objects.Add(g); g.components.ForEach(Register); }
            Refresh(root);
            return root;
        }
        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(true) { name = src.name, active = src.active, tag = src.tag };
            map[src] = g;
            foreach (var c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, copy);
                map[c] = copy;
            }
            if (parent != null) { g.transform._parent = parent; parent.children.Add(g.transform); }
            foreach (var ch in src.transform.children) CopyTree(ch.go, g.transform, map);
            return g;
        }
        static readonly object Skip = new object();
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && t.Assembly != typeof(Engine).Assembly) continue;
                    var v = CopyValue(f.GetValue(src), map);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string) return v;
            if (v is Delegate || type.IsPointer) return Skip;
            if (v is Array a)
            {
                var arr = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map); if (e != Skip) arr.SetValue(e, i); }
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) { var c = CopyValue(e, map); list.Add(c == Skip ? null : c); }
                return list;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.FullName.StartsWith("System.")) return Skip;
            if (type.IsValueType && type.Assembly == typeof(Engine).Assembly) return v;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, type, map);
            return copy;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb, frame = Time.frameCount };
            if (!mb.isActiveAndEnabled) { Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!"); co.done = true; return co; }
            co.routine = routine;
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines) if (c.owner == mb) c.done = true;
        }
        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            try
            {
                // Only WaitForSeconds delays a coroutine here; any other yielded value, including
                // a Coroutine or an AsyncOperation, resumes it on the next frame, whereas Unity
                // waits for a yielded coroutine to finish or an operation to complete.
                if (co.routine.MoveNext()) co.until = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
                else co.done = true;
            }
            catch (Exception e) { Fail(e); co.done = true; }
            if (co.done) coroutines.Remove(co);
        }
        static bool Ready(Coroutine co) => co.frame < Time.frameCount && Time.time >= co.until;

        // ---- scenes ----
        internal static void LoadScene(string name)
        {
            foreach (var g in objects.ToArray()) if (g && g.transform.parent is null && g != assets) Kill(g);
            if (Host.scenes.TryGetValue(name, out var build)) build();
            else Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered.");
        }

        // ---- the frame ----
        static void Pass(string message, bool requireStarted = true)
        {
            foreach (var mb in behaviours.ToArray())
                if ((mb.started || !requireStarted) && mb.isActiveAndEnabled) Send(mb, message);
        }
        internal static void Frame()
        {
            Time.frameCount++;
            // Time advances by the fixed Host.Step on every frame, whereas Unity advances it by
            // the real time that passed between frames.
            Time.unscaledTime += Host.Step;
            Time.deltaTime = Host.Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.down = Host.pendingDown; Input.up = Host.pendingUp;
            Host.pendingDown = Host.pendingUp = false;
            // Load progress climbs by a fixed 0.1 per frame and stops at 0.9, while Unity's
            // follows the actual loading work; as in Unity, the scene then waits at 0.9 until
            // allowSceneActivation is true.
            if (loading != null && loading.progress < 0.9f) loading.progress = Math.Min(0.9f, loading.progress + 0.1f);

            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here whenever timeScale is above zero,
            // whereas Unity runs it on its own fixed timestep, so zero, one or several times in a
            // frame.
            if (Time.timeScale > 0) Pass("FixedUpdate");
            Pass("Update");
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co)) Advance(co);
            coroutines.RemoveAll(c => c.done);
            Pass("LateUpdate");

            if (loading != null && loading.progress >= 0.9f && loading.allowSceneActivation)
            {
                var op = loading;
                loading = null;
                LoadScene(op.scene);
                op.progress = 1;
            }
            foreach (var d in doomed.ToArray())
                if (Time.time >= d.due) { doomed.Remove(d); Kill(d.obj); }
            Input.down = Input.up = false;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Only one load can be pending here: a second call replaces the first, whose progress then
        /// stops where it was, whereas Unity queues both loads.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.loading = new AsyncOperation { scene = sceneName };
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// This is a single instance that always exists, unlike Unity, where current is null while
        /// no EventSystem is in the scene; IsPointerOverGameObject below gives back only the flag
        /// last passed to Host.PointerDown instead of raycasting the pointer against the UI as
        /// Unity does.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>Whether the press the host sent (Host.PointerDown overUI) is over UI.</summary>
        public bool IsPointerOverGameObject() => Host.overUI;
    }
}
