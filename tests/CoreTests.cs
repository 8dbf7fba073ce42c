/*
 * Checks the lower-level services the game is built on: config lookups by id, the save file's
 * timing and reload, pause through time scale, the ad SDK's Android codes and dislike bridge, and
 * a set of small scene components. Tests start from Scene.Fresh, advance time with Host, and
 * reload saved data by resetting the GameDataManager singleton. The native dislike object records
 * its calls, so the bridge test compares method names and arguments in order.
 */
using System;
using System.IO;
using System.Linq;
using ByteDance.Union;
using Core.Input;
using Core.Utilities;
using UnityEngine;
using Xunit;
using Vector3 = UnityEngine.Vector3;

public class CoreTests
{
    /// <summary>
    /// Has no members; it only has to be wrapped when it is passed to
    /// SetDislikeInteractionCallback.
    /// </summary>
    class NoListener : IDislikeInteractionListener
    {
    }

    /// <summary>
    /// Known ids return their configured entries. Unknown ids return an empty entry with a null
    /// name. Unknown guide ids give -1 for 33 and 99 but -2 for 100 and 150.
    /// </summary>
    [Fact]
    public void Config_LooksUpEntriesByIdWithDefaultsForUnknownIds()
    {
        Scene.Fresh();
        var c = SingletonBase<GameConfigManager>.instance;
        Assert.Equal("便利店", c.GetFacilityById(2).name);
        Assert.Equal(new[] { 20000f, 5f, 0.1f }, c.GetFacilityById(2).value3);
        Assert.Equal(50, c.GetFacilityById(13).children[2].minLv);
        Assert.Equal((0.5f, 900), (c.GetPropagandaById(1).add, c.GetPropagandaById(1).duration));
        Assert.Equal((1, 0, 4, 2), (c.GetTaskById(3).targetType, c.GetTaskById(3).targetId, c.GetTaskById(3).taskType, c.GetTaskById(3).taskValue));
        Assert.Equal("安检机", c.GetBuildData(1).childName);
        Assert.Equal(0.5f, c.GetGuideDataById(12).delayTime);
        Assert.Equal("点击设施按钮。", c.GetGuideDataById(102).des);

        Assert.Null(c.GetFacilityById(5).name);
        Assert.Null(c.GetPropagandaById(3).name);
        Assert.Null(c.GetTaskById(99).name);
        Assert.Null(c.GetBuildData(3).name);
        Assert.Equal(new[] { -1, -1, -2, -2 }, new[] { 33, 99, 100, 150 }.Select(id => c.GetGuideDataById(id).id));
        Assert.Null(c.GetGuideDataById(33).des);
    }

    [Fact]
    public void Save_NewGameIsSavedEverySecondOnPauseAndQuitAndLoadedOnNextStart()
    {
        Scene.Fresh();
        var d = Scene.Data.Domain;
        // A new game starts with 50000 money, three buildings each with one child, only the first
        // two of nine facilities unlocked, and tasks 1 to 3.
        Assert.Equal(50000, Scene.Money);
        Assert.Equal(new[] { 1, 1, 1 }, d.buildDomains.Select(b => b.childrenlevels.Count));
        Assert.Equal(new[] { false, false, true, true, true, true, true, true, true }, d.facilities.Select(f => f.isLock));
        Assert.Equal(new[] { 1, 2, 3 }, d.tasks.Select(t => t.id));

        new GameObject("Managers").AddComponent<GameManager>();
        // The save is JSON under persistentDataPath, so a money field is checked by its serialized
        // text.
        var file = Path.Combine(Application.persistentDataPath, "InGameDataManager", "InGameData.settings");
        d.currency.money = 123456;
        // The periodic save runs once per second: there is no file at 0.9 s and there is one at
        // 1.1 s.
        Host.RunSeconds(0.9f);
        Assert.False(File.Exists(file));
        Host.RunSeconds(0.2f);
        Assert.Contains("\"money\":123456", File.ReadAllText(file));

        d.currency.money = 222;
        // Pausing writes the save at once and stamps offLineSecond.
        Host.SendPause(true);
        Assert.Contains("\"money\":222", File.ReadAllText(file));
        Assert.NotEqual(0, d.offLineSecond);

        d.currency.money = 333;
        d.facilities[1].level_1 = 7;
        d.guideStepId = 12;
        // Quitting saves the last changes. Resetting the singleton then loads that file, so every
        // field set before the quit must come back.
        Host.SendQuit();
        Assert.Empty(Host.Errors);

        SingletonBase<GameDataManager>.Reset();
        var loaded = Scene.Data.Domain;
        Assert.Equal(333, Scene.Money);
        Assert.Equal(7, loaded.facilities[1].level_1);
        Assert.Equal(12, loaded.guideStepId);
        Assert.Equal(d.offLineSecond, loaded.offLineSecond);

        // Once tasks 1 to 10 of 12 are claimed, only two are shown, and such a save loads too.
        foreach (var id in Enumerable.Range(1, 10))
        {
            Scene.Data.CompletedTaskById(id);
        }
        loaded.guideStepId = -2;
        Scene.Data.SetMoney(987654);
        // After the reload, only tasks 11 and 12 are offered, along with the saved money and guide
        // step.
        SingletonBase<GameDataManager>.Reset();
        Assert.Equal(987654, Scene.Money);
        Assert.Equal(-2, Scene.Data.Domain.guideStepId);
        Assert.Equal(new[] { 11, 12 }, Scene.Data.Domain.tasks.Select(t => t.id));

        // A save made before a building was added to the config loads, the new one at its default.
        Scene.Data.Domain.buildDomains[0].childrenlevels[0] = 9;
        // Cutting the array to two buildings and saving produces a file with fewer buildings than
        // the config. On load the first keeps its level 9 and the missing third starts at 1.
        Scene.Data.Domain.buildDomains = Scene.Data.Domain.buildDomains.Take(2).ToArray();
        Scene.Data.SaveData();
        SingletonBase<GameDataManager>.Reset();
        Assert.Equal(new[] { 9, 1, 1 }, Scene.Data.Domain.buildDomains.Select(b => b.childrenlevels[0]));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Pause toggles: one call sets timeScale 0 and Paused, the next restores 1. While paused, five
    /// frames leave Time.time unchanged.
    /// </summary>
    [Fact]
    public void Pause_SetsTimeScaleToZeroAndBackDirectlyAndThroughGameStateEvent()
    {
        Scene.Fresh();
        var gm = new GameObject("Managers").AddComponent<GameManager>();
        Host.RunFrames(1);
        gm.Pause();
        Assert.Equal((0f, true), (Time.timeScale, gm.Paused));
        var t = Time.time;
        Host.RunFrames(5);
        Assert.Equal(t, Time.time);
        gm.Pause();
        Assert.Equal((1f, false), (Time.timeScale, gm.Paused));

        // GameStateEvent Pause and UnPause reach the same state as the direct calls.
        GameStateEvent.Trigger(GameStateETypes.Pause);
        Assert.Equal((0f, true), (Time.timeScale, gm.Paused));
        GameStateEvent.Trigger(GameStateETypes.UnPause);
        Assert.Equal((1f, false), (Time.timeScale, gm.Paused));

        // UnPause after Pause leaves the game running at scale 1.
        gm.Pause();
        gm.UnPause();
        Assert.Equal((1f, false), (Time.timeScale, gm.Paused));
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Each ad slot type maps to a fixed Android code, and each orientation maps to 1 or 2. Values
    /// outside the enums throw NotSupportedException.
    /// </summary>
    [Fact]
    public void AdSdk_GivesNativeCodesAndCallsTheNativeDislikeObject()
    {
        var slots = new[] { (AdSlotType.Banner, 1), (AdSlotType.InteractionAd, 2), (AdSlotType.Splash, 3), (AdSlotType.CachedSplash, 4),
            (AdSlotType.Feed, 5), (AdSlotType.RewardVideo, 7), (AdSlotType.FullScreenVideo, 8), (AdSlotType.DrawFeed, 9) };
        foreach (var (type, code) in slots)
            Assert.Equal(code, type.ToAndroid());
        Assert.Equal(1, AdOrientation.Vertical.ToAndroid());
        Assert.Equal(2, AdOrientation.Horizontal.ToAndroid());
        Assert.Throws<NotSupportedException>(() => ((AdSlotType)99).ToAndroid());
        Assert.Throws<NotSupportedException>(() => ((AdOrientation)7).ToAndroid());

        // AdDislike forwards each call to the native object in order. The listener arrives wrapped
        // as a single DislikeInteractionCallback argument, and the dialog call has no arguments.
        var native = new AndroidJavaObject("Dislike");
        var dislike = new AdDislike(native);
        var listener = new NoListener();
        dislike.ShowDislikeDialog();
        dislike.SetDislikeInteractionCallback(listener);
        Assert.Equal(new[] { "showDislikeDialog", "setDislikeInteractionCallback" }, native.Calls.Select(c => c.method));
        Assert.Empty(native.Calls[0].args);
        Assert.IsType<DislikeInteractionCallback>(Assert.Single(native.Calls[1].args));
    }

    [Fact]
    public void Small_ShaderTimeDottedLinePlaneCycleTapLogPathManagerAndBoxBlank()
    {
        Scene.Fresh();
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        // A camera 20 up and 20 back, pitched 45 degrees down, looks straight at the origin, so
        // tapping Vector3.zero hits Box.
        camera.transform.position = new Vector3(0, 20, -20);
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        new GameObject("Input").AddComponent<InputController>();
        new GameObject("Box").AddComponent<Collider>().size = new Vector3(2, 2, 2);
        new GameObject("Test").AddComponent<Test>();
        new GameObject("Time").AddComponent<TCP2_ShaderUpdateUnityTime>();
        var line = Scene.Asleep("Line");
        var renderer = line.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material();
        line.transform.localScale = new Vector3(7, 1, 2);
        line.AddComponent<DottedLine>();
        line.SetActive(true);
        var plane = new GameObject("Plane");
        var planeAnim = plane.AddComponent<Animator>();
        var feiJi = Scene.Child<Animator>(plane, "FeiJi");
        var cycler = Scene.Asleep("test1");
        cycler.AddComponent<test1>().Plane = plane;
        cycler.SetActive(true);
        // Clearing the singleton lets the new PathManager register itself. It must still be the
        // instance after all later frames.
        PathManager.Instance = null;
        var paths = new GameObject("PathManager").AddComponent<PathManager>();
        new GameObject("BoxBlank").AddComponent<BoxBlank>();

        Host.RunFrames(3);
        Assert.Same(paths, PathManager.Instance);
        Assert.False(plane.activeSelf);
        // TCP2_ShaderUpdateUnityTime copies Time.time into the global shader value "unityTime".
        Assert.Equal(Time.time, Shader.Globals["unityTime"]);
        Host.DrawGizmos();
        var scale = renderer.sharedMaterial.mainTextureScale;
        Assert.Equal((3f, 2f), (scale.x, scale.y));

        // Console output is captured only around the tap, with Debug unmuted just for it. Both are
        // restored afterwards, and the captured log must name the hit Box.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Debug.Muted = false;
        Scene.Tap(Vector3.zero);
        Debug.Muted = true;
        Console.SetOut(console);
        Assert.Contains("Box", log.ToString());

        // test1 activates the plane after about 5 s. Playing its states by name then sets FeiJi's
        // Down flag, later Go on both Animators (clearing Down), and about 5 s after that clears
        // Go again.
        Host.RunSeconds(5.1f);
        Assert.True(plane.activeSelf);
        planeAnim.Play("降落");
        Host.RunFrames(1);
        Assert.True(feiJi.GetBool("Down"));
        planeAnim.Play("飞行");
        Host.RunSeconds(17.3f);
        Assert.Equal((true, true, false), (planeAnim.GetBool("Go"), feiJi.GetBool("Go"), feiJi.GetBool("Down")));
        Host.RunSeconds(5);
        Assert.Equal((false, false), (planeAnim.GetBool("Go"), feiJi.GetBool("Go")));
        Assert.Same(paths, PathManager.Instance);
        Assert.Empty(Host.Errors);
    }
}
