using UnityEngine;

public class RoomWaypoint : DoorWaypoint
{
    private Room room;

    private void Start()
    {
        init();
    }

    private void init()
    {
        door = transform.parent.GetComponentInChildren<DoorOpen>();
        room = GetComponentInParent<Room>();
    }

    public override void onReached(Actor actor)
    {
        var fromDoor = actor.getPath().lastLocation.GetComponent<DoorWaypoint>();
        // If this is not part of an actual room (just a spawnpoint for the actors) and is
        // the entrance of the room (i.e there is a door to open) then
        if (fromDoor == null && door != null)
        {
            if (room.Light && room.Light.IsOn && room.actorsInRoom() == 0)
                room.Light.TurnOff();

            dealWithTheDoor(actor);
        }
        else // From inside to inside of a room > wait
        {
            if (room.Light && !room.Light.IsOn)
                room.Light.TurnOn();

            actor.goToNextDestination(false);
        }
    }

    public override ActorPath AddPathStart(ActorPath path)
    {
        // When transmitting the path from the spawn, we only need the door in the room, not
        // the door outside to come over here, so we cut it off before we reach this point
        path.addWaypointToPath(this);
        if (room.doorWayPoint != null)
            room.doorWayPoint.AddPathStart(path);
        return path;
    }

    public void addSeatsAsOutGoingPaths(Seat[] seats)
    {
        foreach (var seat in seats)
        {
            addAsOutGoingPath(seat, false);
            seat.addAsOutGoingPath(this, false);
        }
    }

    public void drawNavmeshPathsWithinRoom()
    {
        foreach (var point in outGoingPaths.Keys)
        {
            if (point.GetComponent<Seat>() != null)
            {
                var path = outGoingPaths[point];
                drawNavmeshPath(path, Color.red);
            }
        }
    }
}
