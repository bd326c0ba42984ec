using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public class RoomManager : MonoBehaviour
{
    public List<GameObject> roomContainers;
    public List<Spawnpoint> spawnPoints;

    
    // List of despawn points+ waypoints
    public List<Despawn> firstFloorDespawns;
    public List<Despawn> secondFloorDespawns;

    public DoorWaypoint northernEntranceWP;
    public List<Despawn> outsideDespawnsNorth;

    public DoorWaypoint southernEntranceWP;
    public List<Despawn> outsideDespawnsSouth;

    //Pushers, these control how the actor 'moves' between destinations, think of them as
    //'waypoints' which direct the actor exactly but not quite.
    public List<PathInfluencer> firstFloorPullers;
    public List<PathInfluencer> secondFloorPullers;

    //Parent containers
    public GameObject stairWaypointContainer;
    public GameObject firstFloorPullerContainer;
    public GameObject secondFloorPullerContainer;

    public HashSet<Room> firstFloorRooms;
    public HashSet<Room> secondFloorRooms;

    public HashSet<StairWaypoint> stairWaypoints;

    //singleton
    public static RoomManager instance = null;


    // Use this for initialization
    void Awake()
    {
        // Singleton: the first instance wins.
        if (instance == null)
        {
            instance = this;
        } else if (instance != this) 
        {
            Destroy(gameObject);
            return;
        }
        
        // when all the information is fed in start caching all possible path between destinations
        initRoomsInContainer();
        initWaypoints();
        initPullers();
    }

    /*
        When Awake, all the information of the level design must be fed into the script/Unity and 
        after start is ran this function caches all the possible paths between the rooms, both individual seats,
        individual actors and group of actors. This way when 'repathing' the paths are already saved and only need
        to be combined.
        
        Needs to be refreshed when level design is changed, different navmesh area IDs etc.
        Animations might (will) also affect this script.
    */
    void Start()
    {
       // Start runs after every Awake, so each Destination's path dictionaries already exist.
       CacheAllPossiblePaths();
    }

    
    void initRoomsInContainer()
    {
        //Lists of each rooms on the level
        firstFloorRooms = initFloorFromContainer(0);
        secondFloorRooms = initFloorFromContainer(1);
    }

    // Set level rooms
    // Create a waypoint for the room
    // Create an "Actual" path for the room.
    HashSet<Room> initFloorFromContainer(int i)
    {
        HashSet<Room> rooms = new HashSet<Room>();
        //create a room wayPoint for the room
        foreach (Transform child in roomContainers[i].transform)
        {
            // AddComponent runs Room.Awake immediately, which may already find a RoomWaypoint
            // child.
            Room room = child.gameObject.AddComponent<Room>();
            if (room.roomWayPoint== null)
            {
                room.createRoomWaypoint();
            }
            // Floors are 1-based: container 0 is floor 1.
            room.roomWayPoint.floor = i+1;
            rooms.Add(room);
        }

        return rooms;
    }

    void initWaypoints()
    {
        stairWaypoints = new HashSet<StairWaypoint>();
        foreach (StairWaypoint stairWaypoint in stairWaypointContainer.GetComponentsInChildren<StairWaypoint>())
        {
            stairWaypoints.Add(stairWaypoint);
        }
    }

    void initPullers()
    {
        firstFloorPullers = new List<PathInfluencer>();
        secondFloorPullers = new List<PathInfluencer>();
        foreach(PathInfluencer p in firstFloorPullerContainer.GetComponentsInChildren<PathInfluencer>())
        {
            firstFloorPullers.Add(p);
        }
        foreach (PathInfluencer p in secondFloorPullerContainer.GetComponentsInChildren<PathInfluencer>())
        {
            secondFloorPullers.Add(p);
        }
    }
    
    // More info about this up there ^^
    public void CacheAllPossiblePaths()
    {
        //Cast list to "standard" types of the structures to make
        //foreach easier to write.
        List<Room> firstFloorRoomsList = firstFloorRooms.ToList();
        List<StairWaypoint> stairWaypointList = stairWaypoints.ToList();

        foreach (Spawnpoint sp in spawnPoints)
        {
            // Refresh path between spawnpoints and their entrance doors.
            sp.addAsOutGoingPath(sp.door, true);
            
            // Spawnpoints can share a door. The flag stops the door caching twice, which would add
            // duplicate dictionary keys.
            if(!sp.door.pathsCached)
            {
                // Cache the paths between spawnpoint and the doors, despawns and waypoints.
                sp.door.addAsOutGoingPaths(firstFloorDespawns, true);
                sp.door.addAsOutGoingPaths(firstFloorRoomsList, true);
                sp.door.addAsOutGoingPaths(stairWaypointList, true);
                sp.door.addAsOutGoingPath(northernEntranceWP, true);
                sp.door.addAsOutGoingPath(southernEntranceWP, true);
                sp.door.pathsCached = true;
            }
        }

        //add all rooms as outgoing paths possibilities from the rooms
        foreach ( Room r in firstFloorRooms)
        {
            //to despawns
            r.addAsOutGoingPaths(firstFloorDespawns);
            //to waypoints/elevator
            r.addAsOutGoingPaths(stairWaypointList);
            //to seats
            r.addSeatsAsOutGoingPaths();
            //connect room entrance and room.
            r.addWaypointsBetweenRoomAndDoor();
            //to outside
            r.getRoomEntrance().addAsOutGoingPath(southernEntranceWP, true);
            r.getRoomEntrance().addAsOutGoingPath(northernEntranceWP, true);
            //to each other
            foreach (Room r2 in firstFloorRooms)
            {
                // Includes r itself, which addAsOutGoingPath skips.
                r.addAsOutGoingPath(r2);
            }
        }
        foreach (Room r in secondFloorRooms)
        {
            r.addAsOutGoingPaths(secondFloorDespawns);
            r.addAsOutGoingPaths(stairWaypointList);
            r.addSeatsAsOutGoingPaths();
            r.addWaypointsBetweenRoomAndDoor();
            foreach (Room r2 in secondFloorRooms)
            {
                r.addAsOutGoingPath(r2);
            }
        }
        
        // Going through all the waypoints that lead over and between floors.
        foreach (StairWaypoint waypoint in stairWaypoints)
        {
            waypoint.addAsOutGoingPaths(firstFloorDespawns, true);
            waypoint.addAsOutGoingPaths(secondFloorDespawns, true);
            waypoint.addAsOutGoingPath(southernEntranceWP, true);
            waypoint.addAsOutGoingPath(northernEntranceWP, true);


            foreach (Room room in firstFloorRooms)
            {
                waypoint.addAsOutGoingPath(room.getRoomEntrance(), true);
            }
            foreach (Room room in secondFloorRooms)
            {
                waypoint.addAsOutGoingPath(room.getRoomEntrance(), true);
            }
        }

        //Connect the entrances and destinations that lead outside
        foreach(Despawn d in outsideDespawnsNorth)
        {
            northernEntranceWP.addAsOutGoingPath(d, true);
        }
		
		foreach(Despawn d in outsideDespawnsSouth)
        {
            southernEntranceWP.addAsOutGoingPath(d, true);
        }
    }
    
    //Heuristic algorithm that finds the best waypoint to get from a destination
    //to another (B). In this scenario, only needed when moving from the first floor
    //to the second and vice versa.
    public StairWaypoint getStairWaypointBetweenAB(Destination A, Destination B)
    {
        // Seed larger than any expected distance sum. Returns null only when there are no stair
        // waypoints.
        float dist = 1000000;
        StairWaypoint bestPoint = null;

        foreach(StairWaypoint s in stairWaypoints)
        {
            // Picks the stair with the smallest detour. For example, 10 m to A plus 15 m to B
            // scores 25.
            float tempDist =
                Vector3.Magnitude(s.transform.position - A.transform.position) +
                Vector3.Magnitude(s.transform.position - B.transform.position);
            if (dist > tempDist)
            {
                dist = tempDist;
                bestPoint = s;
            }
        }

        return bestPoint;
    }

    public List<PathInfluencer> getPathPullersOnFloor(float floor)
    {
        // Any floor value other than 1 gets the second-floor pullers.
        return (floor == 1) ? firstFloorPullers : secondFloorPullers;
    }

    // Function used when there's no other destination left
    public Despawn getRandomDespawn()
    {
        // Integer bounds give 0 to 99, so the odds are 3% floor 1, 3% floor 2 and 94% outside.
        float r = Random.Range(0, 100);
        if (r<3)
        {
            return GetRandomRemoveRoomOnFloor(1);
        }

        else if (r < 6)
        {
            return GetRandomRemoveRoomOnFloor(2);
        }

        return getRandomOutsideDespawn();
    }

    public Despawn getRandomOutsideDespawn()
    {
        // Even odds between the south and north exits. Each list must be non-empty.
        if (Random.Range(0, 100) < 50)
        {
            return outsideDespawnsSouth[Random.Range(0, outsideDespawnsSouth.Count)];
        } else
        {
            return outsideDespawnsNorth[Random.Range(0, outsideDespawnsNorth.Count)];
        }
        
    }

    public Despawn GetRandomRemoveRoomOnFloor(float n)
    {
        if (n == 1)
        {
            return firstFloorDespawns[Random.Range(0, firstFloorDespawns.Count)];
        }
        if (n == 2)
        {
            return secondFloorDespawns[Random.Range(0, secondFloorDespawns.Count)];
        }
        // Null for any floor other than 1 or 2.
        return null;
    }

    //Place actor to teachers seat if one exists and hasn't yet been taken.
    public ActorPath GiveEducatorPosition(Destination A, Destination B, Actor actor)
    {
        // B is the room's waypoint, a child of the room.
        Room room = B.GetComponentInParent<Room>();
        if (room == null || room.educatorSeat == null || room.educatorSeat.educator != null)
        {
            return A.getPathToB(getRandomDespawn()); //no free seat: have to send it somewhere or else it just stops
        }

        // Claims the educator seat, so isEducatorComing is true until the educator stands there.
        room.educatorSeat.educator = actor;
        return A.getPathToB(room.educatorSeat);
    }

	//used for data collecting purposes only
    public void WriteResult(float secDifference, string nameOfDestination)
    {
        // Appends one line per call to the file under the data folder.
        string path = Application.dataPath+"/Data/time.txt";

        //Write some text to the time.txt
        StreamWriter writer = new StreamWriter(path, true);
        writer.WriteLine(secDifference+"; "+nameOfDestination);
        writer.Close();
    }
}
