/*
 * Debug tools for the building scene. Inspector flags make Update redraw chosen sets of navmesh
 * paths each frame. Holding X with R, W or E starts a looping test scenario, sets every room to
 * its free seat count, or sets every room to zero, all through sb.Refactor. Both rm and sb are
 * fetched in Start, so methods using them need Start to have run first. The scenario is a chain of
 * three steps linked by Invoke, each scheduling the next after timeBetweenCalls seconds.
 */
using UnityEngine;
using UnityEngine.AI;

public class Debugger : MonoBehaviour
{
    /// <summary>
    /// Holds RoomManager.instance, whose spawn, room and stair lists the drawing and room methods
    /// read.
    /// </summary>
    private RoomManager rm;
    /// <summary>
    /// Found on the scene object named Passivescripts; if that object is absent, Find returns null
    /// and Start throws.
    /// </summary>
    private SpawnBasedOnData sb;
    
    /// <summary>
    /// The six path flags are read every frame in Update; areWaypointsDrawn is not read there and
    /// is set by drawWaypoints and unDrawWaypoints.
    /// </summary>
    public bool fromSpawn;
    public bool fromFirstFloorRooms;
    public bool fromSecondFloorRooms;
    public bool fromStairWaypoints;
    public bool areWaypointsDrawn;
    public bool withinFistFloorRooms;
    public bool withinSecondFloorRooms;

    public string roomName;
    public int amountToSetForRoom;

    /// <summary>
    /// Seconds between scenario steps; one cycle of three steps takes three times this, e.g. 60
    /// gives 180 seconds.
    /// </summary>
    public float timeBetweenCalls;
    public bool loopTestScenario;

    // Start is called before the first frame update
    void Start()
    {
        rm = RoomManager.instance;
        sb = GameObject.Find("Passivescripts").GetComponent<SpawnBasedOnData>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey("x"))
        {
            if (Input.GetKeyDown("r"))
            {
                // Pressing r forces a 60 second gap between scenario steps and turns on looping,
                // overriding inspector values. A running scenario is stopped, so only one loop runs.
                timeBetweenCalls = 60;
                loopTestScenario = true;
                CancelInvoke();
                startASmallScenario();
            }

            if (Input.GetKeyDown("w"))
            {
                fillAllRooms();
            }

            if (Input.GetKeyDown("e"))
            {
                emptyAllRooms();
            }
        }

        // Debug lines last a single frame, so each chosen set is redrawn every frame while its
        // flag is set.
        if (fromSpawn)
        {
            drawNavmeshPathsFromSpawn();
        }

        if (fromFirstFloorRooms)
        {
            drawNavmeshPathsFromFirstFloorRooms();
        }

        if (fromSecondFloorRooms)
        {
            drawNavmeshPathsFromSecondFloorRooms();
        }

        if (fromStairWaypoints)
        {
            drawNavmeshPathsFromFloorChange();
        }

        if (withinFistFloorRooms)
        {
            drawNavmeshPathsWithingFirstFloorRooms();
        }

        if(withinSecondFloorRooms)
        {
            drawNavmeshPathsWithingSecondFloorRooms();
        }
    }

    public void drawNavmeshPathsFromSpawn()
    {
        for (int i = 0; i < rm.spawnPoints.Count; i++)
        {
            rm.spawnPoints[i].drawNavmeshPaths();
            rm.spawnPoints[i].door.drawNavmeshPaths();
        }
    }

    public void drawNavmeshPathsFromFirstFloorRooms()
    {
        foreach (Room room in rm.firstFloorRooms)
        {
            room.roomWayPoint.drawNavmeshPaths();
        }
    }

    public void drawNavmeshPathsFromSecondFloorRooms()
    {

        foreach (Room room in rm.secondFloorRooms)
        {
            room.roomWayPoint.drawNavmeshPaths();
        }
    }

    public void drawNavmeshPathsFromFloorChange()
    {
        foreach (StairWaypoint sw in rm.stairWaypoints)
        {
            sw.drawNavmeshPaths();
        }
    }

    public void drawNavmeshPathsWithingFirstFloorRooms()
    {
        foreach (Room room in rm.firstFloorRooms)
        {
            room.roomWayPoint.drawNavmeshPathsWithinRoom();

            if (room.doorWayPoint != null)
            {
                // The door-to-room path is recomputed every frame this flag is on.
                NavMeshPath toDoor = room.doorWayPoint.getPathTo(room.roomWayPoint);
                room.doorWayPoint.drawNavmeshPath(toDoor, Color.red);
            }
        }
    }

    public void drawNavmeshPathsWithingSecondFloorRooms()
    {
        foreach (Room room in rm.secondFloorRooms)
        {
            room.roomWayPoint.drawNavmeshPathsWithinRoom();

            if (room.doorWayPoint != null)
            {
                // Second-floor rooms get a straight red line from the room to its door waypoint
                // instead of a navmesh path.
                Debug.DrawLine(room.transform.position, room.doorWayPoint.transform.position, Color.red);
            }
        }
    }

    public void drawWaypoints()
    {
        areWaypointsDrawn = true;
        for (int i = 0; i < rm.spawnPoints.Count; i++)
        {
            rm.spawnPoints[i].GetComponent<MeshRenderer>().enabled = true;
        }
    }

    public void unDrawWaypoints()
    {
        areWaypointsDrawn = false;
        for (int i = 0; i < rm.spawnPoints.Count; i++)
        {
            rm.spawnPoints[i].GetComponent<MeshRenderer>().enabled = false;
        }
    }

    public void sendActorsToDespawns()
    {
        foreach (Room room in rm.firstFloorRooms)
        {
            // The floor number matches the list, so the removal room is picked on the room's own
            // floor.
            sendEveryoneInRoomToDespawn(room, 1);
        }

        foreach (Room room in rm.secondFloorRooms)
        {
            sendEveryoneInRoomToDespawn(room, 2);
        }
    }
    
    private void sendEveryoneInRoomToDespawn(Room room, int floor) 
    {
        // One randomly picked removal room is passed with all actors listed in the room, so they
        // all get the same target.
        room.removeStudentsFromRoom(room.actorsInRoom(), rm.GetRandomRemoveRoomOnFloor(floor));
    }

    public void setActorsInRoom()
    {
        sb.Refactor(amountToSetForRoom, roomName);
    }

    public void warpAgentsToTheirNextDestination()
    {
        // This overload skips inactive GameObjects, and the enabled check below skips disabled
        // Actor components.
        Actor[] actors = GameObject.Find("Actors").GetComponentsInChildren<Actor>();

        foreach (Actor actor in actors)
        {
            if (actor.enabled == true)
            {
                // The agent jumps to the point it was heading for, then continues to its next
                // destination.
                actor.navMeshAgent.Warp(actor.getPath().movingTowards.getPos());
                actor.goToNextDestination(false);
            }
        }
    }

    public void startASmallScenario()
    {
        Debug.Log("small scenario started");
        sb.Refactor(150, "1037");
        sb.Refactor(20, "1004");
        sb.Refactor(20, "2030");
        sb.Refactor(25, "1006");

        // Invoke calls by method name, so renaming a step breaks the chain without a compile
        // error.
        Invoke("continueSmallScenarioA", timeBetweenCalls);
    }

    private void continueSmallScenarioA()
    {
        Debug.Log("small scenario part 2 started");
        sb.Refactor(100, "1037");
        sb.Refactor(20, "2029");
        sb.Refactor(20, "1024");
        sb.Refactor(20, "1021");
        sb.Refactor(20, "1019");

        Invoke("continueSmallScenarioB", timeBetweenCalls);
    }

    private void continueSmallScenarioB()
    {
        // Every room set in either earlier step is set to 0.
        sb.Refactor(0, "1037");
        sb.Refactor(0, "2029");
        sb.Refactor(0, "1024");
        sb.Refactor(0, "1021");
        sb.Refactor(0, "1019");
        sb.Refactor(0, "1004");
        sb.Refactor(0, "2030");
        sb.Refactor(0, "1006");

        if(loopTestScenario)
        {
            // With looping off, the current cycle ends here; with it on, the first step runs again
            // after one more delay.
            Invoke("startASmallScenario", timeBetweenCalls);
        } else
        {
            Debug.Log("Last small scenario invoke has been called.");
        }
    }

    public void fillAllRooms() 
    {
        foreach (Room room in rm.firstFloorRooms)
        {
            // Each room is given its current free seat count.
            sb.Refactor(room.freeSeats.Count, room.name);
        }

        foreach (Room room in rm.secondFloorRooms)
        {
            sb.Refactor(room.freeSeats.Count, room.name);
        }
    }

    public void emptyAllRooms()
    {
        foreach (Room room in rm.firstFloorRooms)
        {
            sb.Refactor(0, room.name);
        }

        foreach (Room room in rm.secondFloorRooms)
        {
            sb.Refactor(0, room.name);
        }
    }
}
