// The host's part: a blank stand-in for the Unity scene (which is not written), put together in code.
// It holds every component of src/ with its inspector values set. Missing art is a blank placeholder.
using System.Collections.Generic;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Weather;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Build lays out a two-floor building in code. It points Application.dataPath at the data folder
/// and names layers 8 to 10. It then creates rooms, actor prefabs and their pool, entrances, spawn
/// and despawn points, stairs and pullers. One Passivescripts object carries the managers, whose
/// fields are wired to those objects, followed by cameras, sun, labels and weather. The small
/// helpers create named GameObjects through make and attach components. Build has to run before
/// Engine.Play so the fields are filled when Awake runs.
/// </summary>
public class SceneOptions
{
    /// <summary>
    /// Defaults used when Program gets no --host, --port, --timetable-url or --data flag. Host and
    /// port go to AsyncClient, the URL to OIS2Listener and dataPath to Application.dataPath.
    /// </summary>
    public string host = "127.0.0.1";
    public int port = 5000;
    public string timetableUrl = "http://127.0.0.1:5001/";
    public string dataPath = "example/Assets";
}

public static class Scene
{
    public static readonly string[] firstFloorRooms = { "1004", "1006", "1019", "1021", "1024", "1037" };
    public static readonly string[] secondFloorRooms = { "2029", "2030" };

    /// <summary>Builds the building; Engine.Play then runs Awake and the frames run the rest.</summary>
    public static void Build(SceneOptions options)
    {
        // Set first so Data is created under the chosen path; CreateDirectory does nothing when
        // the folder already exists.
        Application.dataPath = options.dataPath;
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Data"));
        // Named so that LayerMask.NameToLayer, as used by Actor.changeLayer, finds FirstFloor and
        // SecondFloor.
        LayerMask.names[8] = "OutsideActor";
        LayerMask.names[9] = "FirstFloor";
        LayerMask.names[10] = "SecondFloor";

        // Floor heights 0 and 4 match the y values given to the rooms, stairs and pullers below.
        var floors = new[] { make("Floor1", new Vector3(0, 0, 0)), make("Floor2", new Vector3(0, 4, 0)) };
        for (int i = 0; i < firstFloorRooms.Length; i++)
            room(floors[0].transform, firstFloorRooms[i], -25 + 10 * i, 0, firstFloorRooms[i] == "1037" ? 150 : 30, true, i % 2 == 0);
        room(floors[1].transform, "2029", -10, 4, 30, false, false);
        room(floors[1].transform, "2030", 10, 4, 30, true, true);

        // The people: prefabs are inactive templates that the pool clones under "Actors".
        var actors = make("Actors", Vector3.zero);
        // Agent type 0 is for single actors and 1 for groups; agent() leaves both prefabs
        // inactive.
        var actorPrefab = agent<Actor>("ActorPrefab", 0);
        var groupPrefab = agent<ActorGroup>("GroupPrefab", 1);
        var pool = make("ActorPool", Vector3.zero).AddComponent<ActorPool>();
        pool.actorPrefab = actorPrefab;
        pool.groupPrefab = groupPrefab;
        pool.actorParent = actors.transform;

        // Each entrance is a door with a DoorWaypoint child whose mainDoor points back at it.
        var north = entrance("NorthEntrance", new Vector3(0, 0, 35));
        var south = entrance("SouthEntrance", new Vector3(0, 0, 2));
        // Spawn points at x -45 and 45, each with its own door at 0.8 of that x (-36 and 36).
        var spawns = new List<Spawnpoint> { spawn("SpawnWest", -45, groupPrefab), spawn("SpawnEast", 45, groupPrefab) };
        var stairs = make("Stairs", Vector3.zero);
        // Stair waypoints sit at y 2, halfway between the floor heights 0 and 4.
        make("StairWest", new Vector3(-30, 2, 10), stairs.transform).AddComponent<StairWaypoint>();
        make("StairEast", new Vector3(30, 2, 10), stairs.transform).AddComponent<StairWaypoint>();
        var pullers = new[] { make("Floor1Pullers", Vector3.zero), make("Floor2Pullers", new Vector3(0, 4, 0)) };
        foreach (var container in pullers)
        {
            // Each puller sits 9 units along z from its container: (0, 0, 9) on Floor1 and (0, 4,
            // 9) on Floor2.
            var puller = make("Puller", container.transform.position + new Vector3(0, 0, 9), container.transform).AddComponent<PathInfluencer>();
            puller.range = 6;
            puller.pullStr = 0.5f;
            puller.minPull = 0.1f;
        }

        // All managers share this object, so an argument such as
        // Passivescripts/TimeManager.startTime=08:00:00 reaches them through Program.Run.
        var scripts = make("Passivescripts", Vector3.zero);
        var spawner = scripts.AddComponent<SpawnBasedOnData>();
        spawner.spawns = spawns;
        var manager = scripts.AddComponent<RoomManager>();
        manager.roomContainers = new List<GameObject>(floors);
        manager.spawnPoints = spawns;
        // Indoor despawns have no door. Each outside despawn is tied to the entrance waypoint
        // beyond which it lies, north at z 45 and south at z -8.
        manager.firstFloorDespawns = new List<Despawn> { despawn("Floor1Despawn", new Vector3(-20, 0, 5), null) };
        manager.secondFloorDespawns = new List<Despawn> { despawn("Floor2Despawn", new Vector3(-20, 4, 5), null) };
        manager.northernEntranceWP = north;
        manager.outsideDespawnsNorth = new List<Despawn> { despawn("NorthDespawn", new Vector3(0, 0, 45), north) };
        manager.southernEntranceWP = south;
        manager.outsideDespawnsSouth = new List<Despawn> { despawn("SouthDespawn", new Vector3(0, 0, -8), south) };
        manager.stairWaypointContainer = stairs;
        manager.firstFloorPullerContainer = pullers[0];
        manager.secondFloorPullerContainer = pullers[1];
        scripts.AddComponent<ScheduleChecking>().educator = actorPrefab;
        scripts.AddComponent<OIS2Listener>().URL = options.timetableUrl;
        scripts.AddComponent<OIS2Controller>();
        var client = scripts.AddComponent<AsyncClient>();
        client.host = options.host;
        client.port = options.port;
        scripts.AddComponent<CumulocityManager>();
        scripts.AddComponent<CameraManager>();
        scripts.AddComponent<Debugger>();
        scripts.AddComponent<ProfilerDataLogger>();
        scripts.AddComponent<TestLight>();
        scripts.AddComponent<TimeManager>();
        var weather = scripts.AddComponent<WeatherLoad>();

        var sun = make("Sun", new Vector3(0, 50, 0)).AddComponent<Light>();
        var sunColor = sun.gameObject.AddComponent<SunColor>();
        sunColor.sun = sun;
        sunColor.red = Color.red;
        sunColor.yellow = Color.yellow;

        // Tagged MainCamera, the tag Unity's Camera.main looks up.
        var mainCamera = make("MainCamera", new Vector3(0, 30, -20), null, "MainCamera");
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<DevideCam>().m_SecondCamera = make("SecondCamera", new Vector3(0, 30, 40)).AddComponent<Camera>();
        var snowCamera = make("SnowDepthCamera", new Vector3(0, 20, 10)).AddComponent<Camera>();
        var save = snowCamera.gameObject.AddComponent<Save>();
        save.cam = snowCamera;
        // A 64x64 target created with depth 0, that is, with no depth buffer.
        save.target = new RenderTexture(64, 64, 0);
        save.mat = new Material(Shader.Find("Weather/SnowDepth"));

        var clock = text("Clock");
        clock.gameObject.AddComponent<TimeDate>().tekst = clock;
        weather.degrees = text("Degrees");
        var subject = text("SubjectText").gameObject;
        text("RoomLabel").gameObject.AddComponent<roomTextSize>().subject = subject;

        weather.sun = sun;
        weather.rainPart = make("Rain", new Vector3(0, 20, 10)).AddComponent<ParticleSystem>();
        weather.snowPart = make("Snow", new Vector3(0, 20, 10)).AddComponent<ParticleSystem>();
        weather.rate = 100;
        weather.snowRate = 0.1f;
        weather.WaterRate = 0.1f;
        weather.MaxWaterLevel = 0.5f;
        weather.MaxRainIntensity = 0.8f;
        var ground = make("Ground", Vector3.zero);
        ground.AddComponent<MeshRenderer>().materials = new[] { new Material(Shader.Find("Weather/UltimateShader")), new Material(Shader.Find("Weather/RainyShader")) };
        ground.AddComponent<WeatherMaterial>().MaxDisplacement = 0.5f;
        var image = make("WeatherImage", Vector3.zero);
        image.AddComponent<RawImage>();
        weather.weatherImage = image.AddComponent<WeatherImage>();
        weather.weatherImage.icons = new List<Texture2D>();
        // Blank 1x1 textures named by daytime weather codes. WeatherImage.updateIcon matches
        // texture.name, so "10d" selects one, while "10n" matches none and leaves the image
        // unchanged.
        foreach (var code in new[] { "01d", "02d", "03d", "04d", "09d", "10d", "11d", "13d", "50d" })
            weather.weatherImage.icons.Add(new Texture2D(1, 1) { name = code });
    }

    /// <summary>
    /// Every object is created here. The position is in world space, so a child gets the given
    /// coordinates whatever its parent; the tag defaults to Untagged.
    /// </summary>
    static GameObject make(string name, Vector3 position, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    static Text text(string name)
    {
        return make(name, Vector3.zero).AddComponent<Text>();
    }

    /// <summary>
    /// One room at (x, y, 20) under its floor: seats, an educator seat at z 15, an optional door at
    /// z 12 with its waypoint at z 11, a lamp 3 units up and an optional RoomWaypoint at z 14.
    /// </summary>
    static void room(Transform floor, string number, float x, float y, int seats, bool door, bool waypoint)
    {
        var room = make(number, new Vector3(x, y, 20), floor);
        for (int i = 0; i < seats; i++)
        {
            // Rows of ten, 0.9 units apart, from (x - 4, 17). Seat 13 is column 3, row 1, at (x -
            // 1.3, 17.9), and 150 seats fill 15 rows up to z 29.6.
            var seat = make("Seat" + i, new Vector3(x - 4 + i % 10 * 0.9f, y, 17 + i / 10 * 0.9f), room.transform);
            seat.AddComponent<Seat>();
            seat.AddComponent<Animator>();
            // Seats 0, 4, 8 and so on, a quarter of them, get ChanceToEmote.
            if (i % 4 == 0) seat.AddComponent<ChanceToEmote>();
            make("Figure", seat.transform.position, seat.transform, "Player").SetActive(false);
        }
        var educatorSeat = make("EducatorSeat", new Vector3(x, y, 15), room.transform);
        educatorSeat.AddComponent<EducatorSeat>();
        educatorSeat.AddComponent<Animation>();
        if (door)
        {
            var doorObject = make("Door", new Vector3(x, y, 12), room.transform);
            doorObject.AddComponent<DoorOpen>();
            doorObject.AddComponent<Animator>();
            make("DoorWaypoint", new Vector3(x, y, 11), doorObject.transform).AddComponent<DoorWaypoint>();
        }
        var lamp = make("CeilingLight", new Vector3(x, y + 3, 18), room.transform);
        lamp.AddComponent<CeilingLight>();
        lamp.AddComponent<Light>();
        if (waypoint) make("RoomWaypoint", new Vector3(x, y, 14), room.transform).AddComponent<RoomWaypoint>();
    }

    /// <summary>
    /// The Animator is the one Actor.restartAnimation rebinds. The prefab is left inactive so it
    /// never acts in the scene itself.
    /// </summary>
    static T agent<T>(string name, int agentType) where T : Actor
    {
        var prefab = make(name, Vector3.zero);
        var actor = prefab.AddComponent<T>();
        actor.navMeshAgent = prefab.AddComponent<NavMeshAgent>();
        actor.navMeshAgent.agentTypeID = agentType;
        prefab.AddComponent<Animator>();
        prefab.SetActive(false);
        return actor;
    }

    static DoorWaypoint entrance(string name, Vector3 position)
    {
        var door = make(name, position).AddComponent<DoorOpen>();
        door.gameObject.AddComponent<Animator>();
        var waypoint = make(name + "Waypoint", position, door.transform).AddComponent<DoorWaypoint>();
        waypoint.mainDoor = door;
        return waypoint;
    }

    static Spawnpoint spawn(string name, float x, ActorGroup groupPrefab)
    {
        // A disabled MeshRenderer keeps the spawn point from being drawn.
        var spawn = make(name, new Vector3(x, 0, 8), null, "Respawn").AddComponent<Spawnpoint>();
        spawn.gameObject.AddComponent<MeshRenderer>().enabled = false;
        spawn.groupPrefab = groupPrefab;
        var door = make(name + "Door", new Vector3(x * 0.8f, 0, 8)).AddComponent<DoorOpen>();
        door.gameObject.AddComponent<Animator>();
        spawn.door = make(name + "DoorWaypoint", door.transform.position, door.transform).AddComponent<DoorWaypoint>();
        return spawn;
    }

    static Despawn despawn(string name, Vector3 position, DoorWaypoint door)
    {
        var despawn = make(name, position, null, "Remove").AddComponent<Despawn>();
        despawn.door = door;
        return despawn;
    }
}
