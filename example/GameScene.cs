/*
 * Builds in code the objects of the two scenes that Program runs: a loading view, and a game world
 * of roads, queues, buildings, spawners and a tutorial. Build creates everything under an inactive
 * Root and switches it on at the end, so no component wakes before its fields are wired. Path,
 * Link and Queue chain Node components into routes. Each route is made from its end backwards,
 * because a node needs its next node to exist first. The static fields expose the station's
 * counter, building 1's counter and the two road spawners to other code.
 */
using System.Collections.Generic;
using Core.Camera;
using Core.Input;
using Core.Utilities;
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

/// <summary>
/// What the two scenes would hold, made as the scene files would make them: the loading scene
/// (LoadView) and "GameScene" with the real classes wired as the editor wires them.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Parent of every object that Make creates without an explicit parent, so it must be set
    /// before any call to Make.
    /// </summary>
    public static GameObject Root;
    /// <summary>
    /// StationCounter serves facility 1's queue. BuildingCounter is building 1's machine, whose
    /// line leads into the station queue.
    /// </summary>
    public static Counter StationCounter, BuildingCounter;
    public static InitialSpawnPoint CarSpawner, StationSpawner;

    public static void BuildLoading()
    {
        var go = new GameObject("LoadView");
        // Components added to an inactive object do not wake until it is activated, so the
        // progressor is already assigned when LoadView wakes.
        go.SetActive(false);
        go.AddComponent<LoadView>().progressor = go.AddComponent<Progressor>();
        go.SetActive(true);
    }

    /// <summary>
    /// Everything is made under an inactive root and woken at once, as a loaded scene wakes.
    /// </summary>
    public static void Build()
    {
        Root = new GameObject("GameScene");
        // Kept inactive until the end of Build, so fields assigned after each AddComponent are in
        // place when Awake runs.
        Root.SetActive(false);
        // Seen from height 20 and 20 units back, a 45 degree downward tilt centres the view on the
        // world origin.
        var camera = Make("Main Camera", null, new Vector3(0, 20, -20));
        camera.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        var canvas = Make("GameWorldCanvas", null, Vector3.zero).AddComponent<RectTransform>();
        canvas.gameObject.AddComponent<Canvas>();
        canvas.sizeDelta = new Vector2(Screen.width, Screen.height);

        var managers = Make("Managers", null, Vector3.zero);
        managers.AddComponent<GameManager>();
        managers.AddComponent<InputController>();
        managers.AddComponent<AdManager>();
        var effects = managers.AddComponent<EffectsManager>();
        effects.GameWorldCanvas = canvas.GetComponent<Canvas>();
        effects.TextPrefab = Host.Prefab("ParticleText");
        // These components go onto the object that TextPrefab already refers to, so the effects
        // manager sees them.
        effects.TextPrefab.AddComponent<RectTransform>();
        effects.TextPrefab.AddComponent<Outline>();
        effects.TextPrefab.AddComponent<ParticleText>();
        // One spawner for each of the three ParticleName values, all using the same placeholder
        // prefab.
        effects.ParticleSpawners = new[] { Effect(ParticleName.MoneyBlast), Effect(ParticleName.Angry), Effect(ParticleName.ExplosionWhite) };

        var passenger = Passenger();

        // The park (facility 0): cars come from the spawner, park at the stop and let people out;
        // a car leaves once its first passenger has walked off.
        var park = Facility(0, new Vector3(-10, 0, 0), canvas);
        var carIn = Path(new Vector3(-50, 0, 5), null);
        var carOut = Path(new Vector3(-20, 0, -5), null);
        // Cars run carIn, then parkStop, then carOut. The Link below adds the first hop after
        // parkStop has been made.
        var parkStop = Path(new Vector3(-10, 0, 5), carOut);
        parkStop.agentCount = 1;
        Link(carIn, parkStop);
        // Spawns the car prefab at carIn's own position, so cars start on their first node.
        CarSpawner = Spawner("CarSpawner", 103, carIn.transform.position, carIn, Car());

        // Passengers buy a ticket at building 0, pass building 1, then queue at the station.
        var exit = Path(new Vector3(10, 0, -10), null);
        var board = Path(new Vector3(10, 0, 8), exit);
        var station = Facility(1, new Vector3(10, 0, 5), canvas);
        // The station queue sits at (8,0,6) and hands passengers on to the boarding node.
        StationCounter = Counter(station, station.GetComponent<FacilityCom>(), Queue(new Vector3(8, 0, 6), board), canvas);
        // The buildings are made in reverse order of the walk: building 1 needs the station queue,
        // and building 0 needs building 1's queue.
        BuildingCounter = Building(1, new Vector3(4, 0, -4), StationCounter.passengerNode, canvas);
        var ticketHall = Building(0, new Vector3(-4, 0, -4), BuildingCounter.passengerNode, canvas);
        // The walk ends its line where the ticket hall's queue begins, so the queue counts and caps it.
        var walkStart = Queue(new Vector3(-8, 0, 2), ticketHall.passengerNode);

        // Spawns passengers every 0.5 s onto walkStart, the head of the walk to the ticket hall.
        var parking = Spawner("ParkingSpace", 101, new Vector3(-10, 0, 3), walkStart, passenger);
        parking.spawnInterval = 0.5f;
        parking.spawnMaxNum = 0;
        var space = parking.gameObject.AddComponent<ParkingSpace>();
        // Ties the parking space to the car stop and to the node where its passengers start
        // walking.
        space.stopNode = parkStop;
        space.onNode = walkStart;

        // The station's vehicles let their passengers off, then wait at the transport node while
        // the counter boards its queue.
        var roadIn = Path(new Vector3(20, 0, 12), null);
        var roadOut = Path(new Vector3(0, 0, 12), null);
        // Path gave this node a FixedNodeSelector because it has a next node. A node made with a
        // null next has no selector, and GetComponent would return null.
        StationCounter.transportNode = Path(new Vector3(10, 0, 12), roadOut);
        StationCounter.transportNode.GetComponent<FixedNodeSelector>().timeToWait = 8;
        var getOff = Path(new Vector3(15, 0, 12), StationCounter.transportNode);
        getOff.GetComponent<FixedNodeSelector>().timeToWait = 3;
        // roadIn was made with no next node, so this Link adds its selector as well as its one
        // target.
        Link(roadIn, getOff);
        // The spawner's id matches the facility id passed to Vehicle.
        StationSpawner = Spawner("StationSpawner", 1, roadIn.transform.position, roadIn, Vehicle(1, passenger));
        StationSpawner.GetOffTransportNode = getOff;
        StationSpawner.GetOnTransportNode = StationCounter.transportNode;
        // Passengers who get off at the station walk to the shared exit node.
        StationSpawner.GetOffPassengerNode = Path(new Vector3(15, 0, 8), exit);

        // The tutorial: its view, its graph, and the camera rig that pans to each step's target.
        var graph = Make("TransportGraphController", null, Vector3.zero).AddComponent<GraphController>();
        graph.ControllerName = "TransportGraphController";
        var guide = Make("Guide", null, Vector3.zero);
        var guideView = guide.AddComponent<GuideView>();
        guide.AddComponent<UIView>();
        guideView.Finger = Make("Finger", guide.transform, Vector3.zero);
        Make("Image", guideView.Finger.transform, Vector3.zero).AddComponent<UIView>();
        guideView.Dialog = Make("Dialog", guide.transform, Vector3.zero);
        guideView.Dialog.AddComponent<UIView>();
        guideView.HeadImg = guideView.Dialog.AddComponent<Image>();
        guideView.NameText = Make("Name", guide.transform, Vector3.zero).AddComponent<Text>();
        guideView.DesText = Make("Des", guide.transform, Vector3.zero).AddComponent<Text>();
        // One placeholder sprite per head image the guide view can show.
        guideView.HeadSps = new[] { new Sprite(), new Sprite(), new Sprite() };
        var guideManager = managers.AddComponent<GuideManager>();
        guideManager.rig = camera.AddComponent<CameraRig>();
        guideManager.GuideView = guide.GetComponent<UIView>();
        // Ids 11, 1 and 101 tie tutorial steps to the station or the park. The arrow is a child of
        // the station, placed at its position.
        guideManager.CameraPanTo = new[] { new CameraPanTo { id = 11, go = Make("Arrow_11", station.transform, station.transform.position) } };
        guideManager.FingerToGo = new[] { new FingerToGo { id = 11, go = station } };
        guideManager.NormalCameraPanTo = new[] { new CameraPanTo { id = 1, go = station }, new CameraPanTo { id = 101, go = park } };

        var loadDone = Make("LoadDoneView", null, Vector3.zero);
        loadDone.AddComponent<LoadDoneView>().progressor = loadDone.AddComponent<Progressor>();
        // Wakes the whole scene at once.
        Root.SetActive(true);
    }

    /// <summary>
    /// A building with one machine, whose queue pays after each bill time and hands on to next.
    /// </summary>
    static Counter Building(int id, Vector3 position, Node next, RectTransform canvas)
    {
        var building = Make("Building_" + id, null, position);
        building.AddComponent<Collider>().size = new Vector3(4, 4, 4);
        var com = building.AddComponent<BuildingCom>();
        com.ConfigID = id;
        com.GameWorldCanvas = canvas;
        // The machine is a child at the building's own position, and it is the building's only
        // counter.
        var machine = Make("Machine_0", building.transform, position);
        com.CounterList = new List<GameObject> { machine };
        // For building 1 at (4,0,-4), the queue is at (6,0,-4) and leads through (6,0,-2) to next.
        return Counter(machine, com, Queue(position + new Vector3(2, 0, 0), Path(position + new Vector3(2, 0, 2), next)), canvas);
    }

    static GameObject Make(string name, Transform parent, Vector3 position)
    {
        var go = new GameObject(name);
        // Unity's null check on parent sends a missing parent to Root.
        go.transform.SetParent(parent ? parent : Root.transform);
        go.transform.position = position;
        return go;
    }

    static ParticleSpawner Effect(ParticleName name)
    {
        return new ParticleSpawner { name = name, prefab = Host.Prefab("PE"), lifetime = 1, offset = Vector3.up };
    }

    static GameObject Facility(int id, Vector3 position, RectTransform canvas)
    {
        var go = Make("Facility_" + id, null, position);
        go.AddComponent<Collider>().size = new Vector3(4, 4, 4);
        var com = go.AddComponent<FacilityCom>();
        com.ConfigID = id;
        com.GameWorldCanvas = canvas;
        com.CounterList = new List<GameObject>();
        return go;
    }

    /// <summary>
    /// A node that hands its agents on to next in list order; with no next it ends the path.
    /// </summary>
    static Node Path(Vector3 position, Node next)
    {
        var node = Make("Node", null, position).AddComponent<Node>();
        // With no next node, the node gets no selector and no links.
        if (next != null)
        {
            Link(node, next);
        }
        return node;
    }

    static void Link(Node from, Node to)
    {
        // Adds at most one selector per node. Later Links only append targets, and a target linked
        // twice is listed twice.
        if (!from.GetComponent<Node.NodeSelectorBase>())
        {
            from.gameObject.AddComponent<FixedNodeSelector>();
        }
        from.linkedNodes.Add(to);
    }

    static Node Queue(Vector3 position, Node next)
    {
        var node = Path(position, next);
        // Marks the node as the start of a queue line, as the comments in Build rely on.
        node.breakLine = true;
        return node;
    }

    static Counter Counter(GameObject holder, BaseCom com, Node queue, RectTransform canvas)
    {
        var counter = holder.AddComponent<Counter>();
        counter.passengerNode = queue;
        counter.baseCom = com;
        counter.player = holder.transform;
        // Every counter made here has a maximum of 5.
        counter.maxNumber = 5;
        var fc = com as FacilityCom;
        // Only facilities collect their counters here. Building sets BuildingCom's list itself.
        if (fc)
        {
            fc.CounterList.Add(holder);
        }
        // Each call makes a new progress prefab and replaces the component's old one. Here each
        // component gets exactly one counter.
        com.progressPrefab = Host.Prefab("CircleProgress");
        com.progressPrefab.AddComponent<RectTransform>();
        com.progressPrefab.AddComponent<Progressor>();
        var bg = new GameObject("bg");
        bg.transform.SetParent(com.progressPrefab.transform);
        com.progressPrefab.AddComponent<CircleProgress>().progressBg = bg;
        return counter;
    }

    static InitialSpawnPoint Spawner(string name, int id, Vector3 position, Node start, GameObject prefab)
    {
        var spawner = Make(name, null, position).AddComponent<InitialSpawnPoint>();
        spawner.id = id;
        spawner.startNode = start;
        spawner.Prefabs = new[] { prefab };
        return spawner;
    }

    static GameObject Agent<T>(string name, int skins) where T : Agent
    {
        var prefab = Host.Prefab(name);
        prefab.AddComponent<Poolable>();
        prefab.AddComponent<T>();
        // Adds one child per skin, named "0" up to skins - 1.
        for (int i = 0; i < skins; i++)
        {
            new GameObject(i.ToString()).transform.SetParent(prefab.transform);
        }
        return prefab;
    }

    static GameObject Passenger()
    {
        // The passenger prefab carries both the Agent and Passenger components on top of Poolable.
        var prefab = Agent<Agent>("Passenger", Config.Passenger_Skin_Total);
        prefab.AddComponent<Animator>();
        prefab.AddComponent<Passenger>();
        return prefab;
    }

    static GameObject Car()
    {
        var prefab = Agent<Agent>("Car", Config.Car_Skin_Total);
        // Cars are marked with isCar, unlike station vehicles.
        prefab.AddComponent<Transport>().isCar = true;
        return prefab;
    }

    /// <summary>
    /// A station's vehicle: a model per facility tier and its own spawner for the people getting off.
    /// </summary>
    static GameObject Vehicle(int facilityId, GameObject passenger)
    {
        var prefab = Agent<TransportAgent>("Vehicle_" + facilityId, 0);
        // Instead of numbered skins, there is one child per tier of the facility, named by the
        // tier's config id. This requires GameConfigManager to hold that facility.
        foreach (var child in SingletonBase<GameConfigManager>.instance.GetFacilityById(facilityId).children)
        {
            new GameObject(child.id.ToString()).transform.SetParent(prefab.transform);
        }
        var transport = prefab.AddComponent<Transport>();
        transport.ParentId = facilityId;
        var door = new GameObject("Door");
        door.transform.SetParent(prefab.transform);
        transport.spawner = door.AddComponent<InitialSpawnPoint>();
        // The door spawner has id -1, starts idle and releases the passenger prefab every 0.3 s
        // once spawning is switched on.
        transport.spawner.id = -1;
        transport.spawner.isSpawning = false;
        transport.spawner.spawnInterval = 0.3f;
        transport.spawner.Prefabs = new[] { passenger };
        return prefab;
    }
}
