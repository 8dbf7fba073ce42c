/*
 * Exercises the game's upgrade, shop, campaign, property, task and top-bar views inside a
 * simulated Unity scene. Each test builds a game through Scene, wires a view onto a GameObject
 * that is activated only after its fields are set, then advances time with Host frames or seconds.
 * It acts through button clicks, pointer holds, world taps and GameEventMessage events, and
 * asserts on texts, visibility, money and saved levels. Expected names come from the live config.
 * Most tests finish by checking that Host.Errors stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Core.Utilities;
using Doozy.Engine;
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using PassengerTransportTycoon;
using PassengerTransportTycoon.Objects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vector3 = UnityEngine.Vector3;

public class ViewTests
{
    /// <summary>
    /// Read from the GameConfigManager singleton on every access, so expected names and row counts
    /// follow whatever config the game loaded.
    /// </summary>
    static GameConfig Cfg => GameConfigManager.instance.Config;

    /// <summary>
    /// LvUpFacilityView with its page prefab (three FacilityLvUpItem rows), woken and two frames on.
    /// </summary>
    static LvUpFacilityView FacilityPages()
    {
        // The page prefab gets a UIView because Pages and the tests tell the shown page by
        // UIView.IsVisible.
        var page = Host.Prefab("FacilityPage");
        page.AddComponent<UIView>();
        var child = Scene.Wire<LvUpFacilityChildView>(page);
        child.addText = Scene.Text(Scene.Child(page, "add"));
        // Each value object gets "num" and "title" texts; the upgrade test reads the "num" text of
        // the first three.
        foreach (var g in new[] { child.valueGo1, child.valueGo2, child.valueGo3, child.valueGo4 })
        {
            Scene.Text(g, "num");
            Scene.Text(g, "title");
        }
        // Row 0 buys the level, row 1 the seats and row 2 the queue, the same index order that
        // Level and the cap theory use.
        child.lvUpItems = new FacilityLvUpItem[3];
        for (int i = 0; i < 3; i++)
        {
            child.lvUpItems[i] = Scene.Wire<FacilityLvUpItem>(Scene.Child<UIView>(page, "item" + i).gameObject);
            // The max label starts hidden, so the cap theory can see it switch on.
            child.lvUpItems[i].MaxLvText.SetActive(false);
        }
        var go = Scene.Asleep("LvUpFacility");
        Scene.Child(go, "panel");
        // childViewPrefab is assigned before SetActive(true), so the view's startup already sees
        // the prefab it clones pages from.
        var view = go.AddComponent<LvUpFacilityView>();
        view.childViewPrefab = page;
        go.SetActive(true);
        Host.RunFrames(2);
        return view;
    }

    /// <summary>
    /// Pages are looked up under the "panel" child in hierarchy order, so index 0 is the first page
    /// the view created.
    /// </summary>
    static LvUpFacilityChildView[] Pages(LvUpFacilityView view) => view.transform.Find("panel").gameObject.GetComponentsInChildren<LvUpFacilityChildView>();

    /// <summary>
    /// Index 0 reads level_1, 1 reads level_2 and any other index reads level_3; for example, idx 2
    /// gives level_3.
    /// </summary>
    static int Level(FacilityDomain d, int idx) => idx == 0 ? d.level_1 : idx == 1 ? d.level_2 : d.level_3;

    [Fact]
    public void BuyFacility_ListsRowsInConfigOrderAndBuysWithMoreMoneyThanTheCost()
    {
        Scene.Game();
        var row = Host.Prefab("NewFacilityItem");
        Scene.Wire<NewFacilityItem>(row);
        var go = Scene.Asleep("FacilityView");
        var view = Scene.Wire<FacilityView>(go);
        view.itemPrefab = row;
        var shop = Scene.Asleep("Facility_2");
        // The shop sits at (-10, 0, 15) with its model as the only BuildShowObject, so the model's
        // visibility shows whether the facility is built.
        shop.transform.position = new Vector3(-10, 0, 15);
        var model = Scene.Child(shop, "model");
        var com = shop.AddComponent<FacilityCom>();
        com.ConfigID = 2;
        com.BuildShowObjects = new List<GameObject> { model };
        go.SetActive(true);
        shop.SetActive(true);
        // Registering the shop under id 2 gives the camera a target to move to when facility 2 is
        // bought.
        GuideManager.instance.NormalLookAtDic[2] = shop;
        Host.RunFrames(2);

        var rows = view.scrollContent.GetComponentsInChildren<NewFacilityItem>();
        // One letter per row: C if checked, else B if the buy button shows, else L if the lock
        // label shows, else ?. The order of checks decides a row that has several active.
        string States() => string.Concat(rows.Select(r => r.checkedImg.activeSelf ? "C" : r.button.gameObject.activeSelf ? "B" : r.unclockLabel.activeSelf ? "L" : "?"));
        Assert.Equal(Cfg.FacilityConfig.Select(c => c.name), rows.Select(r => r.titleText.text));
        // With the nine config rows, the first two are owned, the third can be bought and the rest
        // are locked.
        Assert.Equal("CCBLLLLLL", States());
        Assert.False(model.activeSelf);

        // Money equal to the cost (100000) is not enough.
        Scene.Data.SetMoney(100000);
        Host.RunFrames(1);
        // At exactly the cost the button is not interactable, so the click below must leave
        // facility 2 locked.
        Assert.False(rows[2].button.Interactable);
        rows[2].button.ExecuteClick();
        Assert.True(Scene.Data.IsLockFacilityById(2));

        // One unit over the cost enables the button, and the purchase takes exactly 100000.
        Scene.Data.SetMoney(100001);
        Host.RunFrames(1);
        var money = Scene.Money;
        rows[2].button.ExecuteClick();
        Assert.Equal(money - 100000, Scene.Money);
        Assert.False(Scene.Data.IsLockFacilityById(2));
        // The purchase sends the graph back to MainMenu and sets the camera running toward the
        // shop.
        Assert.Equal("MainMenu", GraphController.Get("TransportGraphController").ActiveNodeName);
        Assert.Equal(CameraState.Run, GuideManager.instance.cameraState);
        // OnShow re-reads ownership: the bought row turns C and the next row becomes the buyable
        // one.
        view.OnShow();
        Assert.Equal("CCCBLLLLL", States());

        // The facility shows once the camera has reached it and stopped.
        Host.RunSeconds(0.6f);
        Assert.False(model.activeSelf);
        // The loop waits up to 500 frames for the camera to stop, which keeps the test finite if
        // it never does.
        for (int i = 0; i < 500 && GuideManager.instance.cameraState != CameraState.Stop; i++)
            Host.RunFrames(1);
        Assert.Equal(CameraState.Stop, GuideManager.instance.cameraState);
        // The model shows one frame after the camera stops, not on the frame it stops.
        Host.RunFrames(1);
        Assert.True(model.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UpgradeFacility_TapOpensThePageWhoseRowsBuyLevelSeatsAndQueue()
    {
        Scene.Game();
        var view = FacilityPages();
        GameObject opened = null;
        // The event's Source is captured, so the test can see which scene object the tap opened.
        Message.AddListener<GameEventMessage>("GoTo LvUpFacility", m => opened = m.Source);
        Host.RunSeconds(0.6f);
        var station = new Vector3(10, 0, 5);
        // The tap at (10, 0, 5) is expected to hit Facility_1.
        Scene.Tap(station);
        Assert.Equal("Facility_1", opened?.name);
        // Only one page exists until facility 2 is unlocked further down.
        var page = Pages(view).Single();
        Assert.True(page.GetComponent<UIView>().IsVisible);
        Assert.Equal(Cfg.FacilityConfig[1].name, page.titleText.text);

        page.ShowItems();
        Host.RunFrames(1);
        var data = Scene.Data.GetFacilityById(1);
        var money = Scene.Money;
        // A model list with an empty slot still shows the current tier's model.
        var models = new List<GameObject> { new GameObject("tier0"), null, new GameObject("tier2") };
        opened.GetComponent<FacilityCom>().LvModels = models;
        foreach (var item in page.lvUpItems)
            item.button.ExecuteClick();
        Assert.Equal((true, false), (models[0].activeSelf, models[2].activeSelf));
        // One click on each row costs 200 for the level, 10000 for the seats and 10000 for the
        // queue.
        Assert.Equal(money - 200 - 10000 - 10000, Scene.Money);
        Assert.Equal((2, 2, 2), (data.level_1, data.level_2, data.level_3));
        Assert.Equal(new BigInteger(110), GameScene.StationCounter.earnMoney);
        Assert.Equal(23, GameScene.StationCounter.maxNumber);
        Host.RunFrames(1);
        // After the clicks the first three values read 110, 22 and 23. The 110 and 23 match the
        // station counter's earnMoney and maxNumber.
        Assert.Equal(new[] { "110", "22", "23" }, new[] { page.valueGo1, page.valueGo2, page.valueGo3 }.Select(g => g.transform.Find("num").GetComponent<Text>().text));

        // A hold buys after 0.5 s, then ever faster.
        Scene.Data.SetMoney(BigInteger.Pow(10, 12));
        Host.RunFrames(1);
        // The list starts at the press time and gets the time of each later level change. It stops
        // at five entries or after 200 frames.
        var at = new List<float> { Time.time };
        page.lvUpItems[0].button.ExecutePointerDown();
        for (int f = 0, lv = data.level_1; f < 200 && at.Count < 5; f++)
        {
            Host.RunFrames(1);
            if (data.level_1 != lv)
            {
                lv = data.level_1;
                at.Add(Time.time);
            }
        }
        page.lvUpItems[0].button.ExecutePointerUp();
        // Pairwise differences of five times give four gaps.
        var gaps = at.Zip(at.Skip(1), (a, b) => b - a).ToArray();
        Assert.Equal(4, gaps.Length);
        // The first purchase comes about 0.5 s after the press; the range allows for frame steps.
        Assert.InRange(gaps[0], 0.49f, 0.53f);
        // Each later gap is strictly shorter than the one before.
        Assert.True(gaps[1] < gaps[0] && gaps[2] < gaps[1] && gaps[3] < gaps[2]);
        int held = data.level_1;
        // A further second after pointer up adds no levels, so release stops the repeat.
        Host.RunSeconds(1);
        Assert.Equal(held, data.level_1);

        // A second facility gives a second page; next and previous wrap.
        Scene.Data.UnlockFacilityById(2);
        // A second tap rebuilds the pages, now one for facility 1 and one for facility 2.
        Scene.Tap(station);
        var pages = Pages(view);
        bool[] Shown() => pages.Select(p => p.GetComponent<UIView>().IsVisible).ToArray();
        Assert.Equal(new[] { true, false }, Shown());
        view.nextPage();
        Assert.Equal(new[] { false, true }, Shown());
        Assert.Equal(Cfg.FacilityConfig[2].name, pages[1].titleText.text);
        // nextPage from the last page wraps to the first.
        view.nextPage();
        Assert.Equal(new[] { true, false }, Shown());
        // prePage from the first page wraps to the last.
        view.prePage();
        Assert.Equal(new[] { false, true }, Shown());
        // A tap on the station from the second page shows its page alone; a go-to from an object
        // that is no facility shows the first page.
        Scene.Tap(station);
        Assert.Equal(new[] { true, false }, Shown());
        view.nextPage();
        // "Menu" carries no facility, so the go-to falls back to the first page.
        GameEventMessage.SendEvent("GoTo LvUpFacility", new GameObject("Menu"));
        Assert.Equal(new[] { true, false }, Shown());

        var popup = Host.Prefab("Popup_Info");
        popup.AddComponent<UIPopup>();
        var info = Scene.Wire<Popup_Info>(popup);
        info.Info_item_prefab = Host.Prefab("InfoRow");
        Scene.Text(info.Info_item_prefab, "title");
        Scene.Child<Image>(Scene.Child(info.Info_item_prefab, "Icon_bg"), "Icon");
        Scene.Text(Scene.Child(info.Info_item_prefab, "add"), "add_text");
        // The popup is registered by name, so ShowInfoPop can open "Popup_Info" through
        // UIPopupManager.
        UIPopupManager.Register("Popup_Info", popup);
        pages[0].ShowInfoPop();
        // Single also proves that exactly one popup instance was opened.
        var shown = Object.FindObjectsOfType<Popup_Info>().Single();
        var texts = shown.Container.gameObject.GetComponentsInChildren<Text>();
        Assert.Equal(Cfg.FacilityConfig[1].name, shown.TitleText.text);
        // Three tiers start at levels 1, 25 and 50, with bonuses of +0%, +50% and +100%.
        Assert.Equal(new[] { "1", "25", "50" }, texts.Where(t => t.name == "title").Select(t => t.text));
        Assert.Equal(new[] { "+0%", "+50%", "+100%" }, texts.Where(t => t.name == "add_text").Select(t => t.text));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(1, 0, 49, 50)] // the level stops at the last tier (maxLv -1)
    [InlineData(1, 1, 29, 30)] // seats: Facility_Max_Level2
    [InlineData(3, 1, 3, 4)] // facility 3's seats: Facility_SM_Max_Level2
    [InlineData(1, 2, 29, 30)] // queue: Facility_Max_Level3
    public void FacilityLvUpItem_StopsAtItsCapAndShowsTheMaxLabel(int id, int idx, int from, int cap)
    {
        Scene.Game();
        // Facility 3 is unlocked, so the case with id 3 has a page to show.
        Scene.Data.UnlockFacilityById(3);
        var view = FacilityPages();
        var data = Scene.Data.GetFacilityById(id);
        // The level is set one below the cap, using the same index mapping as Level. For example,
        // (1, 0, 49, 50) puts level_1 at 49 and expects one click to reach 50.
        if (idx == 0) data.level_1 = from; else if (idx == 1) data.level_2 = from; else data.level_3 = from;
        Scene.Data.SetMoney(BigInteger.Pow(10, 15));
        // ShowPageById picks the page for the facility, and exactly one page must then be visible.
        view.ShowPageById(id);
        var page = Pages(view).Single(p => p.GetComponent<UIView>().IsVisible);
        page.ShowItems();
        Host.RunFrames(1);
        var item = page.lvUpItems[idx];
        item.button.ExecuteClick();
        Host.RunFrames(1);
        Assert.Equal(cap, Level(data, idx));
        Assert.True(item.MaxLvText.activeSelf);
        Assert.False(item.button.gameObject.activeSelf);
        // OnClick is called directly because the button is hidden at the cap; the level must not
        // move past it.
        item.OnClick();
        Assert.Equal(cap, Level(data, idx));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UpgradePark_TapOpensTheParkWhoseRowsBuyCapacityCarsAndPeopleUpToTheCap()
    {
        Scene.Game();
        GameObject opened = null;
        // This captures which scene object opened the park view, the same way as for facilities.
        Message.AddListener<GameEventMessage>("GoTo Park", m => opened = m.Source);
        var go = Scene.Asleep("Park");
        go.AddComponent<UIView>();
        var view = Scene.Wire<LvUpParkChildView>(go);
        view.lvUpItems = new ParkLvUpItem[3];
        for (int i = 0; i < 3; i++)
        {
            view.lvUpItems[i] = Scene.Wire<ParkLvUpItem>(Scene.Child<UIView>(go, "item" + i).gameObject);
            view.lvUpItems[i].MaxLvText.SetActive(false);
        }
        go.SetActive(true);
        Host.RunSeconds(0.6f);
        // The tap at (-10, 0, 0) is expected to hit Facility_0, the park.
        Scene.Tap(new Vector3(-10, 0, 0));
        Assert.Equal("Facility_0", opened?.name);
        view.OnShow();
        view.ShowItems();
        Scene.Data.SetMoney(BigInteger.Pow(10, 9));
        Host.RunFrames(1);
        // The start values are 5 places, 5 cars and 6 people, each rate suffixed with the Chinese
        // for "per minute".
        Assert.Equal(("5", "5/分钟", "6/分钟"), (view.parkCountText.text, view.carCountText.text, view.personCountlText.text));
        Assert.Equal(GameManager.instance.CarParkCount.ToString(), view.parkedText.text);

        var money = Scene.Money;
        foreach (var item in view.lvUpItems)
            item.button.ExecuteClick();
        // One click per row costs 26000 for capacity, 20000 for cars and 49000 for people.
        Assert.Equal(money - 26000 - 20000 - 49000, Scene.Money);
        Host.RunFrames(1);
        Assert.Equal(("10", "7/分钟", "9/分钟"), (view.parkCountText.text, view.carCountText.text, view.personCountlText.text));

        // Car rate stops at Park_Max_Level2_3.
        var park = Scene.Data.GetFacilityById(0);
        // One below the car-rate cap of 20, so one click reaches it.
        park.level_2 = 19;
        view.ShowItems();
        Host.RunFrames(1);
        var cars = view.lvUpItems[1];
        cars.button.ExecuteClick();
        Host.RunFrames(1);
        Assert.Equal(20, park.level_2);
        Assert.True(cars.MaxLvText.activeSelf);
        Assert.False(cars.button.gameObject.activeSelf);
        // At the cap the car rate reads 43 per minute.
        Assert.Equal("43/分钟", view.carCountText.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void UpgradeBuilding_TapOpensTheBuildingWhoseItemsLevelAndBuildMachinesUpToTheCaps()
    {
        Scene.Game();
        var hall = GameObject.Find("Building_0").GetComponent<BuildingCom>();
        // A hidden Machine_1 counter is added to the hall's CounterList. Building a new machine is
        // later expected to activate it.
        var machine = Scene.Child<Counter>(hall.gameObject, "Machine_1").gameObject;
        machine.SetActive(false);
        hall.CounterList.Add(machine);
        var go = Scene.Asleep("LvUpBuilding");
        var ui = go.AddComponent<UIView>();
        ui.ViewCategory = "Transport";
        ui.ViewName = "LvUp Building";
        var view = Scene.Wire<LvUpBuildingView>(go);
        view.itemPrefab = Host.Prefab("BuildItem");
        Scene.Wire<LvUpBuildItem>(view.itemPrefab).MaxLvText.SetActive(false);
        view.buildNewPrefab = Host.Prefab("NewBuild");
        Scene.Wire<NewBuildItem>(view.buildNewPrefab);
        var ticket = Scene.Asleep("TicketMachine");
        ticket.AddComponent<TicketMachine>();
        // Ten model children named 0 to 9 stand for the ticket machine's skins.
        var models = Scene.Child(ticket, "models");
        for (int i = 0; i < 10; i++)
            Scene.Child(models, i.ToString());
        go.SetActive(true);
        ticket.SetActive(true);
        Host.RunFrames(1);

        // The tap at (-4, 0, -4) is expected to open Building_0, whose single machine gives one
        // item.
        Scene.Tap(new Vector3(-4, 0, -4));
        Host.RunFrames(1);
        LvUpBuildItem[] Items() => view.scrollContent.GetComponentsInChildren<LvUpBuildItem>();
        Assert.Equal(Cfg.BuidingConfig[0].name, view.nameText.text);
        var item = Items().Single();
        Assert.Equal("1", item.lvText.text);
        var money = Scene.Money;
        item.OnClick();
        // Level 1 to 2 costs 2000.
        Assert.Equal(money - 2000, Scene.Money);
        Assert.Equal("2", item.lvText.text);
        // At level 2, billTime is 60 / 10.4, about 5.769 s, checked to three places.
        Assert.Equal(60f / 10.4f, hall.CounterList[0].GetComponent<Counter>().billTime, 3);

        // A hold repeats ever faster: 0.5, 0.3, 0.2, 0.15 s apart.
        Scene.Data.SetMoney(BigInteger.Pow(10, 20));
        item.OnPointerDown();
        // Purchases at 0.5, 0.8, 1.0 and 1.15 s fit in 1.2 s and take the level from 2 to 6. The
        // range allows one to miss by a frame.
        Host.RunSeconds(1.2f);
        item.OnPointerUp();
        Assert.InRange(Scene.Data.GetBuildingLvById(0, 0), 5, 6);

        // The ticket machine changes skin every 10 levels.
        var levels = Scene.Data.GetBuildingDomainById(0).childrenlevels;
        levels[0] = 9;
        // The event makes the item re-read level 9 before the click takes it to 10.
        GameEventMessage.SendEvent("Update Building UI");
        item.OnClick();
        Host.RunFrames(1);
        // At level 10, only model "1" is active.
        Assert.Equal("1", string.Concat(Enumerable.Range(0, 10).Where(i => models.transform.Find(i.ToString()).gameObject.activeSelf)));

        // The level stops at Building_Max_Level.
        levels[0] = 99;
        Host.RunFrames(1);
        GameEventMessage.SendEvent("Update Building UI");
        // Two clicks from 99 still end at 100, confirming the cap.
        item.OnClick();
        item.OnClick();
        Host.RunFrames(1);
        Assert.Equal(100, levels[0]);
        Assert.True(item.MaxLvText.activeSelf);
        Assert.False(item.lvUpBtn.gameObject.activeSelf);

        // A new machine costs 10000, gets an item and its counter; none past Building_Machine_Max.
        var build = view.scrollContent.GetComponentInChildren<NewBuildItem>();
        money = Scene.Money;
        build.OnBuildBtnClick();
        Assert.Equal(money - 10000, Scene.Money);
        Assert.Equal(2, Items().Length);
        // The build item now offers machine number 3.
        Assert.Equal("3", build.idText.text);
        Assert.True(machine.activeSelf);
        // Three more levels bring the machines to five, so one more build reaches six. At that
        // count the build item is removed.
        levels.AddRange(new[] { 1, 1, 1 });
        GameEventMessage.SendEvent("Update Building UI");
        build.OnBuildBtnClick();
        Host.RunFrames(1);
        Assert.Equal(6, levels.Count);
        Assert.Equal(6, Items().Length);
        Assert.Null(view.scrollContent.GetComponentInChildren<NewBuildItem>());
        // Going from a building below the cap to one at it takes the build item away.
        GameEventMessage.SendEvent("GoTo LvUpBuilding", GameObject.Find("Building_1"));
        Assert.NotNull(view.scrollContent.GetComponentInChildren<NewBuildItem>());
        GameEventMessage.SendEvent("GoTo LvUpBuilding", GameObject.Find("Building_0"));
        Host.RunFrames(1);
        Assert.Null(view.scrollContent.GetComponentInChildren<NewBuildItem>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Campaign_CostsIncomeTimesNewCostAndRaisesTheRatesForItsDuration()
    {
        Scene.Game();
        var go = Scene.Asleep("Propaganda");
        var view = Scene.Wire<PropagandaView>(go);
        view.runnigText.SetActive(false);
        go.SetActive(true);
        Host.RunFrames(1);
        // The cost is the total earnings per second times the campaign's newCost, parsed as a
        // BigInteger.
        var cost = Scene.Data.GetFacilityEarnTotalPerS() * BigInteger.Parse(Cfg.PropagandaConfig[0].newCost);
        // One short of the cost: the button is disabled and StartPropaganda must not start the
        // timer.
        Scene.Data.SetMoney(cost - 1);
        view.OnShow();
        Assert.Equal(Global.serializeNumber(cost), view.button.Label);
        Assert.False(view.button.Interactable);
        view.StartPropaganda();
        Assert.True(Scene.Data.Domain.propaganda.timeLeft <= 0);

        Scene.Data.SetMoney(cost * 2);
        view.OnShow();
        Assert.True(view.button.Interactable);
        view.StartPropaganda();
        // Starting with double the cost leaves exactly the cost.
        Assert.Equal(cost, Scene.Money);
        Assert.Equal(300, Scene.Data.Domain.propaganda.timeLeft);
        Assert.False(view.button.gameObject.activeSelf);
        Assert.True(view.runnigText.activeSelf);
        // During the campaign the car and person rates are 6 and 7.2 per minute, 1.2 times the 5
        // and 6 seen without one.
        Assert.Equal(6f, Global.CarPerMinute(), 3);
        Assert.Equal(7.2f, Global.PersonPerMinute(), 3);

        Host.RunSeconds(1);
        Assert.Equal(300, view.timeBarPro.MaxValue);
        Assert.InRange(view.timeBarPro.Value, 298.9f, 299.1f);
        // After one second, 299 s remain, which is 4 minutes 59 seconds, so the text starts with
        // 4, "minutes" in Chinese, then 5.
        Assert.StartsWith("4分钟5", view.timeLeftText.text);

        // With 0.5 s left, 0.6 s of run time ends the campaign and restores the button and rates.
        Scene.Data.Domain.propaganda.timeLeft = 0.5f;
        Host.RunSeconds(0.6f);
        Assert.True(view.button.gameObject.activeSelf);
        Assert.False(view.runnigText.activeSelf);
        Assert.Equal(5f, Global.CarPerMinute());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Property_ShowsRatesTheQueueAndARowPerUnlockedFacilityWithBadges()
    {
        Scene.Game();
        Scene.Data.UnlockFacilityById(2);
        var row = Host.Prefab("InfoRow");
        Scene.Wire<FacilityInfoItem>(row);
        var go = Scene.Asleep("Property");
        go.AddComponent<UIView>();
        var view = Scene.Wire<PropertyView>(go);
        view.itemPrefab = row;
        go.SetActive(true);
        // Slot 0 of facility 2's queue is set to 4, so the total queue is at least 4.
        GameManager.instance.facilityQueueDic[2][0] = 4;
        Host.RunFrames(1);
        // Station 100 x 20 seats / 15 s = 133 a second, shop 1000 / 5 s = 200.
        Assert.Equal(Global.serializeNumber(333 * 60) + " /分钟", view.earnText.text);
        Assert.Equal("6 /分钟", view.passengerText.text);
        Assert.Equal(92f, float.Parse(view.capacityText.text.Split(' ')[0]), 3);
        // The total covers both facility and building queues. The upper bound leaves room for
        // agents that arrived during the frame.
        int queued = GameManager.instance.facilityQueueDic.Values.Concat(GameManager.instance.buildQueueDic.Values).Sum(l => l.Sum());
        Assert.InRange(queued, 4, 1000);
        Assert.Equal(queued.ToString(), view.queueText.text);

        var rows = view.scrollViewContent.GetComponentsInChildren<FacilityInfoItem>();
        // Each row gets B for its best badge, L for its lowest, or - for neither.
        string Badges() => string.Concat(rows.Select(r => r.bestGO.activeSelf ? "B" : r.lowestGO.activeSelf ? "L" : "-"));
        Assert.Equal(new[] { Cfg.FacilityConfig[1].name, Cfg.FacilityConfig[2].name }, rows.Select(r => r.nameText.text));
        // The station shows the lowest badge and the shop the best, matching their 133 and 200 per
        // second.
        Assert.Equal("LB", Badges());
        Scene.Data.UnlockFacilityById(3);
        view.OnShow();
        rows = view.scrollViewContent.GetComponentsInChildren<FacilityInfoItem>();
        // With facility 3 unlocked, the middle row gets no badge.
        Assert.Equal("L-B", Badges());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Tasks_ProgressFollowsLiveStateAndAClaimPaysAndBringsTheNextTask()
    {
        Scene.Game();
        var row = Host.Prefab("TaskRow");
        Scene.Wire<TaskItem>(row);
        var go = Scene.Asleep("Tasks");
        go.AddComponent<UIView>();
        var view = Scene.Wire<TaskView>(go);
        view.itemPrefab = row;
        go.SetActive(true);
        Host.RunFrames(1);
        view.OnShow();
        TaskItem[] Rows() => view.itemContent.GetComponentsInChildren<TaskItem>();
        var names = Cfg.TaskConfig.Select(t => t.name).ToArray();
        Assert.Equal(names.Take(3), Rows().Select(r => r.nameText.text));
        // None of the 12 tasks is done yet.
        Assert.Equal("0/12", view.completeText.text);

        Scene.Data.GetFacilityById(1).level_1 = 10;
        Scene.Data.GetBuildingDomainById(0).UnLock();
        Host.RunFrames(1);
        // A station level of 10 meets the first task, and unlocking a building meets the third;
        // the second is still at 0 of 50.
        Assert.Equal(new[] { "10/10", "0/50", "2/2" }, Rows().Select(r => r.valueText.text));
        Assert.Equal(new[] { true, false, true }, Rows().Select(r => r.button.Interactable));

        Assert.Empty(Host.Errors);
        // A claimed row goes at the end of the frame; its Update on that frame finds no task and throws (left as it is).
        var money = Scene.Money;
        Rows()[0].OnClick();
        // Claiming the first task pays 20000.
        Assert.Equal(money + 20000, Scene.Money);
        // This fills the second task's progress, so its row is claimable after the list moves up.
        Scene.Data.UpdateTaskValue(0, 1, 1, 50);
        Host.RunFrames(1);
        Assert.Equal(names.Skip(1).Take(3), Rows().Select(r => r.nameText.text));
        Assert.Equal("1/12", view.completeText.text);
        Assert.True(Rows()[0].button.Interactable);
        Rows()[0].OnClick();
        // The second task pays 10 diamonds.
        Assert.Equal(10, Scene.Data.GetDiamond());
        Host.RunFrames(1);
        Assert.Equal(names.Skip(2).Take(3), Rows().Select(r => r.nameText.text));

        // Task 6 counts the paid departures at the station (facility 1) alone.
        Scene.Data.Domain.tasks = new[] { new TaskDomain(6) };
        int paid = 0;
        // Each agent leaving the station's passenger node is counted, to compare with the task's
        // value after 90 s.
        GameScene.StationCounter.passengerNode.agentLeft += a => paid++;
        Host.RunSeconds(90);
        Assert.True(paid > 0);
        Assert.Equal(paid, Scene.Data.GetTaskId(6).value);
    }

    [Fact]
    public void TopBar_ShowsAbbreviatedMoneyAndDiamondsAndFollowsTheirChanges()
    {
        // Fresh is used instead of Game, so money starts at 50K and diamonds at 0.
        Scene.Fresh();
        Host.RunSeconds(1);
        var go = Scene.Asleep("Top");
        var top = Scene.Wire<TopView>(go);
        go.SetActive(true);
        Host.RunFrames(1);
        Assert.Equal(("50K", "0"), (top.moneyText.text, top.diamondText.text));
        Scene.Data.SetMoney(1234567);
        Scene.Data.SetDiamond(30);
        Host.RunFrames(1);
        // 1234567 is shown as 1.23M, and diamonds show in full.
        Assert.Equal(("1.23M", "30"), (top.moneyText.text, top.diamondText.text));
        Assert.Empty(Host.Errors);
    }
}
