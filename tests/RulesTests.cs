/*
 * Checks the game's number rules in Global and GameDataManager by setting levels directly and
 * comparing fixed results: upgrade costs, earnings, queue sizes, intervals, time and number
 * formatting, guide and station flags, level caps, tier lookup, task bookkeeping, offline interval
 * and the event manager. Each test that needs game data starts from Scene.Fresh, so values come
 * from a new game's defaults plus the levels it sets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Core.Utilities;
using PassengerTransportTycoon;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// One instance can listen to both event types. It records GameEvent names, and QueueEvent type
    /// and id as "AddPerson 4", so exact delivery order and counts can be compared.
    /// </summary>
    class Listener : EventListener<GameEvent>, EventListener<QueueEvent>
    {
        public readonly List<string> Got = new List<string>();
        public void OnEvent(GameEvent e) => Got.Add(e.EventName);
        public void OnEvent(QueueEvent e) => Got.Add(e.EventType + " " + e.id);
    }

    [Fact]
    public void ParkCosts_RoundUpToTheirStepsAtEachLevel()
    {
        Scene.Fresh();
        var park = Scene.Data.GetFacilityById(0);
        var count = new List<BigInteger>();
        var car = new List<BigInteger>();
        var person = new List<BigInteger>();
        foreach (var lv in new[] { 1, 4 })
        {
            // All three park levels are set together, at 1 and then at 4, so the three cost
            // formulas are each checked at the same two points.
            park.level_1 = park.level_2 = park.level_3 = lv;
            count.Add(Global.ParkCountUpCost());
            car.Add(Global.ParkCarUpCost());
            person.Add(Global.ParkPersonUpCost());
        }
        Assert.Equal(new BigInteger[] { 26000, 186500 }, count);
        Assert.Equal(new BigInteger[] { 20000, 74500 }, car);
        Assert.Equal(new BigInteger[] { 49000, 393000 }, person);
    }

    [Fact]
    public void FacilityCosts_LvUpCostStopsAtTheLastTier_IntervalClampsTo1_QueueDiffersForStations()
    {
        Scene.Fresh();
        var bus = Scene.Data.GetFacilityById(1);
        var shop = Scene.Data.GetFacilityById(2);
        var costs = new List<BigInteger>();
        foreach (var lv in new[] { 10, 50 })
        {
            bus.level_1 = lv;
            costs.Add(Global.FacilityLvUpCost(1));
        }
        // Bus upgrades cost 239 at level 10. At level 50 the cost is -1, which is how a level past
        // the last tier is reported.
        Assert.Equal(new BigInteger[] { 239, -1 }, costs);

        bus.level_3 = 30;
        // The bus interval at level_3 30 is 6.3, within 4 decimal places. The shop at level_3 60
        // is clamped to 1.
        Assert.Equal(6.3f, Global.FacilityInterval(1), 4);
        shop.level_3 = 60;
        Assert.Equal(1f, Global.FacilityInterval(2));

        bus.level_2 = 3;
        // Queue size comes from level_2: 26 for the bus at 3 and 9 for the shop at 4, so stations
        // and other facilities differ.
        Assert.Equal(26, Global.FacilityQueueNum(1));
        shop.level_2 = 4;
        Assert.Equal(9, Global.FacilityQueueNum(2));
    }

    [Fact]
    public void FacilityEarnPerS_ParkZeroStationsBySeatTierBonusesAndLargeValues()
    {
        Scene.Fresh();
        // The park earns nothing, and the bus earns 133 at its defaults.
        Assert.Equal(0, Global.FacilityEarnPerS(0));
        Assert.Equal(133, Global.FacilityEarnPerS(1));
        var shop = Scene.Data.GetFacilityById(2);
        shop.UnLock();
        shop.level_1 = 25;
        Assert.Equal(1020, Global.FacilityEarnPerS(2));
        var rail = Scene.Data.GetFacilityById(13);
        rail.UnLock();
        rail.level_1 = 100000;
        rail.level_2 = 100;
        // 2975267000 exceeds int.MaxValue, so earnings are checked as BigInteger.
        Assert.Equal(2975267000, Global.FacilityEarnPerS(13));
    }

    [Fact]
    public void Buildings_PriceLvUpCostQueueAndService()
    {
        Scene.Fresh();
        var d = Scene.Data;
        // The price of another building goes from 600 to 1500 after one is built, and to 1800
        // after child 0 is raised twice (child levels 3 and 1).
        Assert.Equal(600, Global.BuildingPrice(0));
        d.BuildNewBuildingById(0);
        Assert.Equal(1500, Global.BuildingPrice(0));
        d.LvUpBuildingById(0, 0);
        d.LvUpBuildingById(0, 0);
        Assert.Equal(new[] { 3, 1 }, d.GetBuildingDomainById(0).childrenlevels);
        Assert.Equal(1800, Global.BuildingPrice(0));
        // Upgrade cost is given per child index, including index 2, which is not built yet.
        Assert.Equal(new BigInteger[] { 3500, 2900, 3153 }, new[] { 0, 1, 2 }.Select(i => Global.BuildingLvUpCost(0, i)));

        // Queue size is 5 for levels 1 to 5, then rises: 6 at level 6 and 7 at level 11.
        Assert.Equal(new[] { 5, 5, 6, 7 }, new[] { 1, 5, 6, 11 }.Select(Global.BuildingQueueNum));
        Assert.Equal(new[] { 10f, 10.4f, 20f }, new[] { 1, 2, 26 }.Select(Global.BuildingServiceSpeed));
        // With children at levels 3 and 1 the total service is 20.8. An unknown building id gives
        // 0.
        Assert.Equal(20.8f, d.GetBuildingTotalService(0), 4);
        Assert.Equal(0f, d.GetBuildingTotalService(9));
    }

    [Fact]
    public void TimeFormats_ShowHoursMinutesSeconds()
    {
        // Zero units are left out: 0 gives an empty string, and 90000 s shows as 25 hours with no
        // day unit.
        Assert.Equal(new[] { "", "1小时1分钟1秒", "25小时" }, new long[] { 0, 3661, 90000 }.Select(Global.TimeFormat));
        // The clock form always has minutes and seconds and adds hours only when there are any,
        // for example 3725 as 01:02:05.
        Assert.Equal(new[] { "00:00", "00:05", "02:05", "01:02:05" }, new long[] { 0, 5, 125, 3725 }.Select(Global.TimeFormatNoWord));
        Assert.Equal("<color=#f00>1</color>分钟<color=#f00>1</color>秒", Global.TimeFormatColor(61, "#f00"));
        // 7230 s is 2 h 0 min 30 s, and the zero minutes are dropped between the coloured numbers.
        Assert.Equal("<color=#f00>2</color>小时<color=#f00>30</color>秒", Global.TimeFormatColor(7230, "#f00"));
    }

    [Theory]
    [InlineData("0", "0")]
    [InlineData("999", "999")]
    [InlineData("1500", "1.5K")]
    [InlineData("600000", "600K")]
    [InlineData("1234567", "1.23M")]
    public void SerializeNumber_AbbreviatesWithUnitsAndTwoDecimals(string value, string shown)
    {
        // Values below 1000 are unchanged. Larger ones get a unit with up to two decimals and
        // trailing zeros dropped: 1500 gives 1.5K and 1234567 gives 1.23M.
        Assert.Equal(shown, Global.serializeNumber(value));
    }

    [Fact]
    public void Lerp_InterpolatesFromAToBWithTClamped()
    {
        // t is clamped to 1, so 3 returns b exactly.
        Assert.Equal(200, Global.Lerp(100, 200, 3f));
        Assert.Equal(150, Global.Lerp(100, 200, 0.5f));
    }

    [Fact]
    public void GuideAndStation_Flags()
    {
        Scene.Fresh();
        var d = Scene.Data.Domain;
        var running = new List<(bool, bool)>();
        foreach (var step in new[] { 0, -1, 101, -2 })
        {
            d.guideStepId = step;
            // The guide counts as running at step 0 either way. Steps -1 and 101 count only
            // without the flag, and -2 never counts.
            running.Add((Global.isGuideRuning(), Global.isGuideRuning(true)));
        }
        Assert.Equal(new[] { (true, true), (true, false), (true, false), (false, false) }, running);
        // Among ids 0 to 19, only these six are stations.
        Assert.Equal(new[] { 1, 4, 6, 8, 11, 13 }, Enumerable.Range(0, 20).Where(Global.isStation));
    }

    [Fact]
    public void LvUpFacilityById_CapsLevel2And3ById()
    {
        Scene.Fresh();
        var d = Scene.Data;
        FacilityDomain park = d.GetFacilityById(0), shop = d.GetFacilityById(2), food = d.GetFacilityById(3);
        // Park level_2 stops at 20. A level_3 already above its cap of 20 is pulled down to it by
        // the next upgrade.
        park.level_2 = 19;
        d.LvUpFacilityById(0, 1);
        d.LvUpFacilityById(0, 1);
        park.level_3 = 25;
        d.LvUpFacilityById(0, 2);
        Assert.Equal((20, 20), (park.level_2, park.level_3));

        // The food facility caps level_2 at 4 and level_3 at 30, so each second upgrade does
        // nothing.
        food.level_2 = 3;
        d.LvUpFacilityById(3, 1);
        d.LvUpFacilityById(3, 1);
        food.level_3 = 29;
        d.LvUpFacilityById(3, 2);
        d.LvUpFacilityById(3, 2);
        Assert.Equal((4, 30), (food.level_2, food.level_3));

        // The shop caps level_2 at 30, while level_1 keeps rising: 100 becomes 101.
        shop.level_2 = 29;
        d.LvUpFacilityById(2, 1);
        d.LvUpFacilityById(2, 1);
        shop.level_1 = 100;
        d.LvUpFacilityById(2, 0);
        Assert.Equal((101, 30), (shop.level_1, shop.level_2));
    }

    [Fact]
    public void FacilityTiers_CurrentAndNextChildByLevel()
    {
        Scene.Fresh();
        var d = Scene.Data;
        var bus = d.GetFacilityById(1);
        var tiers = new List<(string, string)>();
        // Bus tiers are looked up at levels 1, 25 and 50. At the last tier the next child has a
        // null name, and an unknown facility id gives null for both.
        foreach (var lv in new[] { 1, 25, 50 })
        {
            bus.level_1 = lv;
            tiers.Add((d.GetFacilityCurrentChildIdById(1).name, d.GetFacilityNextChildIdById(1).name));
        }
        Assert.Equal(new[] { ("简易公交站", "标准公交站"), ("标准公交站", "豪华公交站"), ("豪华公交站", null) }, tiers);
        Assert.Equal("超市", d.GetFacilityCurrentChildIdById(2).name);
        Assert.Null(d.GetFacilityCurrentChildIdById(99).name);
        Assert.Null(d.GetFacilityNextChildIdById(99).name);
    }

    [Fact]
    public void Tasks_LiveValuesAddOnlyToTheirTargetAndCompletedTasksAreReplaced()
    {
        Scene.Fresh();
        var d = Scene.Data;
        d.GetFacilityById(1).level_1 = 7;
        d.GetFacilityById(1).level_2 = 3;
        d.BuildNewBuildingById(0);
        // An update adds only to the task whose target matches: task 2 gets +5 and the second call
        // changes nothing, while tasks 1 and 3 show values taken from live game state.
        d.UpdateTaskValue(0, 1, 1, 5);
        d.UpdateTaskValue(0, 2, 1, 5);
        Assert.Equal(new[] { (1, 7), (2, 5), (3, 2) }, d.Domain.tasks.Select(t => (t.id, t.value)));

        // Completing task 2 removes it and appends task 4 at 0. A full UpdateTaskValue then fills
        // task 4's live value of 24.
        d.CompletedTaskById(2);
        Assert.Equal(new[] { (1, 7), (3, 2), (4, 0) }, d.Domain.tasks.Select(t => (t.id, t.value)));
        d.UpdateTaskValue();
        Assert.Equal(24, d.GetTaskId(4).value);

        // An id already in completedTaskIds is dropped on the next update and replaced by the next
        // id. The completed list keeps insertion order: 2, 1, 4.
        d.Domain.completedTaskIds.Add(1);
        d.UpdateTaskValue();
        Assert.Equal(new[] { 3, 4, 5 }, d.Domain.tasks.Select(t => t.id));
        d.CompletedTaskById(4);
        Assert.Equal(new[] { 3, 5, 6 }, d.Domain.tasks.Select(t => t.id));
        Assert.Equal(new[] { 2, 1, 4 }, d.Domain.completedTaskIds);
    }

    [Fact]
    public void OfflineInterval_CountsDownTheCampaignAndIsReusedWhenNoTimeWasStored()
    {
        Scene.Fresh();
        var d = Scene.Data;
        // 100 s away takes 100 from a 150 s campaign, leaving about 50, and the stamp is refreshed
        // to now.
        d.Domain.propaganda.timeLeft = 150;
        long now = Global.GetTimeStamp();
        d.Domain.offLineSecond = now - 100;
        d.OnApplicationPause(false);
        Assert.InRange(d.Domain.propaganda.timeLeft, 49, 50);
        Assert.InRange(d.Domain.offLineSecond, now, now + 1);

        // With no stored stamp, the last interval of about 100 is reused. The campaign's remaining
        // 50 cannot absorb another 100, so it stops at 0.
        d.Domain.offLineSecond = 0;
        d.OnApplicationPause(false);
        Assert.InRange(d.OfflineInterval, 100, 101);
        Assert.Equal(0, d.Domain.propaganda.timeLeft);
    }

    [Fact]
    public void EventManager_AddsOnceRemovesOneAndTriggersOnlyListenersOfTheType()
    {
        Scene.Fresh();
        Listener a = new Listener(), b = new Listener(), q = new Listener();
        // Adding a twice still delivers "x" once. One removal detaches it fully, so it misses "y"
        // and gets "w" only after being added again. q sees only the queue event.
        EventManager.AddListener<GameEvent>(a);
        EventManager.AddListener<GameEvent>(a);
        EventManager.AddListener<GameEvent>(b);
        EventManager.AddListener<QueueEvent>(q);
        GameEvent.Trigger("x");
        QueueEvent.Trigger(QueueETypes.AddPerson, 4);
        EventManager.RemoveListener<GameEvent>(a);
        GameEvent.Trigger("y");
        EventManager.RemoveListener<GameEvent>(b);
        EventManager.RemoveListener<QueueEvent>(q);
        GameEvent.Trigger("z");
        EventManager.AddListener<GameEvent>(a);
        GameEvent.Trigger("w");
        EventManager.RemoveListener<GameEvent>(a);
        Assert.Equal(new[] { "x", "w" }, a.Got);
        Assert.Equal(new[] { "x", "y" }, b.Got);
        Assert.Equal(new[] { "AddPerson 4" }, q.Got);
    }
}
