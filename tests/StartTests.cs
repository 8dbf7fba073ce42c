/*
 * Runs the loading path from a fresh save, with GameScene.Build registered as the scene load: part
 * way through, the bar is mid-range and no managers exist; later the managers exist, both load
 * views are gone and the resume fields are set.
 */
using Core.Utilities;
using Doozy.Engine.Progress;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_LoadingSceneLoadsGameSceneAndRunsTheResumePathOnce()
    {
        Scene.Fresh();
        Host.RegisterScene("GameScene", GameScene.Build);
        GameScene.BuildLoading();
        var bar = Object.FindObjectsOfType<Progressor>()[0];
        Host.RunFrames(30);
        Assert.InRange(bar.Value, 0.1f, 0.9f);
        Assert.Null(GameObject.Find("Managers"));

        Host.RunFrames(100);
        Assert.NotNull(GameObject.Find("Managers"));
        Assert.Null(GameObject.Find("LoadView"));
        Assert.Null(GameObject.Find("LoadDoneView"));
        Assert.True(GameManager.instance.isLoadDone);
        Assert.True(GameManager.instance.isApplicationPause);
        Assert.NotEqual(0, Scene.Data.Domain.offLineSecond);
        Assert.Empty(Host.Errors);
    }
}
