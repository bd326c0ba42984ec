using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Destination : MonoBehaviour
{
    //cached paths
    protected Dictionary<Destination, NavMeshPath> outGoingPaths;
    //paths for a group of actors
    protected Dictionary<Destination, NavMeshPath> outGoingGroupPaths;
    public float floor;
    public bool randomizeLocation;
    public float randomCircleRadius;
    public bool drawGizmos;

    void Awake()
    {
        outGoingPaths = new Dictionary<Destination, NavMeshPath>();
        outGoingGroupPaths = new Dictionary<Destination, NavMeshPath>();
        // Height decides the floor: y above 2 is floor 2.
        floor = 1;
        if (transform.position.y > 2) floor = 2;
    }

    /*
        In case a destination is moved to a new position in the level, the
        paths all have to be recalculated. 
        Some logic, not quite all, depends on the Y axis to be able to
        notice movement between floors.
        <param name="destinations">List of the other destinations</param>
        <param name="addGroupPathToo"> If group paths/ a group of actors will ever go through this destination.</param>
    */
    public void addAsOutGoingPaths(List<Destination> destinations, bool addGroupPathToo)
    {
        foreach (Destination destination in destinations)
        {
            addAsOutGoingPath(destination, addGroupPathToo);
        }
    }

    public void addAsOutGoingPaths(List<Despawn> destinations, bool addGroupPathToo)
    {
        foreach (Destination destination in destinations)
        {
            addAsOutGoingPath(destination, addGroupPathToo);
        }
    }

    public void addAsOutGoingPaths(List<Room> destinations, bool addGroupPathToo)
    {
        foreach (Room room in destinations)
        {
            addAsOutGoingPath(room.getRoomEntrance(), addGroupPathToo);
        }
    }

    public void addAsOutGoingPaths(List<StairWaypoint> destinations, bool addGroupPathToo)
    {
        foreach (Destination stairWaypoint in destinations)
        {
            addAsOutGoingPath(stairWaypoint, addGroupPathToo);
        }
    }

    public bool addAsOutGoingPath(Destination destination, bool addGroupPathToo)
    {
        NavMeshQueryFilter navArea = new NavMeshQueryFilter();
        // Agent type 0 is used for single actors.
        navArea.areaMask = NavMesh.AllAreas;
        navArea.agentTypeID = 0;
        Vector3 endPos = destination.getPos();
        if (destination.randomizeLocation)
        {
            // The random offset is drawn once at caching time, so every cached path to this
            // destination ends at that same spot.
            Vector2 vrand = destination.randomCircleRadius * Random.insideUnitCircle;
            endPos += new Vector3(vrand.x, 0, vrand.y);
        }

        NavMeshPath path = new NavMeshPath();
        if (!NavMesh.CalculatePath(getPos(), endPos, navArea, path))
        {
            return false;
        }
        path = modifyPath(path);
        // Dictionary.Add throws if this destination is already cached, so each pair may be cached
        // only once.
        outGoingPaths.Add(destination, path);

        if (!addGroupPathToo)
        {
            return true;
        }
        //the agent is different to actors thus, has to be cached seperately
        navArea.agentTypeID = RoomManager.instance.spawnPoints[0].groupPrefab.navMeshAgent.agentTypeID;
        NavMeshPath groupPath = new NavMeshPath();
        if (!NavMesh.CalculatePath(getPos(), endPos, navArea, groupPath))
        {
            // A failed group path still leaves the single-actor path stored.
            return false;
        }
        groupPath = modifyPath(groupPath);
        outGoingGroupPaths.Add(destination, groupPath);
        return true;
    }

    /*
        In typical cases, the path between destinations is only calculated once.
        However, if an actor gets damaged, changes it's affiliation, e.g. new seat
        these cached paths can't be used anymore.
        Therefore this function is used to complete a new path, identified
        by the start and end points.
     */
    internal void addNewPath(Destination movingTowards, NavMeshPath currentPath)
    {
        // Only the group dictionary is filled. An existing entry is kept.
        if (!outGoingGroupPaths.ContainsKey(movingTowards))
        {
            outGoingGroupPaths.Add(movingTowards, currentPath);
        }
    }
    
    private NavMeshPath modifyPath(NavMeshPath path)
    {
        path = modifyPathWithPullers(path);
        if (randomizeLocation)
        {
            path.corners[0] = path.corners[1];
        }
        return path;
    }

    // This function modifies the paths steering the actors
    // based on their affiliation.
    private NavMeshPath modifyPathWithPullers(NavMeshPath path)
    {
        //Gets the floor of the path
        var pullers = RoomManager.instance.getPathPullersOnFloor(floor);
        
        //the pull effect has a random quality to it, as
        //if the door to the room is slightly open and the actor/group
        //might end up pathing through it.
        float r = Random.Range(0, 100) / 100f;
        
        //apply pulling effect if local position is in range.
        //NOTICE: ignores first and last corner (start and end location)
        for (int i = 1; i < path.corners.Length - 1; i++)
        {   
            for(int pulleri = 0; pulleri < pullers.Count; pulleri++)
            {   
                PathInfluencer p = pullers[pulleri];
                if (p.isInRange(path.corners[i]))
                {
                    path.corners[i] = p.movePoint(path.corners[i], r);
                }
            }
        }
        return path;
    }

    public NavMeshPath getPathTo(Destination d)
    {
        return getFromPaths(outGoingPaths, d);
    }

    public NavMeshPath getGroupPathTo(Destination d)
    {
        return getFromPaths(outGoingGroupPaths, d);
    }

    private NavMeshPath getFromPaths(Dictionary<Destination, NavMeshPath> paths, Destination d)
    {
        if (d == null)
        {
            // A null destination falls back to a random despawn on this floor.
            d = RoomManager.instance.GetRandomRemoveRoomOnFloor(floor);
        }
        if (paths.ContainsKey(d) || paths == null)
        {
            return paths[d];
        }

        return null;
    }

    public virtual Vector3 getPos()
    {
        return transform.position;
    }

    public virtual void onReached(Actor actor)
    {
        actor.goToNextDestination(false);
    }

    //returns a path to the given destination from this one
    public ActorPath getPathToB(Destination B)
    {
        //starts to make a new path from this destination
        ActorPath path = new ActorPath();
        // No seat (a full room): like a null destination in getFromPaths, a despawn on this floor.
        if (B == null)
        {
            B = RoomManager.instance.GetRandomRemoveRoomOnFloor(floor);
        }

        //add waypoints if necessary and the endpoint for the path
        AddPathStart(path);
        // A stair waypoint is inserted only when the start and end floors differ.
        if (path.getEndDestination().floor != B.floor)
        {
            path.addWaypointToPath(RoomManager.instance.getStairWaypointBetweenAB(path.getEndDestination(), B));
        }
        B.AddPathEnd(path);
        return path;
    }

    //typically actors add a new path to the given destination, however if this is the actual destination
    //In child classes which are not allowed to be the actual destination, the path calculation is stopped
    //here.
    public virtual ActorPath AddPathEnd(ActorPath path)
    {
        // Only subclasses that override this may end a path.
        throw new System.Exception(this + " Can't be a path endpoint!");
    }

    //actors are supposed to start their paths from the endpoint, thus in a default situation, the endpoint
    //is the destination itself. In some destinations the children do not be the first thing on the path.
    public virtual ActorPath AddPathStart(ActorPath path)
    {
        path.addWaypointToPath(this);
        return path;
    }

    //draws red lines between the destination and its outgoing paths and blue lines to the group paths
    public void drawNavmeshPaths()
    {
        foreach (Destination d1 in outGoingPaths.Keys)
        {
            NavMeshPath path = outGoingPaths[d1];
            drawNavmeshPath(path, Color.red);
        }

        foreach (Destination d1 in outGoingGroupPaths.Keys)
        {
            NavMeshPath path = outGoingGroupPaths[d1];
            drawNavmeshPath(path, Color.blue);
        }
    }

    public void drawNavmeshPath(NavMeshPath path, Color col)
    {
        for (int i = 0; i < path.corners.Length - 1; i++)
        {
            Debug.DrawLine(path.corners[i], path.corners[i + 1], col);
        }
    }
}
