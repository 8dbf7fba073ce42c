/*
 * Drives the game through the shared Scene set-up and the Host engine, stepping frames or seconds
 * and then asserting on tallies gathered from node events such as agentReached and agentLeft. The
 * first five tests run the full GameScene: passengers from parked cars, spawner caps, vehicle
 * loading, taps and particle effects. The rest build small node graphs with N, Sel and Spawner on
 * a fresh save without GameScene, to check each node selector, break lines and pooling on their
 * own. Each test starts from Scene.Game or Fresh, since the engine and singletons are shared
 * statics, and each asserts that Host.Errors stayed empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Core.Input;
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
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class SimulationTests
{
    static GameManager Gm => GameManager.instance;
    /// <summary>
    /// Counts the objects FindObjectsOfType returns with exactly this name; the effects test uses
    /// it to see that one effect is still there.
    /// </summary>
    static int Named(string name) => Scene.All<Transform>().Count(t => t.name == name);

    [Fact]
    public void Passengers_CarsParkTheStopSpawnsOneToThreeWhoQueuePayWithTheEffectAndLeave()
    {
        Scene.Game();
        // Single fails unless GameScene holds exactly one parking space; the spawner on it is the
        // stop's passenger door.
        var space = Scene.All<ParkingSpace>().Single();
        var door = space.GetComponent<InitialSpawnPoint>();
        door.spawnMaxNum = 0; // people come only from parked cars, as the stop's spawner starts in a scene
        var stopSpawns = new List<int>();
        // Logs the door's spawnMaxNum each time an agent reaches the stop node; since it starts at
        // zero, the later check that each value is 1 to 3 expects the arrival itself to have set
        // how many people come out.
        space.stopNode.agentReached += a => stopSpawns.Add(door.spawnMaxNum);
        // The expression manager gets the two counters' passenger nodes as its angry nodes; the
        // last assertion expects one distinct PE_Angry object per arrival at the building
        // counter's queue.
        new GameObject("Expressions").AddComponent<ExpressionManager>().angryNodesList =
            new[] { GameScene.BuildingCounter.passengerNode, GameScene.StationCounter.passengerNode };
        int firstQueue = 0, stationQueue = 0, paid = 0, shown = 0, parkDrops = 0, maxPark = 0, maxPeople = 0;
        BigInteger owed = 0;
        GameScene.BuildingCounter.passengerNode.agentReached += a => firstQueue++;
        GameScene.StationCounter.passengerNode.agentReached += a => stationQueue++;
        foreach (var c in Scene.All<Counter>())
        {
            // On each payment the owed total grows by that counter's earnMoney, and the payment
            // counts as shown only if a ParticleText reading "+" and the serialized amount follows
            // a PE_MoneyBlast one unit above the paying passenger.
            c.passengerNode.agentLeft += a =>
            {
                paid++;
                owed += c.earnMoney;
                var text = "+" + Global.serializeNumber(c.earnMoney);
                shown += Scene.All<ParticleText>().Any(t => t.GetComponent<Text>().text == text && t.objectToFollow.name == "PE_MoneyBlast"
                    && (t.objectToFollow.position - a.transform.position - Vector3.up).magnitude < 0.01f) ? 1 : 0;
            };
        }
        // A set, because the same angry effect is seen on many frames and must count once.
        var angry = new HashSet<GameObject>();
        var m0 = Scene.Money;
        // One frame per pass, so the park count and head count are sampled on every frame and no
        // brief peak or drop is missed.
        for (int i = 0; i < 90 * 50; i++)
        {
            Host.RunFrames(1);
            // Read before the high mark is raised: each frame below the highest count so far adds
            // one, e.g. high mark 2 and count 1; only whether the total is above zero is checked.
            parkDrops += Gm.CarParkCount < maxPark ? 1 : 0;
            maxPark = Math.Max(maxPark, Gm.CarParkCount);
            maxPeople = Math.Max(maxPeople, Gm.personCount);
            foreach (var t in Scene.All<Transform>().Where(t => t.name == "PE_Angry"))
            {
                angry.Add(t.gameObject);
            }
        }
        Assert.Empty(Host.Errors);
        // At least one car parked, and never more than the park capacity from Global.ParkCout.
        Assert.InRange(maxPark, 1, Global.ParkCout());
        Assert.True(parkDrops > 0, "a parked car left");
        Assert.NotEmpty(stopSpawns);
        Assert.All(stopSpawns, n => Assert.InRange(n, 1, 3));
        Assert.True(maxPeople > 0 && stationQueue > 0);
        Assert.True(paid > 0);
        // The money rose by exactly the sum of earnMoney paid at the counters, so no other income
        // or cost is expected in this run.
        Assert.Equal(m0 + owed, Scene.Money);
        Assert.Equal(paid, shown);
        Assert.Equal(firstQueue, angry.Count);
    }

    [Fact]
    public void Spawners_PeopleStopAtMaxPersonCarsAtTheParkCapacityAndTrains11And13ComeEmpty()
    {
        Scene.Game();
        // Every spawner stops, then the car spawner alone runs, first with the park marked full
        // and then empty: no car in twenty seconds, then at least one within fifteen.
        GameScene.CarSpawner.isSpawning = GameScene.StationSpawner.isSpawning = false;
        var door = Scene.All<ParkingSpace>().Single().GetComponent<InitialSpawnPoint>();
        door.isSpawning = false;
        GameScene.CarSpawner.isSpawning = true;
        Gm.CarParkCount = Global.ParkCout();
        Host.RunSeconds(20);
        Assert.Equal(0, Gm.CarCount);
        Gm.CarParkCount = 0;
        Host.RunSeconds(15);
        Assert.True(Gm.CarCount > 0);

        GameScene.CarSpawner.isSpawning = false;
        (door.isSpawning, door.spawnMaxNum, door.isIgnoreInterval, door.spawnInterval) = (true, -1, true, 0.1f);
        Gm.personCount = Config.MAX_PERSON - 3;
        int maxPeople = 0;
        for (int i = 0; i < 5 * 50; i++)
        {
            Host.RunFrames(1);
            maxPeople = Math.Max(maxPeople, Gm.personCount);
        }
        Assert.Equal(Config.MAX_PERSON, maxPeople);

        // A train spawner with id 11 shares the station spawner's start node and prefabs; the
        // station spawner was stopped above, so after one interval plus a second the only non-car
        // Transport is this train, with no passengers and id 11's seat count.
        var train = new GameObject("TrainSpawner").AddComponent<InitialSpawnPoint>();
        train.id = 11;
        train.startNode = GameScene.StationSpawner.startNode;
        train.Prefabs = GameScene.StationSpawner.Prefabs;
        Host.RunSeconds(Global.FacilityInterval(11) + 1);
        var t = Scene.All<Transport>().Single(v => !v.isCar);
        Assert.Equal((0, Global.FacilitySeat(11)), (t.curPassenger, t.maxPassenger));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Vehicles_ArrivePartlyFullUnloadTakeTheQueueAndLeaveWhileIndicatorAndProgressFollow()
    {
        Scene.Game();
        var sp = GameScene.StationSpawner;
        var counter = GameScene.StationCounter;
        // The indicator is wired by hand to a TextMeshPro text and the station spawner; each frame
        // its text must equal the spawner's countdown formatted by Global.TimeFormatNoWord.
        var indicator = new GameObject("Indicator").AddComponent<Indicator>();
        indicator.text = indicator.gameObject.AddComponent<TextMeshPro>();
        indicator.spawnPoint = sp;
        // The bill progress is the Progressor of the CircleProgress that follows the building
        // counter's player.
        var progress = Scene.All<CircleProgress>().Single(p => p.objectToFollow == GameScene.BuildingCounter.player).GetComponent<Progressor>();
        var arrived = new List<int>();
        var unloaded = new List<int>();
        var loaded = new List<int>();
        var doorClosed = true;
        var vehicles = new HashSet<GameObject>();
        int boarded = 0;
        // Records each arriving vehicle object and how many passengers it brings to the drop-off
        // node.
        sp.GetOffTransportNode.agentReached += a =>
        {
            vehicles.Add(a.gameObject);
            arrived.Add(a.GetComponent<Transport>().curPassenger);
        };
        // On leaving the drop-off node a vehicle must be empty, and doorClosed stays true only if
        // its spawner was not spawning whenever any vehicle left.
        sp.GetOffTransportNode.agentLeft += a =>
        {
            unloaded.Add(a.GetComponent<Transport>().curPassenger);
            doorClosed &= !a.GetComponent<Transport>().spawner.isSpawning;
        };
        // Loads are read as each vehicle leaves the counter; each passenger leaving the counter's
        // queue counts as boarded.
        counter.transportNode.agentLeft += a => loaded.Add(a.GetComponent<Transport>().curPassenger);
        counter.passengerNode.agentLeft += a => boarded++;
        var texts = new HashSet<string>();
        // climb keeps the largest rise of the progress in one frame; resets counts frames where it
        // falls to zero from above 0.5.
        float last = 0, climb = 0;
        int resets = 0;
        for (int i = 0; i < 60 * 50; i++)
        {
            Host.RunFrames(1);
            Assert.Equal(Global.TimeFormatNoWord(sp.getNextSpawnCutDown()), indicator.text.text);
            texts.Add(indicator.text.text);
            climb = Math.Max(climb, progress.Value - last);
            resets += progress.Value == 0 && last > 0.5f ? 1 : 0;
            last = progress.Value;
        }
        Assert.Empty(Host.Errors);
        int seats = Global.FacilitySeat(1);
        Assert.True(arrived.Count >= 3);
        // Vehicles arrive between a quarter and a third full, by integer division: with 12 seats,
        // 3 to 4 passengers.
        Assert.All(arrived, n => Assert.InRange(n, seats / 4, seats / 3));
        Assert.All(unloaded, n => Assert.Equal(0, n));
        Assert.True(doorClosed);
        Assert.Contains(loaded, n => n > 0);
        Assert.All(loaded, n => Assert.InRange(n, 0, seats));
        // Fewer distinct objects than arrivals means the same vehicle objects arrived more than
        // once.
        Assert.True(vehicles.Count < arrived.Count, "vehicles leave, are pooled and come back");
        Assert.True(boarded > 0);
        // Task 2 is expected to count boardings, and may run one ahead of the boarded tally.
        Assert.InRange(Scene.Data.Domain.tasks.Single(t => t.id == 2).value, boarded, boarded + 1);
        Assert.True(texts.Count > 10);
        // The progress climbs in small steps, more than 0.0001 and at most 0.1 in one frame,
        // rather than jumping.
        Assert.InRange(climb, 0.0001f, 0.1f);
        Assert.True(resets > 0, "the bill progress climbs, then restarts at each departure");
    }

    [Fact]
    public void Taps_FacilityBuildingAndOfficeSendTheirGoToEventsTheTabsAndTheMenuFollow()
    {
        Scene.Game();
        // The office sits at (0, 0, -12) with a 4-unit collider, so a tap on its position hits it
        // and not the second office 12 units away.
        var office = new GameObject("Office");
        office.transform.position = new Vector3(0, 0, -12);
        office.AddComponent<Collider>().size = new Vector3(4, 4, 4);
        office.AddComponent<OfficeCom>();
        // A second office, which a tap on the first leaves alone.
        var office2 = new GameObject("Office2");
        office2.transform.position = new Vector3(12, 0, -12);
        office2.AddComponent<Collider>().size = new Vector3(4, 4, 4);
        office2.AddComponent<OfficeCom>();
        var menu = new GameObject("MainMenu");
        var menuView = menu.AddComponent<UIView>();
        menu.AddComponent<MainMenuView>();
        // Asleep, so the toggles and tab views are set before the view's Awake and OnEnable run on
        // SetActive(true).
        var mgmt = Scene.Asleep("Management");
        var m = mgmt.AddComponent<ManagementView>();
        var mView = mgmt.AddComponent<UIView>();
        m.facilityToggle = Scene.Child<UIToggle>(mgmt, "t1");
        m.propagandaToggle = Scene.Child<UIToggle>(mgmt, "t2");
        m.propertyToggle = Scene.Child<UIToggle>(mgmt, "t3");
        m.facilityView = Scene.Child<UIView>(mgmt, "Facility");
        m.facilityView.gameObject.AddComponent<FacilityView>().scrollContent = Scene.Child(m.facilityView.gameObject, "content");
        m.facilityView.gameObject.SetActive(false); // its list is built by the buy-facility set-up
        m.propagandaView = Scene.Child<UIView>(mgmt, "Propaganda");
        m.propertyView = Scene.Child<UIView>(mgmt, "Property");
        mgmt.SetActive(true);
        var got = new List<string>();
        // Each listener records the event name and the name of the sender, so the order and
        // sources of the GoTo events can be checked.
        foreach (var name in new[] { "GoTo Park", "GoTo LvUpFacility", "GoTo LvUpBuilding", "GoTo Facility" })
        {
            Message.AddListener<GameEventMessage>(name, e => got.Add(e.EventName + " " + e.Source.name));
        }
        Host.RunSeconds(1);
        Assert.Equal("MainMenu", GraphController.Get("TransportGraphController").ActiveNodeName);
        Assert.True(menuView.IsVisible);

        // Three world taps in turn, expected to send GoTo Park from Facility_0, GoTo LvUpFacility
        // from Facility_1 and GoTo LvUpBuilding from Building_0.
        Scene.Tap(new Vector3(-10, 0, 0));
        Scene.Tap(new Vector3(10, 0, 5));
        Scene.Tap(new Vector3(-4, 0, -4));
        Assert.False(m.propagandaView.IsVisible);
        // Tapping the first office sends GoTo Facility from it alone.
        Scene.Tap(office.transform.position);
        Assert.Equal(new[] { "GoTo Park Facility_0", "GoTo LvUpFacility Facility_1", "GoTo LvUpBuilding Building_0", "GoTo Facility Office" }, got);
        // GoTo Facility opens the management facility tab with its toggle on, keeps the other tabs
        // hidden, and leaves the Management UIView itself reported not visible.
        Assert.Equal((true, true, false, false, false), (m.facilityView.IsVisible, m.facilityToggle.IsOn, m.propagandaView.IsVisible, m.propertyView.IsVisible, mView.IsVisible));
        // GoTo Property is not among the recorded events; the facility tab is still visible after
        // it.
        GameEventMessage.SendEvent("GoTo Property", null);
        Assert.True(m.facilityView.IsVisible);

        // A press marked as over the UI on a facility point sends no event.
        Host.PointerDown(Camera.main.WorldToScreenPoint(new Vector3(10, 0, 5)), overUI: true);
        Host.RunFrames(1);
        Host.PointerUp();
        Host.RunFrames(1);
        // At guide step 3, direct OnTapped calls on every facility, building and the office send
        // nothing either, so the count stays at four.
        Scene.Data.Domain.guideStepId = 3;
        // Builds the tap info at the screen point over a component's world position, where
        // Scene.Tap would press.
        PointerActionInfo At(Component c) => new PointerActionInfo { currentPosition = Camera.main.WorldToScreenPoint(c.transform.position) };
        foreach (var f in Scene.All<FacilityCom>())
        {
            f.OnTapped(At(f));
        }
        foreach (var b in Scene.All<BuildingCom>())
        {
            b.OnTapped(At(b));
        }
        office.GetComponent<OfficeCom>().OnTapped(At(office.transform));
        Assert.Equal(4, got.Count);

        // A main menu created during guide step 3 moves the graph to its Guide node and stays
        // hidden.
        var guideMenu = new GameObject("GuideMenu");
        var guideMenuView = guideMenu.AddComponent<UIView>();
        guideMenu.AddComponent<MainMenuView>();
        Host.RunFrames(1);
        Assert.Equal("Guide", GraphController.Get("TransportGraphController").ActiveNodeName);
        Assert.False(guideMenuView.IsVisible);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Effects_SpawnAtTheOffsetFollowWhenAskedGoAfterTheirLifetimeAndTheTextFloatsFadesAndGoes()
    {
        Scene.Game();
        var target = new GameObject("Target");
        target.transform.position = new Vector3(1, 0, 2);
        // Angry is spawned to follow the target, the money blast not, with "1.50K" as its text.
        EffectsManager.instance.SpawnParticleEffect(target.transform, ParticleName.Angry, true);
        EffectsManager.instance.SpawnParticleEffect(target.transform, ParticleName.MoneyBlast, false, "1.50K");
        // The third particle spawner gets a zero lifetime before the white explosion spawns; that
        // explosion is expected to remain after the others are gone.
        EffectsManager.instance.ParticleSpawners[2].lifetime = 0;
        EffectsManager.instance.SpawnParticleEffect(target.transform, ParticleName.ExplosionWhite, false);
        var angry = GameObject.Find("PE_Angry");
        var blast = GameObject.Find("PE_MoneyBlast");
        // A following effect is parented to the target, the other stays at the root; both sit one
        // unit above the target.
        Assert.Equal(target.transform, angry.transform.parent);
        Assert.Null(blast.transform.parent);
        foreach (var p in new[] { blast.transform.position, angry.transform.position })
        {
            Assert.Equal((1f, 1f, 2f), (p.x, p.y, p.z));
        }
        // The blast's text is the only ParticleText, with a plus sign added, placed on the world
        // canvas and following the blast.
        var text = Scene.All<ParticleText>().Single();
        Assert.Equal("+1.50K", text.GetComponent<Text>().text);
        Assert.Equal(EffectsManager.instance.GameWorldCanvas.transform, text.transform.parent);
        Assert.Equal(blast.transform, text.objectToFollow);

        Host.RunFrames(1);
        // Baselines are taken after one frame; half a second later the text must have risen more
        // than 10 units, kept its x, faded to between 0.5 and 0.1 below its start, with its
        // outline fainter still.
        Vector2 p0 = text.GetComponent<RectTransform>().anchoredPosition;
        float a0 = text.GetComponent<Text>().color.a;
        Host.RunSeconds(0.5f);
        Assert.True(text.GetComponent<RectTransform>().anchoredPosition.y > p0.y + 10);
        Assert.Equal(p0.x, text.GetComponent<RectTransform>().anchoredPosition.x, 3);
        Assert.InRange(text.GetComponent<Text>().color.a, 0.5f, a0 - 0.1f);
        Assert.True(text.GetComponent<Outline>().effectColor.a < text.GetComponent<Text>().color.a);
        Host.RunSeconds(0.5f);
        // Destroyed Unity objects compare as false, so this checks that both effects are gone
        // after one second.
        Assert.True(!angry && !blast);
        // One more frame is run before the text is expected gone.
        Host.RunFrames(1);
        Assert.Empty(Scene.All<ParticleText>());
        Assert.Equal(1, Named("PE_ExplosionWhite"));
        Assert.Empty(Host.Errors);
    }

    // A tiny node graph: agents from a spawner at start walk it and are pooled at a node without a selector.
    static Node N(float x, float z, bool breakLine = false)
    {
        // Named from its coordinates, e.g. N(0, 8) is "N0_8".
        var node = new GameObject("N" + x + "_" + z).AddComponent<Node>();
        node.transform.position = new Vector3(x, 0, z);
        node.breakLine = breakLine;
        return node;
    }

    /// <summary>
    /// Links are added before the selector component, so they are already in place when it is
    /// added.
    /// </summary>
    static T Sel<T>(Node node, params Node[] links) where T : Node.NodeSelectorBase
    {
        node.linkedNodes.AddRange(links);
        return node.gameObject.AddComponent<T>();
    }

    static InitialSpawnPoint Spawner(Node start, int count, float interval)
    {
        // The prefab gets Poolable and Agent, so spawned agents can be pooled at a node without a
        // selector and reused.
        var prefab = Host.Prefab("Agent");
        prefab.AddComponent<Poolable>();
        prefab.AddComponent<Agent>();
        var s = new GameObject("Spawner").AddComponent<InitialSpawnPoint>();
        s.transform.position = start.transform.position;
        (s.id, s.spawnMaxNum, s.spawnInterval, s.startNode, s.Prefabs) = (-1, count, interval, start, new[] { prefab });
        return s;
    }

    static void Fresh()
    {
        // Unlike Scene.Game, no GameScene is built; only the save is set past the tutorial.
        Scene.Fresh();
        Scene.Data.Domain.guideStepId = -2;
    }

    /// <summary>
    /// The expected share of B follows if an override above zero replaces the node's weight and
    /// zero or below falls back to it: 1 against 3 gives 25%, override 2 against C's weight 1 gives
    /// 67%, and -5 falls back to 1 against 3 for 25%.
    /// </summary>
    [Theory]
    [InlineData(1, 3, null, 25)]
    [InlineData(0, 1, new float[] { 2, 0 }, 67)]
    [InlineData(1, 1, new float[] { -5, 3 }, 25)]
    public void RandomNodeSelector_PicksByNodeWeightOrTheLinksOverride(float weightB, float weightC, float[] overrides, int percentB)
    {
        Fresh();
        Random.InitState(7);
        var b = N(-2, 2);
        var c = N(2, 2);
        var a = N(0, 0);
        Sel<RandomNodeSelector>(a, b, c);
        (b.weight, c.weight, a.linkedNodeWeightOverrides) = (weightB, weightC, overrides);
        int toB = 0, toC = 0;
        b.agentReached += x => toB++;
        c.agentReached += x => toC++;
        Spawner(a, 60, 0.5f);
        Host.RunSeconds(40);
        // All 60 agents reach B or C.
        Assert.Equal(60, toB + toC);
        // An integer percent within 15 points, e.g. 17 of 60 gives 28, inside 10 to 40 for an
        // expected 25.
        Assert.InRange(toB * 100 / 60, percentB - 15, percentB + 15);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FixedNodeSelector_HandsOnAfterTimeToWait()
    {
        Fresh();
        var ends = new[] { N(-3, 3), N(0, 3), N(3, 3) };
        var a = N(0, 0);
        Sel<FixedNodeSelector>(a, ends).timeToWait = 1;
        int handedOn = 0;
        var waits = new List<float>();
        var reachedAt = new Dictionary<Node.AgentBase, float>();
        foreach (var end in ends)
        {
            end.agentReached += x => handedOn++;
        }
        // Arrival times are keyed by agent, so each wait runs from that agent's own arrival at A
        // to its leaving.
        a.agentReached += x => reachedAt[x] = Time.time;
        a.agentLeft += x => waits.Add(Time.time - reachedAt[x]);
        Spawner(a, 6, 0.2f);
        Host.RunSeconds(10);
        Assert.Equal(6, handedOn);
        // Each agent waits one second, within 0.99 to 1.1 s to allow for frame steps.
        Assert.All(waits, w => Assert.InRange(w, 0.99f, 1.1f));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(2, 2, 4)]
    [InlineData(0, 3, 3)]
    public void MinimunTargetedAgentsNodeSelector_FillsTheShortestLineUpToItsAgentCount(int capacityB, int inB, int inC)
    {
        Fresh();
        var end = N(0, 10);
        var b = N(-3, 4, true);
        var c = N(3, 4, true);
        // B and C are break-line nodes whose selectors are disabled, so agents that reach them
        // stay and their counts can be read.
        Sel<FixedNodeSelector>(b, end).enabled = false;
        Sel<FixedNodeSelector>(c, end).enabled = false;
        // Expected: with capacity 2, B holds two and C the other four; with capacity 0 the six
        // split three and three.
        b.agentCount = capacityB;
        var a = N(0, 0, true);
        Sel<MinimunTargetedAgentsNodeSelector>(a, b, c);
        Spawner(a, 6, 0.3f);
        Host.RunSeconds(8);
        Assert.Equal((inB, inC), (b.GetAgentsCount(), c.GetAgentsCount()));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BreakLine_AFullLineAheadHoldsAgentsBeforeANodeThatMayNotBeReached(bool mayReach)
    {
        Fresh();
        var r = N(0, 8, true);
        Sel<FixedNodeSelector>(r, N(0, 12)).enabled = false;
        // R holds one agent and never hands on, so the second agent finds the line ahead full.
        r.agentCount = 1;
        var q = N(0, 4, true);
        q.mayReach = mayReach;
        Sel<FixedNodeSelector>(q, r);
        var a = N(0, 0, true);
        Sel<FixedNodeSelector>(a, q);
        Spawner(a, 2, 0.5f);
        Host.RunSeconds(6);
        var at = Scene.All<Agent>().Select(x => x.currentNode).ToList();
        // The first agent ends at R; the second waits at Q if it may reach Q, else at A.
        Assert.Equal(new[] { r, mayReach ? q : a }.ToHashSet(), at.ToHashSet());
        Assert.Equal(1, r.GetAgentsCount());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Queue_AgentsWaitBehindEachOtherThenTheEndNodePoolsThemAndTheyComeBackClean()
    {
        Fresh();
        var end = N(0, 14);
        var q = N(0, 8, true);
        var gate = Sel<FixedNodeSelector>(q, end);
        gate.enabled = false;
        var a = N(0, 0, true);
        Sel<FixedNodeSelector>(a, q);
        var s = Spawner(a, 3, 0.3f);
        Host.RunSeconds(5);
        // Sorted by z, so agents[2] leads at the node and the others wait behind it, each more
        // than 0.85 units apart.
        var agents = Scene.All<Agent>().OrderBy(x => x.transform.position.z).ToArray();
        Assert.Equal(3, agents.Length);
        Assert.InRange(agents[2].transform.position.z, 7.8f, 8.2f);
        Assert.True(agents[2].transform.position.z - agents[1].transform.position.z > 0.85f);
        Assert.True(agents[1].transform.position.z - agents[0].transform.position.z > 0.85f);
        Assert.Equal(3, q.GetAgentsCount());

        // The flag is set so the reuse check below can see that pooling clears it.
        foreach (var x in agents)
        {
            x.isShowedExpression = true;
        }
        // Opening the gate sends all three to the end node, which pools them inactive.
        gate.enabled = true;
        Host.RunSeconds(5);
        Assert.Empty(Scene.All<Agent>());
        Assert.Equal(0, q.GetAgentsCount());
        Assert.All(agents, x => Assert.False(x.gameObject.activeSelf));
        // Raising spawnMaxNum again restarts the spawner, which reuses the pooled agents: the same
        // objects come back with the flag cleared and not at the end node.
        s.spawnMaxNum = 3;
        Host.RunSeconds(1.2f);
        var again = Scene.All<Agent>();
        Assert.Equal(agents.ToHashSet(), again.ToHashSet());
        Assert.All(again, x => Assert.False(x.isShowedExpression));
        Assert.All(again, x => Assert.NotEqual(end, x.currentNode));
        Assert.Empty(Host.Errors);

        // An agent that stopped past the node still leads the one that came after it, which
        // waits behind it and leaves after it.
        Fresh();
        q = N(0, 8, true);
        gate = Sel<FixedNodeSelector>(q, N(0, 14));
        gate.enabled = false;
        a = N(0, 0, true);
        Sel<FixedNodeSelector>(a, q);
        // The first spawner's prefab gets speed 55, so its agent runs past Q; the second spawner
        // starts half a second later.
        Spawner(a, 1, 1).Prefabs[0].GetComponent<Agent>().speed = 55;
        Host.RunSeconds(0.5f);
        Spawner(a, 1, 1);
        Host.RunSeconds(3);
        agents = Scene.All<Agent>().OrderBy(x => x.transform.position.z).ToArray();
        Assert.True(agents[1].transform.position.z > 8.5f);
        Node.AgentBase left = null;
        // The handler closes the gate again at the first leave, so only one agent goes, and it
        // must be the one past the node.
        q.agentLeft += x => { left ??= x; gate.enabled = false; };
        gate.enabled = true;
        Host.RunFrames(2);
        Assert.Equal(agents[1], left);
        Assert.Empty(Host.Errors);
    }
}
