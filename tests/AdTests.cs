/*
 * Drives the game's ad and reward features through a simulated scene: the offline earnings popup,
 * the timed double-earn boost, the main-menu ad offer, VIP car and plane visitors, vending
 * machines and the guide steps. Each test builds a game with Scene.Game or Scene.Fresh and
 * registers the popup prefabs it expects. It then moves time forward with Host.RunSeconds or
 * Host.RunFrames, or sends pause and resume, and checks money, saved domain data and UI state.
 * RewardVideoAd.FailNext makes the next ad fail, so a test can show that nothing is granted before
 * a retry succeeds. Most tests end by requiring Host.Errors to be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ByteDance.Union;
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Nody;
using Doozy.Engine.Progress;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using PassengerTransportTycoon.Agents;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.NodeSelectors;
using PassengerTransportTycoon.Objects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

public class AdTests
{
    /// <summary>
    /// Expression-bodied, so it is read again on every access and follows whatever data manager the
    /// current scene holds after Scene.Game or Scene.Fresh rebuilds it.
    /// </summary>
    static GameDataDomain Domain => Scene.Data.Domain;

    // Stops the example's spawners, so money moves only by what a test does.
    static void Quiet()
    {
        foreach (var s in Scene.All<InitialSpawnPoint>())
        {
            s.isSpawning = false;
        }
    }

    /// <summary>
    /// Builds a prefab with a UIPopup and the wired Popup_Offline component, and registers it under
    /// "Popup_Offline". Tests that expect an offline popup call this first so one can be shown
    /// under that name.
    /// </summary>
    static void RegisterOffline()
    {
        var t = Host.Prefab("Popup_Offline");
        t.AddComponent<UIPopup>();
        Scene.Wire<Popup_Offline>(t);
        UIPopupManager.Register("Popup_Offline", t);
    }

    static void RegisterVip()
    {
        var t = Host.Prefab("Popup_Vip");
        t.AddComponent<UIPopup>();
        // Res gets one entry per VipType, with the title and des set to the type name plus "
        // title" or " des". Tests use this to tell which reward opened the popup, for example "Car
        // title" or "TuHao title".
        Scene.Wire<Popup_Vip>(t).Res = Enum.GetValues<VipType>().Select(v => new VipPopRes { type = v, title = v + " title", des = v + " des", icon = new Sprite(), award = new Sprite() }).ToArray();
        UIPopupManager.Register("Popup_Vip", t);
    }

    /// <summary>
    /// Wires the four groups, the ad button with its Bus and CashSpeed children, and the
    /// cashSpeedTimer text, then hides the ad group, the TuHao group and the timer. The object is
    /// activated only at the end, so the view's startup sees every field already set and the hidden
    /// state as its starting point.
    /// </summary>
    static MainMenuView Menu()
    {
        var go = Scene.Asleep("MainMenu");
        var view = go.AddComponent<UIView>();
        view.ViewCategory = "Transport";
        view.ViewName = "MainMenu";
        var menu = go.AddComponent<MainMenuView>();
        menu.TopGroup = Scene.Child<UIView>(go, "TopGroup");
        menu.BottomGroup = Scene.Child<UIView>(go, "BottomGroup");
        menu.AdGroup = Scene.Child<UIView>(go, "AdGroup");
        menu.TuHaoGroup = Scene.Child<UIView>(go, "TuHaoGroup");
        var button = Scene.Child(menu.AdGroup.gameObject, "Button - Ad");
        Scene.Child(button, "Bus");
        Scene.Child(button, "CashSpeed");
        var timer = Scene.Child<UIView>(menu.TopGroup.gameObject, "cashSpeedTimer");
        Scene.Text(timer.gameObject, "Text");
        menu.AdGroup.Hide();
        menu.TuHaoGroup.Hide();
        timer.Hide();
        go.SetActive(true);
        return menu;
    }

    /// <summary>
    /// Makes a waypoint at position. When next is given, it adds a FixedNodeSelector that waits
    /// wait seconds and links next. Chains are therefore built from the end backwards, and a null
    /// next gives an end node with no selector.
    /// </summary>
    static Node Path(Vector3 position, Node next, float wait = 0)
    {
        var node = new GameObject("Node").AddComponent<Node>();
        node.transform.position = position;
        if (next != null)
        {
            node.gameObject.AddComponent<FixedNodeSelector>().timeToWait = wait;
            node.linkedNodes.Add(next);
        }
        return node;
    }

    /// <summary>
    /// Adds an Agent and widens the prefab's collider to a 2-unit box, so that Scene.Tap on the
    /// agent's position hits it.
    /// </summary>
    static GameObject Visitor(string name)
    {
        var prefab = Host.Prefab(name);
        prefab.AddComponent<Agent>();
        prefab.GetComponent<Collider>().size = new Vector3(2, 2, 2);
        return prefab;
    }

    /// <summary>
    /// Inclusive range check against offline pay. For example, Between(award, 600, 719) accepts any
    /// amount from GetOfflineMoney(600) to GetOfflineMoney(719), so rewards can be checked without
    /// knowing the exact formula.
    /// </summary>
    static bool Between(BigInteger value, long from, long to) => value >= Global.GetOfflineMoney(from) && value <= Global.GetOfflineMoney(to);

    /// <summary>
    /// Pausing first stamps offLineSecond with the current time. Moving the stamp back by seconds
    /// makes the next resume measure that long an absence. One frame lets the popup appear, and
    /// Assert.Single requires exactly one.
    /// </summary>
    static Popup_Offline Away(long seconds)
    {
        Host.SendPause(true);
        Domain.offLineSecond -= seconds;
        Host.SendPause(false);
        Host.RunFrames(1);
        return Assert.Single(Scene.All<Popup_Offline>());
    }

    /// <summary>
    /// Covers the three ways to collect offline money: a plain claim pays once, a watched ad pays
    /// twice and spending diamonds pays three times.
    /// </summary>
    [Fact]
    public void Offline_ResumePaysOnceTwiceForAnAdOrThriceForDiamonds()
    {
        Scene.Game();
        Quiet();
        RegisterOffline();
        Host.RunSeconds(1);
        // A second of play with no real pause must not open an offline popup.
        Assert.True(GameManager.instance.isApplicationPause);
        Assert.Empty(Scene.All<Popup_Offline>());

        Host.SendPause(true);
        // The stamp is the current Unix time, with one second of slack. Subtracting 600 before
        // resuming makes OfflineInterval about 600; 601 allows for a clock tick in between.
        Assert.InRange(Domain.offLineSecond, Global.GetTimeStamp() - 1, Global.GetTimeStamp());
        Domain.offLineSecond -= 600;
        Host.SendPause(false);
        long away = Scene.Data.OfflineInterval;
        Assert.InRange(away, 600, 601);
        Host.RunFrames(1);
        var popup = Assert.Single(Scene.All<Popup_Offline>());
        var pay = Global.GetOfflineMoney(away);
        Assert.True(pay > 0);
        Assert.Equal(Global.serializeNumber(pay), popup.offLineMoneyText.text);
        Assert.Contains(Global.TimeFormat(away), popup.desText.text);
        // With no diamonds held, only the ad button is usable.
        Assert.True(popup.AdGetButton.Interactable);
        Assert.False(popup.DiamondButton.Interactable);

        var money = Scene.Money;
        // The failed ad leaves money unchanged. The retry a frame later adds pay times 2, for
        // example 2000 for a pay of 1000, and the popup is gone after one more frame.
        RewardVideoAd.FailNext = true;
        popup.WatchAd();
        Assert.Equal(money, Scene.Money);
        Host.RunFrames(1);
        popup.WatchAd();
        Assert.Equal(money + pay * 2, Scene.Money);
        Host.RunFrames(1);
        Assert.Empty(Scene.All<Popup_Offline>());

        popup = Away(600);
        pay = Global.GetOfflineMoney(Scene.Data.OfflineInterval);
        // With 20 diamonds the button stays disabled and costDiamond changes nothing. With 21 it
        // becomes usable, and 1 diamond is left afterwards, so the purchase cost 20 and paid
        // triple.
        Scene.Data.AddDiamond(20);
        money = Scene.Money;
        Host.RunFrames(1);
        Assert.False(popup.DiamondButton.Interactable);
        popup.costDiamond();
        Assert.Equal(money, Scene.Money);
        Scene.Data.AddDiamond(1);
        Host.RunFrames(1);
        Assert.True(popup.DiamondButton.Interactable);
        popup.costDiamond();
        Assert.Equal(1, Scene.Data.GetDiamond());
        Assert.Equal(money + pay * 3, Scene.Money);
        Host.RunFrames(1);

        popup = Away(600);
        pay = Global.GetOfflineMoney(Scene.Data.OfflineInterval);
        money = Scene.Money;
        // The plain claim adds exactly one pay and closes the popup.
        popup.getEarnMoney();
        Assert.Equal(money + pay, Scene.Money);
        Host.RunFrames(1);
        Assert.Empty(Scene.All<Popup_Offline>());
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Whether the popup opens depends on the guide step and the time away. Step -2 with 30 seconds
    /// keeps the 30-second interval but shows no popup. 100000 seconds is cut to
    /// Config.Offline_Award_MaxTime and pops up. Step 5 gives no popup even after 600 seconds.
    /// </summary>
    [Theory]
    [InlineData(-2, 30, false, 30)]
    [InlineData(-2, 100000, true, Config.Offline_Award_MaxTime)]
    [InlineData(5, 600, false, 600)]
    public void Offline_PopupNeedsTheIntervalIsCappedAndWaitsForTheForcedGuide(int guideStep, long away, bool popup, long interval)
    {
        Scene.Fresh();
        RegisterOffline();
        Domain.guideStepId = guideStep;
        Domain.offLineSecond = Global.GetTimeStamp() - away;
        // Calling OnApplicationPause(false) directly recomputes OfflineInterval from the stored
        // stamp without running frames.
        Scene.Data.OnApplicationPause(false);
        Assert.InRange(Scene.Data.OfflineInterval, interval, interval + 1);
        Assert.Equal(popup, Scene.All<Popup_Offline>().Length == 1);
    }

    /// <summary>
    /// One ad doubles gains for Config.Double_Earn_Interval seconds. The progress bar's maximum
    /// tracks the number of ads watched.
    /// </summary>
    [Fact]
    public void DoubleEarn_WatchedAdDoublesGainsForATimeAndTheBarFollowsTheCount()
    {
        Scene.Game();
        Quiet();
        var go = Scene.Asleep("AdView");
        go.AddComponent<UIView>();
        var view = go.AddComponent<AdView>();
        var bar = view.progressor = go.AddComponent<Progressor>();
        view.WatchBtn = Scene.Button(go);
        view.watchAdNodes = new[] { Scene.Child(go, "1"), Scene.Child(go, "2"), Scene.Child(go, "3") };
        go.SetActive(true);
        Host.RunFrames(2);
        Assert.True(view.WatchBtn.Interactable);
        // Before any ad, the bar holds one interval, no count marker is lit and money is added one
        // to one.
        Assert.Equal(Config.Double_Earn_Interval, bar.MaxValue);
        Assert.All(view.watchAdNodes, n => Assert.False(n.activeSelf));
        var money = Scene.Money;
        Scene.Data.AddMoney(100);
        Assert.Equal(money + 100, Scene.Money);

        // One ad sets count 1, starts the timer at a full interval, turns on doubleSwitch and
        // raises the bar maximum to (count + 1) intervals.
        view.WatchAd();
        Assert.Equal(1, Domain.doubleEarn.count);
        Assert.Equal(Config.Double_Earn_Interval, Domain.doubleEarn.time);
        Assert.True(AdManager.instance.doubleSwitch);
        Assert.Equal(2 * Config.Double_Earn_Interval, bar.MaxValue);
        Assert.Equal(Config.Double_Earn_Interval, bar.Value);
        Assert.Equal(new[] { true, false, false }, view.watchAdNodes.Select(n => n.activeSelf));
        money = Scene.Money;
        // Only gains are doubled: +100 becomes +200 while -50 stays -50, giving +150 in total.
        Scene.Data.AddMoney(100);
        Scene.Data.AddMoney(-50);
        Assert.Equal(money + 150, Scene.Money);

        // The remaining time drops with play time, within 0.1 s after 10 s, and the bar value
        // follows it within 0.05.
        Host.RunSeconds(10);
        Assert.InRange(Domain.doubleEarn.time, Config.Double_Earn_Interval - 10.1f, Config.Double_Earn_Interval - 9.9f);
        Assert.InRange(bar.Value, Domain.doubleEarn.time, Domain.doubleEarn.time + 0.05f);
        // Three ads light all three markers. A fourth wraps back to the first marker, while the
        // bar maximum keeps growing to (4 + 1) intervals.
        for (int i = 0; i < 2; i++)
        {
            view.WatchAd();
            Host.RunFrames(1);
        }
        Assert.Equal(new[] { true, true, true }, view.watchAdNodes.Select(n => n.activeSelf));
        view.WatchAd();
        Assert.Equal(4, Domain.doubleEarn.count);
        Assert.Equal(5 * Config.Double_Earn_Interval, bar.MaxValue);
        Assert.Equal(new[] { true, false, false }, view.watchAdNodes.Select(n => n.activeSelf));

        // Once the timer runs out, count returns to 0, the switch turns off, the bar empties and
        // money is again added one to one.
        Domain.doubleEarn.time = 0.5f;
        Host.RunSeconds(1);
        Assert.Equal(0, Domain.doubleEarn.count);
        Assert.False(AdManager.instance.doubleSwitch);
        Assert.Equal(0, bar.Value);
        money = Scene.Money;
        Scene.Data.AddMoney(100);
        Assert.Equal(money + 100, Scene.Money);
        Assert.Empty(Host.Errors);
    }

    // Seeds 1 and 2 currently draw Bus and CashSpeed; the test asserts whichever branch was drawn.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void AdOffer_MenuOffersBusOrCashSpeedAndTheWatchedAdGrantsIt(int seed)
    {
        Scene.Game();
        Quiet();
        RegisterVip();
        // A bus spawner with spawnMaxNum 0 sends nothing until a reward raises the limit. Its bus
        // prefab carries a Transport whose door spawner never spawns.
        var busStop = Path(new Vector3(0, 0, -5), null);
        var spawner = Scene.Asleep("BusSpawner").AddComponent<InitialSpawnPoint>();
        spawner.id = 104;
        spawner.spawnMaxNum = 0;
        spawner.startNode = Path(new Vector3(-20, 0, -5), busStop);
        var bus = Visitor("Bus");
        bus.AddComponent<Poolable>();
        var door = Scene.Child<InitialSpawnPoint>(bus, "Door");
        door.id = -1;
        door.isSpawning = false;
        bus.AddComponent<Transport>().spawner = door;
        spawner.Prefabs = new[] { bus };
        spawner.gameObject.SetActive(true);
        var menu = Menu();
        // Seeding Unity's Random makes the choice between the Bus and CashSpeed offers repeatable
        // for each seed.
        Random.InitState(seed);

        // Checking one second before and one second after Config.Ad_UI_Pop_Interval brackets the
        // moment the ad group appears. Exactly one of the two icons is active.
        Host.RunSeconds(Config.Ad_UI_Pop_Interval - 1);
        Assert.True(menu.AdGroup.IsHidden);
        Host.RunSeconds(2);
        Assert.True(menu.AdGroup.IsVisible);
        var icons = menu.AdGroup.transform.Find("Button - Ad");
        bool isBus = icons.Find("Bus").gameObject.activeSelf;
        Assert.NotEqual(isBus, icons.Find("CashSpeed").gameObject.activeSelf);

        menu.OnAdButton();
        var vip = Assert.Single(Scene.All<Popup_Vip>());
        Assert.Equal(isBus ? "Bus title" : "CashSpeed title", vip.TitleText.text);
        // The bus offer shows Global.PersonPerMinute() times 3, cut to an int. The cash-speed
        // offer shows a fixed text.
        Assert.Equal(isBus ? Global.serializeNumber((int)Global.PersonPerMinute() * 3) : "2x速度", vip.NumText.text);
        // The failed ad keeps the offer visible, and the successful retry hides it.
        RewardVideoAd.FailNext = true;
        vip.OnWatchAd();
        Assert.True(menu.AdGroup.IsVisible);
        Host.RunFrames(1);
        vip.OnWatchAd();
        Assert.True(menu.AdGroup.IsHidden);
        var timer = menu.TopGroup.transform.Find("cashSpeedTimer");
        if (isBus)
        {
            // The bus branch allows one bus and leaves cash speed off. Within 1.1 s the bus is
            // sent, the limit drops back to 0 and the bus arrives full at that passenger count,
            // marked as a car.
            Assert.Equal(1, spawner.spawnMaxNum);
            Assert.False(GameManager.instance.isCashSpeedUp);
            Host.RunSeconds(1.1f);
            Assert.Equal(0, spawner.spawnMaxNum);
            var sent = Assert.Single(Scene.All<Transport>(), t => t.name.StartsWith("Bus"));
            Assert.Equal((int)Global.PersonPerMinute() * 3, sent.maxPassenger);
            Assert.Equal(sent.maxPassenger, sent.curPassenger);
            Assert.True(sent.isCar);
        }
        else
        {
            // The cash-speed branch sends no bus and shows the timer. It reads 00:59 after 60.5 s
            // and is hidden by 120.5 s, so the boost lasts about two minutes.
            Assert.Equal(0, spawner.spawnMaxNum);
            Assert.True(GameManager.instance.isCashSpeedUp);
            Assert.True(timer.GetComponent<UIView>().IsVisible);
            Host.RunSeconds(60.5f);
            Assert.Equal("00:59", timer.Find("Text").GetComponent<Text>().text);
            Host.RunSeconds(60);
            Assert.False(GameManager.instance.isCashSpeedUp);
            Assert.True(timer.GetComponent<UIView>().IsHidden);
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void VipCar_ComesWithAnAdParksAndATapPaysAHighRewardWithTheEffect()
    {
        Scene.Game();
        Quiet();
        RegisterVip();
        var go = Scene.Asleep("VipCarPath");
        var path = go.AddComponent<VipCarPath>();
        // The stop node waits 30 s before passing the car on to the exit node, and the start node
        // leads to the stop.
        path.stopNode = Path(new Vector3(0, 0, -6), Path(new Vector3(20, 0, -6), null), 30);
        path.startNode = Path(new Vector3(-20, 0, -6), path.stopNode);
        path.endGo = Scene.Child(go, "End");
        path.VipCarPrefab = Visitor("Car_vip");
        Scene.Child(path.VipCarPrefab, "BasicZoneYellow");
        go.SetActive(true);

        // No VIP car may exist in the first 119 s. Frames are then stepped one at a time until one
        // appears, giving up at 182 s of game time.
        Host.RunSeconds(119);
        Assert.DoesNotContain(Scene.All<Agent>(), a => a.name.StartsWith("Car_vip"));
        Agent car = null;
        while (!car && Time.time < 182)
        {
            Host.RunFrames(1);
            car = Scene.All<Agent>().FirstOrDefault(a => a.name.StartsWith("Car_vip"));
        }
        Assert.NotNull(car);
        // While the car is driving, endGo and the yellow zone are off and a tap opens nothing.
        Assert.False(path.endGo.activeSelf);
        Assert.False(car.transform.Find("BasicZoneYellow").gameObject.activeSelf);
        Scene.Tap(car.transform.position);
        Assert.Empty(Scene.All<Popup_Vip>());

        // After 5 s the car is parked within 0.2 of the stop node with its zone lit, and now a tap
        // opens the Car popup.
        Host.RunSeconds(5);
        Assert.True((path.stopNode.transform.position - car.transform.position).magnitude < 0.2f);
        Assert.True(car.transform.Find("BasicZoneYellow").gameObject.activeSelf);
        Scene.Tap(car.transform.position);
        var vip = Assert.Single(Scene.All<Popup_Vip>());
        Assert.Equal("Car title", vip.TitleText.text);
        var money = Scene.Money;
        // GetAward pays between 600 and 719 seconds' worth of offline money and shows that amount.
        // It also places a PE_MoneyBlast one unit above the car and activates endGo.
        vip.GetAward();
        var award = Scene.Money - money;
        Assert.True(Between(award, 600, 719));
        Assert.Equal(Global.serializeNumber(award), vip.NumText.text);
        Assert.Contains(Scene.All<Transform>(), t => t.name == "PE_MoneyBlast" && (t.position - car.transform.position - Vector3.up).magnitude < 0.01f);
        Assert.True(path.endGo.activeSelf);

        // endGo is still on 119 s later and off again 181 s after the award.
        Host.RunSeconds(119);
        Assert.True(path.endGo.activeSelf);
        Host.RunSeconds(62);
        Assert.False(path.endGo.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void VipPlane_VisitorStopsTheButtonPansTheCameraThenTheRewardLetsItLeave()
    {
        Scene.Game();
        Quiet();
        RegisterVip();
        var menu = Menu();
        var go = Scene.Asleep("VipTuHao");
        var tuhao = go.AddComponent<VipTuHao>();
        tuhao.endNode = Path(new Vector3(10, 0, -20), null);
        tuhao.stopNode = Path(new Vector3(10, 0, -10), tuhao.endNode);
        tuhao.startNode = Path(new Vector3(10, 0, -25), tuhao.stopNode);
        tuhao.VipTuHaoPrefab = Visitor("TuHao");
        // The plane and its FeiJi child each have an Animator. States are played by name here, and
        // the test reads the bools the game sets on them.
        tuhao.Plane = Scene.Child<Animator>(go, "Plane").gameObject;
        var feiji = Scene.Child<Animator>(tuhao.Plane, "FeiJi");
        go.SetActive(true);
        Host.RunFrames(1);
        Assert.False(tuhao.Plane.activeSelf);

        // The plane shows only after about 181 s, with ComeOn set. The stop node's selector is
        // disabled so the visitor holds there.
        Host.RunSeconds(181);
        Assert.True(tuhao.Plane.activeSelf);
        Assert.True(tuhao.Plane.GetComponent<Animator>().GetBool("ComeOn"));
        Assert.False(tuhao.stopNode.GetComponent<FixedNodeSelector>().enabled);
        tuhao.Plane.GetComponent<Animator>().Play("降落");
        Host.RunFrames(1);
        Assert.True(feiji.GetBool("Down"));
        // Five seconds after landing, the TuHao group is visible and the single visitor stands
        // within 0.2 of the stop node.
        Host.RunSeconds(5);
        Assert.True(menu.TuHaoGroup.IsVisible);
        var visitor = Assert.Single(Scene.All<Agent>(), a => a.name.StartsWith("TuHao"));
        Assert.True((tuhao.stopNode.transform.position - visitor.transform.position).magnitude < 0.2f);

        // The camera's direction is recorded before the button, to prove the pan later moves it.
        var look = UnityEngine.Camera.main.transform.forward;
        // The button hides the group and sets the camera to RunAndNoEffect. The popup waits for
        // the pan: it is absent after 1 s and must appear within 500 frames, when the state is
        // Stop.
        menu.OnTuHaoButton();
        Assert.True(menu.TuHaoGroup.IsHidden);
        Assert.Equal(CameraState.RunAndNoEffect, GuideManager.instance.cameraState);
        Host.RunSeconds(1);
        Assert.Empty(Scene.All<Popup_Vip>());
        for (int i = 0; i < 500 && Scene.All<Popup_Vip>().Length == 0; i++)
        {
            Host.RunFrames(1);
        }
        var vip = Assert.Single(Scene.All<Popup_Vip>());
        Assert.Equal(CameraState.Stop, GuideManager.instance.cameraState);
        var park = GameObject.Find("Facility_0").transform.position - UnityEngine.Camera.main.transform.position;
        // The camera must end within 1 degree of looking at Facility_0 and more than 1 degree off
        // its earlier direction.
        Assert.True(Vector3.Angle(park, UnityEngine.Camera.main.transform.forward) < 1 && Vector3.Angle(park, look) > 1);
        Assert.Equal("TuHao title", vip.TitleText.text);
        var money = Scene.Money;
        // The award falls in one of two offline-money ranges. It also re-enables the stop
        // selector, which lets the visitor walk on.
        vip.GetAward();
        var award = Scene.Money - money;
        Assert.True(Between(award, 240, 359) || Between(award, 600, 719));
        Assert.Contains(Scene.All<Transform>(), t => t.name == "PE_MoneyBlast");
        Assert.True(tuhao.stopNode.GetComponent<FixedNodeSelector>().enabled);

        // Three seconds later both Animators have Go set, and within 5 more seconds the plane is
        // inactive.
        Host.RunSeconds(3);
        Assert.True(tuhao.Plane.GetComponent<Animator>().GetBool("Go"));
        Assert.True(feiji.GetBool("Go"));
        Assert.True(tuhao.Plane.activeSelf);
        Host.RunSeconds(5);
        Assert.False(tuhao.Plane.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Vending_AfterTheIntervalATapPaysOfflineEarningsAndCountsTheTask()
    {
        Scene.Game();
        Quiet();
        // Task slot 0 is replaced with task 5 so the vending tap's count can be observed.
        Domain.tasks[0] = new TaskDomain(5);
        // Builds one active machine at x with a 2-unit tap collider and an Effect child, which is
        // the readiness indicator the test reads.
        VendingMachine Machine(float x)
        {
            var go = Scene.Asleep("VendingMachine");
            go.transform.position = new Vector3(x, 0, -6);
            go.AddComponent<Collider>().size = new Vector3(2, 2, 2);
            var m = go.AddComponent<VendingMachine>();
            m.GetEffect = Scene.Child(go, "Effect");
            go.SetActive(true);
            return m;
        }
        var machine = Machine(0);
        var go = machine.gameObject;
        // A second machine, ready too, pays only when it is tapped itself.
        var other = Machine(6);

        // Before Config.Vending_Interval elapses the effect is off and a tap pays nothing. One
        // second after it, the effect is on.
        Host.RunSeconds(Config.Vending_Interval - 2);
        Assert.False(machine.GetEffect.activeSelf);
        var money = Scene.Money;
        Scene.Tap(go.transform.position);
        Assert.Equal(money, Scene.Money);
        Host.RunSeconds(3);
        Assert.True(machine.GetEffect.activeSelf);

        // A ready tap pays between 120 and 179 seconds' worth of offline money, adds 1 to task 5,
        // spawns a blast and turns the effect off. A second tap then pays nothing.
        Scene.Tap(go.transform.position);
        Assert.True(Between(Scene.Money - money, 120, 179));
        Assert.True(other.GetEffect.activeSelf);
        Assert.Equal(1, Domain.tasks.Single(t => t.id == 5).value);
        Assert.Contains(Scene.All<Transform>(), t => t.name == "PE_MoneyBlast");
        Assert.False(machine.GetEffect.activeSelf);
        money = Scene.Money;
        Scene.Tap(go.transform.position);
        Assert.Equal(money, Scene.Money);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Walks both guide phases: the timed first run from step 0, then the money-triggered steps
    /// from 101 to the end at -2.
    /// </summary>
    [Fact]
    public void Guide_StepsAdvanceByTimeAndGameActionsThenPhaseTwoAndTheEnd()
    {
        Scene.Game(0);
        var view = Scene.All<GuideView>().Single();
        var config = SingletonBase<GameConfigManager>.instance;
        Host.RunSeconds(4.5f);
        Assert.Equal(0, Domain.guideStepId);
        Assert.Equal(config.GetGuideDataById(0).des, view.DesText.text);
        Assert.True(view.Dialog.GetComponent<UIView>().IsVisible);

        // Records each distinct step over at most 15000 frames. The sequence must run 0 through 11
        // in order, with none skipped or repeated.
        var seen = new List<int> { 0 };
        for (int i = 0; i < 300 * 50 && Domain.guideStepId != 11; i++)
        {
            Host.RunFrames(1);
            if (Domain.guideStepId != seen[^1])
            {
                seen.Add(Domain.guideStepId);
            }
        }
        Assert.Equal(Enumerable.Range(0, 12), seen);
        // Step 11 does not advance on time alone. Its dialog is hidden while Arrow_11 points at
        // the target.
        Host.RunSeconds(10);
        Assert.Equal(11, Domain.guideStepId);
        Assert.Equal(config.GetGuideDataById(11).name, view.NameText.text);
        Assert.Equal(config.GetGuideDataById(11).des, view.DesText.text);
        Assert.True(view.Dialog.GetComponent<UIView>().IsHidden);
        Assert.NotNull(GameObject.Find("Arrow_11"));
        GameObject source = null;
        // Clicking the view sends "GoTo LvUpFacility" with Facility_1 as the source and moves to
        // step 12. Step 12's delay is set to 0 first so the next frame can check the finger.
        Message.AddListener<GameEventMessage>("GoTo LvUpFacility", m => source = m.Source);
        config.GetGuideDataById(12).delayTime = 0;
        view.OnClick();
        Assert.Equal(GameObject.Find("Facility_1"), source);
        Assert.Equal(12, Domain.guideStepId);
        // A finger step with no delay shows its finger at once.
        Host.RunFrames(1);
        Assert.True(view.Finger.transform.Find("Image").GetComponent<UIView>().IsVisible);
        Assert.Empty(Host.Errors);

        Scene.Game(-1);
        Quiet();
        var guide = GuideManager.instance.GuideView;
        guide.Hide();
        // One below facility 2's newCost (parsed from its config string) keeps the guide at -1 and
        // hidden. Reaching the cost exactly starts step 101.
        Scene.Data.SetMoney(int.Parse(config.GetFacilityById(2).newCost) - 1);
        Host.RunFrames(2);
        Assert.Equal(-1, Domain.guideStepId);
        Assert.True(guide.IsHidden);
        Scene.Data.SetMoney(int.Parse(config.GetFacilityById(2).newCost));
        Host.RunFrames(2);
        Assert.Equal(101, Domain.guideStepId);
        Assert.True(guide.IsVisible);
        Assert.Equal(config.GetGuideDataById(101).des, Scene.All<GuideView>().Single().DesText.text);

        Assert.NotEqual("MainMenu", GraphController.Get("TransportGraphController").ActiveNodeName);
        // From step 105, about 5 s later the guide ends at -2, hides, and the graph controller
        // switches to MainMenu.
        Domain.guideStepId = 105;
        Host.RunSeconds(5.1f);
        Assert.Equal(-2, Domain.guideStepId);
        Assert.True(guide.IsHidden);
        Assert.Equal("MainMenu", GraphController.Get("TransportGraphController").ActiveNodeName);
        Assert.Empty(Host.Errors);
    }
}
