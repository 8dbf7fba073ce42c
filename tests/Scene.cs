using System;
using System.IO;
using System.Numerics;
using Core.Utilities;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

// The game's singletons and the engine stand-in are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The shared set-up: a fresh engine, save folder and singletons, the example's GameScene, and the
/// small UI pieces that the views hold.
/// </summary>
static class Scene
{
    public static GameDataManager Data => SingletonBase<GameDataManager>.instance;
    public static BigInteger Money => Data.GetMoney();

    /// <summary>
    /// Clears the engine and the singletons and points the save at a new folder: a new game.
    /// </summary>
    public static void Fresh()
    {
        Host.Clear();
        Random.InitState(7);
        Debug.Muted = true;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        SingletonBase<GameConfigManager>.Reset();
        SingletonBase<GameDataManager>.Reset();
    }

    /// <summary>
    /// A new game in the example's GameScene, woken and one frame on; step -2 is past the tutorial.
    /// </summary>
    public static void Game(int guideStep = -2)
    {
        Fresh();
        Data.Domain.guideStepId = guideStep;
        GameScene.Build();
        Host.RunFrames(1);
    }

    /// <summary>
    /// An object that stays asleep until Wake, so its fields are set before Awake and OnEnable, as
    /// a scene sets them.
    /// </summary>
    public static GameObject Asleep(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    public static GameObject Child(GameObject parent, string name)
    {
        return Child<Transform>(parent, name).gameObject;
    }

    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>
    /// Adds T and links each empty GameObject or component field (prefab fields aside) to a child of
    /// its own, as a prefab's inspector links them.
    /// </summary>
    public static T Wire<T>(GameObject go) where T : Component
    {
        var c = go.AddComponent<T>();
        foreach (var f in typeof(T).GetFields())
        {
            if (f.GetValue(c) != null || f.Name.ToLower().Contains("prefab") ||
                !(f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
                continue;
            var child = Child(go, f.Name);
            f.SetValue(c, f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType));
        }
        return c;
    }

    public static Text Text(GameObject parent, string name = "text") => Child<Text>(parent, name);
    public static UIButton Button(GameObject parent, string name = "button") => Child<UIButton>(parent, name);

    /// <summary>
    /// A finger press and release on the screen point over a world position, a frame each.
    /// </summary>
    public static void Tap(Vector3 world)
    {
        Host.PointerDown(Camera.main.WorldToScreenPoint(world));
        Host.RunFrames(1);
        Host.PointerUp();
        Host.RunFrames(1);
    }
}
