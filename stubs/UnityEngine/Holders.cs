// Stand-in for the Unity engine: Application, Debug, Resources, JsonUtility, plain asset and component holders
// (Shader, Material, MeshRenderer, Animator, Sprite, TextAsset, Canvas, Avatar), AndroidJavaObject and UnityEvent.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
    }

    public static class Debug
    {
        /// <summary>Host switch: true silences all logging (for tests).</summary>
        public static bool Muted;
        public static void Log(object message) { if (!Muted) Console.WriteLine(message); }
        public static void LogError(object message) { if (!Muted) Console.Error.WriteLine("Error: " + message); }
    }

    public static class Resources
    {
        /// <summary>Text assets from the Resources folder beside the program; null for anything else, as for missing assets.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in new[] { ".json", ".txt", ".bytes", "" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
    public sealed class Sprite : Object { }
    public sealed class Avatar : Object { }
    public class RuntimeAnimatorController : Object { }
    public sealed class Canvas : Behaviour { }

    public static class Shader
    {
        /// <summary>The globals set so far (Host.Clear empties them).</summary>
        public static readonly Dictionary<string, float> Globals = new Dictionary<string, float>();
        public static void SetGlobalFloat(string name, float value) => Globals[name] = value;
    }

    public class Material : Object
    {
        public Vector2 mainTextureScale = Vector2.one;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }
    public class MeshRenderer : Renderer { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        /// <summary>The current state's name; set by Play (the host uses Play to put the animator in a state).</summary>
        public string stateName = "";
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void Play(string stateName) => this.stateName = stateName;
        public void Rebind() => bools.Clear();
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = stateName };
    }

    /// <summary>A Java object that records the calls made on it.</summary>
    public class AndroidJavaObject
    {
        public readonly List<(string method, object[] args)> Calls = new List<(string, object[])>();
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) => Calls.Add((methodName, args));
    }
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => (listeners ??= new List<UnityAction>()).Add(call);
        public void Invoke() { if (listeners != null) foreach (var l in listeners.ToArray()) l(); }
    }
}
