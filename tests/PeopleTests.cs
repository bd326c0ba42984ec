/*
 * Checks the crowd simulation in the built scene. It covers how RoomManager finds rooms and caches
 * paths, and how counts handed to SpawnBasedOnData become people who walk from spawn points,
 * through doors and up stairs to seats. It also checks that lowering a count sends people to
 * despawns and back into the actor pool. Other tests place leavers at a door to check group
 * forming, and drive the debug keys and Debugger buttons. Counts reach the spawner through
 * Refactor and only act on its periodic tick, so the tests advance simulated time after setting
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

public class PeopleTests : SceneTest
{
    /// <summary>
    /// Looked up on each access, so each test sees its own freshly built scene.
    /// </summary>
    static SpawnBasedOnData spawner { get { return find<SpawnBasedOnData>("Passivescripts"); } }
    static Room room(string name) { return find<Room>(name); }
    /// <summary>
    /// Every direct child of the Actors object, active or not; this includes ActorGroup objects,
    /// which some tests filter out.
    /// </summary>
    static List<Transform> pooled { get { return GameObject.Find("Actors").transform.Cast<Transform>().ToList(); } }

    // A count reaches the spawner; the next tick (every 60 s) sends the people, who then walk and sit.
    static void setCount(string name, int count, float wait = 200)
    {
        spawner.Refactor(count, name);
        Engine.Advance(wait);
    }

    static List<Destination> waypoints(ActorPath path)
    {
        var list = new List<Destination>();
        // Consumes the path: each step advances it, so afterwards movingTowards is null and the
        // same path cannot be walked again.
        for (; path.movingTowards != null; path.moveToNextWaypoint()) list.Add(path.movingTowards);
        return list;
    }

    [Fact]
    public void buildingSetUpFindsRoomsMakesWaypointsAndCachesPaths()
    {
        startScene();
        var manager = RoomManager.instance;
        // Room numbers are compared sorted, so discovery order does not matter.
        Assert.Equal(Scene.firstFloorRooms, manager.firstFloorRooms.Select(r => r.number).OrderBy(n => n));
        Assert.Equal(Scene.secondFloorRooms, manager.secondFloorRooms.Select(r => r.number).OrderBy(n => n));
        foreach (var r in manager.firstFloorRooms.Concat(manager.secondFloorRooms))
        {
            Assert.Same(r.transform, r.roomWayPoint.transform.parent);
            // The floor comes from the first digit of the room number: a leading 1 means floor 1,
            // anything else floor 2.
            Assert.Equal(r.number.StartsWith("1") ? 1 : 2, r.roomWayPoint.floor);
            // Paths must already be cached from the room waypoint to the first free seat, and from
            // each stair to the room entrance.
            Assert.NotNull(r.roomWayPoint.getPathTo(r.freeSeats.Peek()));
            foreach (var stair in manager.stairWaypoints) Assert.NotNull(stair.getPathTo(r.getRoomEntrance()));
        }
        Assert.Equal(2, manager.stairWaypoints.Count);
        Assert.Single(manager.firstFloorPullers);
        Assert.Single(manager.secondFloorPullers);
        var spawn = manager.spawnPoints[0];
        Assert.NotNull(spawn.getGroupPathTo(spawn.door));
        Assert.NotNull(spawn.door.getPathTo(room("1037").doorWayPoint));
        // Room 2029 has no door waypoint, so code that handles rooms must allow a null door.
        Assert.Null(room("2029").doorWayPoint);
    }

    [Fact]
    public void reportedCountsSpawnPeopleWhoWalkToSeatsAndSit()
    {
        startScene();
        spawner.Refactor(12, "1004");
        spawner.Refactor(5, "2030");
        bool groupsWalked = false;
        // 4000 steps of 0.05 s simulate 200 s; any single frame showing a group of more than one
        // person is enough.
        for (int i = 0; i < 4000; i++)
        {
            Engine.Step(0.05f);
            groupsWalked |= Object.FindObjectsOfType<ActorGroup>().Any(g => g.actors.Count > 1);
        }
        Assert.True(groupsWalked);
        var seats = room("1004").getSeatsWhereStudentsAreSitting();
        Assert.Equal(12, seats.Count);
        Assert.Equal(0, room("1004").numberOfActorsMovingToTheirSeats());
        // A seated person's own object is hidden, while the seat's first child is active.
        Assert.All(seats, s => Assert.False(s.actor.gameObject.activeSelf));
        Assert.All(seats, s => Assert.True(s.transform.GetChild(0).gameObject.activeSelf));
        // Seated people emote now and then; empty seats do not.
        Assert.Contains(seats, s => s.GetComponent<Animator>().GetBool("Emote"));
        Assert.DoesNotContain(room("1004").freeSeats, s => s.GetComponent<Animator>().GetBool("Emote"));
        // Up a stair to the second floor.
        var upstairs = room("2030").getSeatsWhereStudentsAreSitting();
        Assert.Equal(5, upstairs.Count);
        // People seated upstairs are moved to the SecondFloor layer.
        Assert.All(upstairs, s => Assert.Equal("SecondFloor", LayerMask.LayerToName(s.actor.gameObject.layer)));
    }

    [Fact]
    public void peopleMoveBetweenRoomsBeforeAnyoneSpawns()
    {
        startScene();
        setCount("1004", 12);
        // Pooled people, not counting groups, are counted before and after; equal counts show that
        // the move to 1006 reused existing people instead of creating new ones.
        int people = pooled.Count(t => t.GetComponent<ActorGroup>() == null);
        // No time passes between the zero for 1004 and the twelve for 1006, so both counts reach
        // the spawner before its next tick.
        spawner.Refactor(0, "1004");
        setCount("1006", 12);
        Assert.Equal(0, room("1004").actorsInRoom());
        Assert.Equal(12, room("1006").getSeatsWhereStudentsAreSitting().Count);
        Assert.Equal(people, pooled.Count(t => t.GetComponent<ActorGroup>() == null));
    }

    [Fact]
    public void surplusLeavesForDespawnsAndReturnsToThePoolAndTheLightGoesOff()
    {
        startScene();
        setCount("1004", 12);
        var light = room("1004").Light;
        Assert.True(light.IsOn);
        var people = room("1004").getSeatsWhereStudentsAreSitting().Select(s => s.actor).ToList();
        spawner.Refactor(0, "1004");
        // One tick later, every person who was seated is heading for a Despawn.
        Engine.Advance(60);
        Assert.All(people, a => Assert.IsType<Despawn>(a.getPath().getEndDestination()));
        Engine.Advance(60);
        Assert.Equal(0, room("1004").actorsInRoom());
        Assert.False(light.IsOn);
        // Once all of them have despawned, every pooled object is inactive.
        Assert.All(pooled, t => Assert.False(t.gameObject.activeSelf));
        // The same count again changes nothing.
        setCount("1004", 0, 70);
        Assert.All(pooled, t => Assert.False(t.gameObject.activeSelf));
    }

    [Fact]
    public void peopleBeyondTheSeatsGoToDespawnsAndTheRoomStillEmpties()
    {
        startScene();
        // Five more people than there are seats are requested.
        int seats = room("1004").freeSeats.Count;
        setCount("1004", seats + 5);
        Assert.Equal(seats, room("1004").actorsInRoom());
        Assert.Equal(0, room("1004").numberOfActorsMovingToTheirSeats());
        // The five without a seat have returned to the pool; the seated ones are hidden.
        Assert.All(pooled, t => Assert.False(t.gameObject.activeSelf));
        setCount("1004", 0);
        Assert.Equal(0, room("1004").actorsInRoom());
        // SceneTest captures every log message, so any exception text fails the test.
        Assert.DoesNotContain(logs, l => l.Contains("Exception"));
    }

    [Fact]
    public void doorOpensForPeopleWhoWaitForItAndClosesAfterOpenTime()
    {
        startScene();
        var door = room("1004").doorWayPoint.door;
        spawner.Refactor(1, "1004");
        while (!door.opened) Engine.Step(0.05f);
        var actor = Object.FindObjectsOfType<Actor>().Single();
        var at = actor.transform.position;
        // The person stays put for 0.3 s after the door opens, and has moved by 0.8 s.
        Engine.Advance(0.3f);
        Assert.Equal(at, actor.transform.position);
        Engine.Advance(0.5f);
        Assert.NotEqual(at, actor.transform.position);
        Assert.True(door.GetComponent<Animator>().GetBool("Open"));
        // A later call extends it: the door closes openTime after the last call, not later.
        Engine.Advance(1);
        door.openTheDoor();
        // With 0.25 s still to go before openTime since the call, the door is open; 0.25 s after
        // openTime it is closed and the Close parameter is set.
        Engine.Advance(door.openTime - 0.25f);
        Assert.True(door.opened);
        Engine.Advance(0.5f);
        Assert.False(door.opened);
        Assert.True(door.GetComponent<Animator>().GetBool("Close"));
    }

    [Fact]
    public void peopleLeavingARoomGatherIntoGroups()
    {
        startScene();
        setCount("1004", 20);
        var door = room("1004").doorWayPoint;
        spawner.Refactor(0, "1004");
        bool grouped = false;
        // 2000 steps of 0.05 s simulate 100 s; any group of two or more whose last location is
        // this room's door counts.
        for (int i = 0; i < 2000; i++)
        {
            Engine.Step(0.05f);
            grouped |= Object.FindObjectsOfType<ActorGroup>().Any(g => g.actors.Count > 1 && g.getPath().lastLocation == door);
        }
        Assert.True(grouped);
    }

    // Picks the seed whose next draw from DoorWaypoint's group sizes is the given size.
    static void drawGroupSize(int size)
    {
        int seed = 0;
        // Tries seeds 0, 1, 2 and so on. Random.Range with int bounds excludes 9, so indexes 0 to
        // 8 cover the table, where six of the nine entries are 1.
        for (; ; seed++)
        {
            Random.InitState(seed);
            if (new[] { 1, 1, 1, 1, 1, 1, 2, 3, 4 }[Random.Range(0, 9)] == size) break;
        }
        // Reseeding restores the random state, so the code under test draws the same value again.
        Random.InitState(seed);
    }

    Actor leaverAtDoor(Room from, Destination to)
    {
        // Takes a person from the pool at the door and gives it a path that starts at the room
        // waypoint, goes through the door and ends at the given destination; the path is advanced
        // once before being attached.
        var actor = ActorPool.instance.instantiateActor(from.doorWayPoint.transform.position, Quaternion.identity);
        var path = new ActorPath(from.roomWayPoint);
        path.addWaypointToPath(from.doorWayPoint);
        path.addWaypointToPath(to);
        path.moveToNextWaypoint();
        actor.setPath(path);
        return actor;
    }

    [Theory]
    [InlineData(5, 2)] // closes when full
    [InlineData(2, 4)] // closes when the last leaver arrives
    public void aGroupClosesAndWalksOnWhenFullOrWhenTheLastLeaverArrives(int leaving, int size)
    {
        startScene();
        var from = room("1019");
        var despawn = RoomManager.instance.firstFloorDespawns[0];
        var first = leaverAtDoor(from, despawn);
        var second = leaverAtDoor(from, despawn);
        // actorsLeaving tells the door how many leavers to expect. With 5 leavers and a group size
        // of 2, the second arrival fills the group; with 2 leavers and size 4, the second arrival
        // is the last leaver.
        from.doorWayPoint.actorsLeaving = leaving;
        drawGroupSize(size);
        from.doorWayPoint.onReached(first);
        from.doorWayPoint.onReached(second);
        var group = first.GetComponentInParent<ActorGroup>();
        Assert.Equal(new[] { first, second }, group.actors);
        Assert.Same(despawn, group.getPath().movingTowards);
        // 20 s lets the group reach the despawn. Afterwards the group and its members are
        // inactive, the members are back under Actors, and a newly taken actor has its
        // NavMeshAgent enabled again.
        Engine.Advance(20);
        Assert.False(group.gameObject.activeSelf);
        Assert.False(first.gameObject.activeSelf);
        Assert.Same(GameObject.Find("Actors").transform, first.transform.parent);
        Assert.True(ActorPool.instance.instantiateActor(Vector3.zero, Quaternion.identity).navMeshAgent.enabled);
    }

    [Fact]
    public void aGroupOfOneDissolvesAfterTheFormTime()
    {
        startScene();
        var from = room("1019");
        var actor = leaverAtDoor(from, RoomManager.instance.firstFloorDespawns[0]);
        from.doorWayPoint.actorsLeaving = 5;
        // Five expected leavers and a drawn size of 3 keep a lone arrival from closing the group,
        // so only the form time can end it.
        drawGroupSize(3);
        from.doorWayPoint.onReached(actor);
        var group = actor.GetComponentInParent<ActorGroup>();
        Assert.NotNull(group);
        // After 3.5 s the group is gone and the person walks on alone with its own NavMeshAgent,
        // reaching the despawn within 20 s.
        Engine.Advance(3.5f);
        Assert.Null(actor.GetComponentInParent<ActorGroup>());
        Assert.False(group.gameObject.activeSelf);
        Assert.True(actor.navMeshAgent.enabled);
        Engine.Advance(20);
        Assert.False(actor.gameObject.activeSelf);
    }

    [Fact]
    public void aStairIsInsertedOnlyBetweenFloors()
    {
        startScene();
        var spawn = RoomManager.instance.spawnPoints[0];
        // getPathToB builds a full path from the spawn to a seat. On the same floor no stair
        // appears, while the path upstairs has exactly one stair, as its third waypoint.
        var sameFloor = waypoints(spawn.getPathToB(room("1004").freeSeats.Peek()));
        var upstairs = waypoints(spawn.getPathToB(room("2030").freeSeats.Peek()));
        Assert.DoesNotContain(sameFloor, d => d is StairWaypoint);
        Assert.Single(upstairs, d => d is StairWaypoint);
        Assert.IsType<StairWaypoint>(upstairs[2]);
    }

    [Fact]
    public void f3FlashesEachLampInTurn()
    {
        startScene();
        // Lamps are taken in FindObjectsOfType order: the first is lit after one frame and off by
        // 0.65 s, and the second is lit by 1.15 s.
        var lamps = Object.FindObjectsOfType<CeilingLight>();
        Engine.Press("F3");
        Engine.Step(0.05f);
        Assert.True(lamps[0].IsOn);
        Assert.True(lamps[0].GetComponent<Light>().enabled);
        Assert.False(lamps[1].IsOn);
        Engine.Advance(0.6f);
        Assert.False(lamps[0].IsOn);
        Engine.Advance(0.5f);
        Assert.True(lamps[1].IsOn);
    }

    [Fact]
    public void debugKeysFillAndEmptyEveryRoomAndRunTheLoopingScenario()
    {
        startScene();
        var rooms = Scene.firstFloorRooms.Concat(Scene.secondFloorRooms).Select(room).ToList();
        // x with w fills every room: after 300 s no room has a free seat and nobody is still
        // walking to a seat.
        Engine.Press("x", "w");
        Engine.Advance(300, 0.1f);
        Assert.All(rooms, r => Assert.False(r.hasAnyFreeSeats()));
        Assert.All(rooms, r => Assert.Equal(0, r.numberOfActorsMovingToTheirSeats()));
        // x with e empties every room within 150 s.
        Engine.Press("x", "e");
        Engine.Advance(150, 0.1f);
        Assert.All(rooms, r => Assert.Equal(0, r.actorsInRoom()));
        // x with r starts the looping scenario; within 185 s it has started twice and has reached
        // part 2.
        Engine.Press("x", "r");
        Engine.Advance(185, 0.1f);
        Assert.Equal(2, logs.Count(l => l == "small scenario started"));
        Assert.True(logged("small scenario part 2 started"));
    }

    [Fact]
    public void debuggerButtonsSetARoomSendEveryoneAwayWarpAgentsAndDrawPaths()
    {
        startScene();
        var debugger = find<Debugger>("Passivescripts");
        debugger.roomName = "1021";
        debugger.amountToSetForRoom = 6;
        // Sets room 1021 to six people, as the Debugger's button would.
        debugger.setActorsInRoom();
        Engine.Advance(70);
        // Picks a walking person, not a group, and notes its next waypoint.
        var walker = Object.FindObjectsOfType<Actor>().First(a => !(a is ActorGroup));
        var target = walker.getPath().movingTowards;
        // Warping moves the agent onto that waypoint at once and records it as the last location.
        debugger.warpAgentsToTheirNextDestination();
        Assert.Equal(target.getPos(), walker.transform.position);
        Assert.Same(target, walker.getPath().lastLocation);
        Engine.Advance(130);
        Assert.Equal(6, room("1021").actorsInRoom());
        // Sending everyone away empties the room immediately, without waiting for a tick.
        debugger.sendActorsToDespawns();
        Assert.Equal(0, room("1021").actorsInRoom());

        debugger.drawWaypoints();
        Assert.True(RoomManager.instance.spawnPoints[0].GetComponent<MeshRenderer>().enabled);
        debugger.unDrawWaypoints();
        Assert.False(RoomManager.instance.spawnPoints[0].GetComponent<MeshRenderer>().enabled);
        // Each path-drawing toggle is switched on through reflection and must draw lines within
        // one frame. It is then switched off again so that the next toggle is tested alone. Field
        // names are used exactly as they stand in Debugger.
        foreach (var toggle in new[] { "fromSpawn", "fromFirstFloorRooms", "fromSecondFloorRooms", "fromStairWaypoints", "withinFistFloorRooms", "withinSecondFloorRooms" })
        {
            var field = typeof(Debugger).GetField(toggle);
            field.SetValue(debugger, true);
            Engine.Step(0.05f);
            Assert.NotEmpty(Debug.linesDrawn);
            field.SetValue(debugger, false);
        }
    }
}
