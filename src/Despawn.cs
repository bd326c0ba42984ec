using UnityEngine;

/* 
    Child class of destination, removes the actor or its group on arrival
 */ 
public class Despawn : Destination
{
    public DoorWaypoint door;

    //On arrival the actor/group is sent back to the ObjectPool to wait to respawn
    public override void onReached(Actor actor)
    {
        removeActor(actor);
    }

    public void removeActor(Actor a)
    {
        // An actor in a group returns its whole group to the pool.
        ActorGroup actorGroup = a.GetComponentInParent<ActorGroup>();
        if (actorGroup == null)
        {
            ActorPool.instance.returnActorToThePool(a);
        } else
        {
            ActorPool.instance.returnGroupToThePool(actorGroup);
        }
    }

    // ends the path with the door, if any, and this despawn
    public override ActorPath AddPathEnd(ActorPath path)
    {
        // The door comes before the despawn, so actors pass through it first.
        if (door != null)
            path.addWaypointToPath(door);
        path.addWaypointToPath(this);

        return path;
    }
}
