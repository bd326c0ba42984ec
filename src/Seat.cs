/*
 * A seat destination that hides an arriving actor and lets the seat's own Animator show someone
 * sitting, then later sends the actor back out on a new path. An actor is booked with
 * bookSeatForActor, seated in onReached, released by LeaveSeat, and reactivated by reEnableActor
 * after a delay. Paths to and from the seat run through the room's door waypoint and room
 * waypoint.
 */
using UnityEngine;
using UnityEngine.AI;

public class Seat : Destination
{
    Animator anim;
    public Actor actor;
    /// <summary>
    /// Set while a booked actor is walking here, and cleared on arrival and in Start.
    /// </summary>
    public bool isActorMovingTowards = false;
    /// <summary>
    /// Vertical offset that getPos adds to the mesh position, used only for lecture seats.
    /// </summary>
    public float yDelta;
    public bool isLectureSeat = false;
    ChanceToEmote emote = null;
    public Room room;
    /// <summary>
    /// First child tagged Player, or null; it is shown while someone sits and hidden again in
    /// reEnableActor.
    /// </summary>
    GameObject actorOnTheSeat = null;

    void Start()
    {
        isActorMovingTowards = false;
        anim = GetComponent<Animator>();
        room = GetComponentInParent<Room>();
        emote = GetComponent<ChanceToEmote>();
        if (emote != null)
            emote.enabled = false;
        foreach (Transform child in this.transform)
        {
            if (child.gameObject.tag == "Player")
            {
                actorOnTheSeat = child.gameObject;
                break;
            }
        }
    }

    public override Vector3 getPos()
    {
        if (isLectureSeat)
            return GetComponentInChildren<MeshRenderer>().transform.position + new Vector3(0f, yDelta, 0f);

        return transform.position;
    }

    public void LeaveSeat(ActorPath path)
    {
        anim.SetTrigger("Leave");
        // Clearing a pending Sit trigger stops the sitting animation from replaying after Leave.
        anim.ResetTrigger("Sit");
        room.setSeatFree(this);
        // The length read here is that of the state playing right now, which may not yet be the
        // leave animation.
        AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);

        if (emote != null)
            emote.enabled = false;

        // With no booked actor the seat is still freed and animated, but no actor is brought back.
        if (actor == null)
            return;

        // The actor reappears after twice the state length, and the path is set right away, so it
        // is ready when reEnableActor calls goToNextDestination.
        Invoke("reEnableActor", state.length * 2f);
        actor.setPath(path);
    }

    public void reEnableActor()
    {
        if (actor == null)
            return;

        actor.gameObject.SetActive(true);
        actor.restartAnimation();
        actor.goToNextDestination(false);
        // With actor cleared, any later call to reEnableActor returns at once.
        actor = null;

        if (actorOnTheSeat != null)
            actorOnTheSeat.gameObject.SetActive(false);
    }

    public override void onReached(Actor actor)
    {
        if (actorOnTheSeat != null)
            actorOnTheSeat.gameObject.SetActive(true);

        isActorMovingTowards = false;
        anim.ResetTrigger("Leave");
        anim.SetTrigger("Sit");
        // The walking actor is deactivated, and the seat's animation stands in for it until
        // reEnableActor.
        actor.gameObject.SetActive(false);
        if (emote != null)
            emote.enabled = true;
    }

    /// <summary>
    /// Builds the approach from outside: the door waypoint if there is one, then the room waypoint,
    /// then this seat.
    /// </summary>
    public override ActorPath AddPathEnd(ActorPath path)
    {
        if (room.doorWayPoint != null)
            path.addWaypointToPath(room.doorWayPoint);
        path.addWaypointToPath(room.roomWayPoint);
        path.addWaypointToPath(this);
        return path;
    }

    /// <summary>
    /// Reverse order: this seat first, then the room waypoint extends the path outward.
    /// </summary>
    public override ActorPath AddPathStart(ActorPath path)
    {
        path.addWaypointToPath(this);
        return room.roomWayPoint.AddPathStart(path);
    }

    public void bookSeatForActor(Actor a)
    {
        actor = a;
        isActorMovingTowards = true;
    }

    public void drawNavmeshPaths()
    {
        foreach (Destination neighbor in this.outGoingPaths.Keys)
        {
            var path = this.outGoingPaths[neighbor];

            // Draws each cached navmesh path corner to corner, and a path with no corners draws
            // nothing.
            for (var i = 0; i < path.corners.Length - 1; i++)
                Debug.DrawLine(path.corners[i], path.corners[i + 1], Color.blue);
        }
    }
}
