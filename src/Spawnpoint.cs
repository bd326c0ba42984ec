/*
 * Spawns pooled actors and actor groups at this point and starts paths here. spawnActorGroup fills
 * a new group, books a room seat and a path for each member, then sends the whole group off.
 */
using UnityEngine;
using UnityEngine.AI;

public class Spawnpoint : Destination
{
    public ActorGroup groupPrefab;
    public DoorWaypoint door;

    public Actor spawnActor()
    {
        Actor actor = ActorPool.instance.instantiateActor(transform.position, Quaternion.identity);
        // New actors start on the OutsideActor layer.
        actor.changeLayer("OutsideActor");
        return actor;
    }

    public ActorGroup spawnActorGroup(int n, Room room)
    {
        var group = createEmptyActorGroup(n);
        for (int i = 0; i < n; i++)
        {
            var actor = spawnActor();
            // Warp places the agent on the spawn point directly instead of pathing to it.
            actor.navMeshAgent.Warp(transform.position);
            group.addActor(actor);
            // Book a seat in front of each actor
            Seat seat = room.setSeatForActor(actor);
            ActorPath path = getPathToB(seat);

            // Set their path to wait at the door
            actor.setPath(path);
        }
        // The group moves as one unit, while each member already holds its own path to its seat.
        group.navMeshAgent.Warp(transform.position);
        group.goToNextDestination(false);
        return group;
    }

    public ActorGroup createEmptyActorGroup(int size)
    {
        var group = ActorPool.instance.instantiateGroup(transform.position, Quaternion.identity);
        group.maxSize = size;
        group.transform.parent = ActorPool.instance.actorParent;
        return group;
    }

    public override ActorPath AddPathStart(ActorPath path)
    {
        // Paths from here always begin with this spawn point followed by its door waypoint.
        path.addWaypointToPath(this);
        path.addWaypointToPath(door);
        return path;
    }
}
