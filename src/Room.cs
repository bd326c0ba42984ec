using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
    public string number;
    public Queue<Seat> freeSeats;
    private HashSet<Seat> takenSeats;
    public EducatorSeat educatorSeat;
    public DoorWaypoint doorWayPoint; //when student meets an open door
    public RoomWaypoint roomWayPoint; //the point here from outside space (with collider)
    public Assets.Scripts.CeilingLight Light { get; set; }

	void Awake()
    {
        // Seats are handed out in the order they sit in the hierarchy. Freed seats go to the back
        // of the queue.
        freeSeats = new Queue<Seat>(GetComponentsInChildren<Seat>());
        takenSeats = new HashSet<Seat>();
        educatorSeat = GetComponentInChildren<EducatorSeat>();
        number = gameObject.name;
        Light = GetComponentInChildren<Assets.Scripts.CeilingLight>();
        if (Light)
        { 
            Light.TurnOff();
        }

        DoorOpen d = GetComponentInChildren<DoorOpen>();
        if (d != null)
        {
            doorWayPoint = d.GetComponentInChildren<DoorWaypoint>();
        }
        roomWayPoint = GetComponentInChildren<RoomWaypoint>();
    }
    
    public bool hasAnyFreeSeats()
    {
        return freeSeats.Count!=0;
    }
    
    /// <summary>
    /// Returns null when the room is full; a path to a null seat leads to a despawn instead.
    /// </summary>
    public Seat setSeatForActor(Actor a)
    {
        Seat seat = getFreeSeat();
        if (seat != null)
        {
            seat.bookSeatForActor(a);
            takenSeats.Add(seat);
        }
       
        return seat;
    }
    
    /// <summary>
    /// Dequeueing removes the seat from the free pool. Only setSeatFree returns it.
    /// </summary>
    private Seat getFreeSeat()
    {
        if (hasAnyFreeSeats())
        {
            return freeSeats.Dequeue();
        }
        return null;
    }

    /*
        Removes #amount actors from the room, rooms first try to remove actors that
        are not yet sitting down, and then starts removing actors from their seats.
        If there's not enough actors in the room, the extra amount is removed from
        other rooms. Refer to removeStudentsFromRoom();
     */
    public void removeStudentsFromRoom(int amount, Destination destination)
    {
        // The sign is ignored; only the magnitude counts.
        if(amount < 0)
        {
            amount = -amount;
        }

        //Remove students that are moving to their seats
        int total = removeStudentsThatAreMovingToRoom(amount, destination);
        
        //if hasn't managed to remove all the students
        removeStudentInRoom(amount - total, destination);

    }

    /*
        Gets the actors that are moving to their seats in the room, and removes
        them to the given destination. The rest of the path is re-determined,
        therefore actors might actually end up in another room.
     */ 
    private int removeStudentsThatAreMovingToRoom(int amount, Destination destination)
    {
        //Go through all the seats were an actor is moving towards and remove them
        int i = 0;
        // Snapshot list, because setSeatFree changes takenSeats while the loop runs.
        List<Seat> movingTowardsSeats = getAllSeatsWhereActorsAreMoving();
        // i also counts skipped empty or inactive seats, so the returned total can exceed the
        // actors actually moved.
        for (; i < amount; i++)
        {
            if (movingTowardsSeats.Count <= i)
            {
                break;
            }
            Seat seat = movingTowardsSeats[i];
            
            // Skipped seats stay booked; they are not freed here.
            if (seat.actor == null || !seat.actor.gameObject.activeSelf)
            {
                continue;
            }

            //If actor belongs to a group then remove him from the group
            ActorGroup actorGroup = seat.actor.GetComponentInParent<ActorGroup>();
            if (actorGroup != null)
            {
                actorGroup.removeActor(seat.actor, false, true);
            }

            //Create a new path to actor
            ActorPath newPath;
            Destination startingDestination = null;
            // The new path starts where the actor was heading, else where it last was, else from
            // the seat itself.
            if (seat.actor.getPath() != null )
            {
                 startingDestination = seat.actor.getPath().movingTowards;   
            }
            if (seat.actor.getPath() != null && startingDestination == null)
            {
                 startingDestination = seat.actor.getPath().lastLocation;
            }
            if (startingDestination == null)
            {
                startingDestination = seat;
            }
           
            // A destination tagged "Remove" sends the actor to a despawn instead of booking a seat
            // in the destination room.
            if (destination.gameObject.tag != "Remove")
            {
                newPath = startingDestination.getPathToB(destination.GetComponentInParent<Room>().setSeatForActor(seat.actor));
            }
            else
            {
                newPath = startingDestination.getPathToB(RoomManager.instance.getRandomDespawn());
            }
            
            // The actor is kept before the seat is cleared, because the seat no longer points to
            // it afterwards.
            Actor tempActor = seat.actor;
            setSeatFree(seat);
            seat.actor = null;
            tempActor.setPath(newPath);
            //path deleted by the actor when reaching a new destination.
            //Function checks if actor is headed towards a seat or is already sitting down.
            tempActor.goToNextDestination(false);
        }
        return i;
    }

    /*
        Gets the actors that are sitting in the room, and removes
        them to the given destination. The rest of the path is re-determined,
        therefore actors might actually end up in another room.
     */ 
    private int removeStudentInRoom(int amount, Destination destination)
    {
        List<Seat> seatsTakenOfStudents = getSeatsWhereStudentsAreSitting();
        // The door is told how many are leaving before any actor starts, even if fewer seats are
        // occupied.
        if (doorWayPoint != null)
        {
            doorWayPoint.actorsLeaving = amount;
        }
        int i = 0;
        for (; i < amount; i++)
        {
            if (seatsTakenOfStudents.Count <= i)
            {
                break;
            }
            
            // Sitting seats are freed by the seat itself in LeaveSeat, not here.
            Seat seat = seatsTakenOfStudents[i];
            ActorPath path;
            if (destination.gameObject.tag != "Remove")
            {
                path = seat.getPathToB(destination.GetComponentInParent<Room>().setSeatForActor(seat.actor));
            }
            else
            {
                path = seat.getPathToB(RoomManager.instance.getRandomDespawn());
            }
            seat.LeaveSeat(path);
            //behavior taken care of in the seat function.
        }
        return i;
    }

    /// <summary>
    /// Room overload targets the room's entrance, which is the door when one exists.
    /// </summary>
    public void removeStudentsFromRoom(int amount,Room destination)
    {
        removeStudentsFromRoom(amount, destination.getRoomEntrance());
    }

    /*
        Funcion that returns a path to a free seat from this room. Used if a new actor
        is spawning in this room, therefore no end point needs to be defined.
        <param name="actor">The actor in question.</param>
    */
    public ActorPath getPathToSeat(Actor actor)
    {
        //if no obtainable path, return null
        if (!hasAnyFreeSeats())
            return null;

        //set up path
        ActorPath path = new ActorPath();

        //if has doorway, add it to path
        if (doorWayPoint != null)
            path.addWaypointToPath(doorWayPoint);

        //add room to path
        path.addWaypointToPath(roomWayPoint);

        //get free seat in room and add to path
        path.addWaypointToPath(setSeatForActor(actor));

        return path;
    }

    // Function returns a path from the specificied seat to this room
    // Act of a student leaving the room
    public ActorPath getPathFromSeatToRoom(Seat s)
    {
        //if the seat no longer belongs to this room
        if (!takenSeats.Contains(s))
            return null;

        //create path
        ActorPath path = new ActorPath(s);

        //add roomWaypoint
        path.addWaypointToPath(roomWayPoint);

        //if room is accessible by a door, then add doorwaypoint too
        if (doorWayPoint != null)
            path.addWaypointToPath(doorWayPoint);

        return path;
    }

    //returns the room's doorwaypoint if accessible by a door, or roomWayPoint if not
    public DoorWaypoint getRoomEntrance()
    {
        // With no door, the room waypoint doubles as the entrance.
        if (doorWayPoint == null)
            return roomWayPoint;

        return doorWayPoint;
    }

    //free's up seat if taken by the actor
    public void setSeatFree(Seat s)
    {
        // The guard keeps a seat from being enqueued twice when freed twice.
        if (takenSeats.Contains(s))
        {
            takenSeats.Remove(s);
            freeSeats.Enqueue(s);
        }
    }

    public int actorsInRoom()
    {
        // Counts actors still walking to their seats as well as seated ones.
        return takenSeats.Count;
    }

    public int numberOfActorsMovingToTheirSeats()
    {
        return getAllSeatsWhereActorsAreMoving().Count;
    }


    public List<Seat> getAllSeatsWhereActorsAreMoving()
    {
        List<Seat> list = new List<Seat>();
        foreach (Seat seat in takenSeats)
        {
            if (seat.isActorMovingTowards)
            {
                list.Add(seat);
            }
        }
        return list;
    }

    public List<Seat> getSeatsWhereStudentsAreSitting()
    {
        List<Seat> list = new List<Seat>();
        foreach (Seat seat in takenSeats)
        {
            if (!seat.isActorMovingTowards)
            {
                list.Add(seat);
            }
        }
        return list;
    }
    
    /*
    Run from room manager.
    Creates a roomwaypoint object in the room.
    */
    public void createRoomWaypoint()
    {
        // The waypoint is placed at the room's origin and parented to it.
        GameObject roomWayPoint = new GameObject();
        roomWayPoint.transform.parent = transform;
        roomWayPoint.transform.position = transform.position;

        //add the compenent and access it
        roomWayPoint.AddComponent<RoomWaypoint>();
        this.roomWayPoint = roomWayPoint.GetComponent<RoomWaypoint>();
    }

   
    public void addAsOutGoingPath(Room other)
    {
        // A room is never linked to itself.
        if (this != other)
        {
            getRoomEntrance().addAsOutGoingPath(other.getRoomEntrance(), true);
        }
    }
   
    public void addAsOutGoingPaths(List<Destination> destination, bool addGroupPathToo)
    {
        getRoomEntrance().addAsOutGoingPaths(destination, addGroupPathToo);
    }

    public void addAsOutGoingPaths(List<Despawn> destination)
    {
        getRoomEntrance().addAsOutGoingPaths(destination, true);
    }

    public void addAsOutGoingPaths(List<StairWaypoint> destination)
    {
        getRoomEntrance().addAsOutGoingPaths(destination, true);
    }

    public void addSeatsAsOutGoingPaths()
    {
        // Only seats free at this moment get cached paths, so this must run before any seat is
        // booked.
        roomWayPoint.addSeatsAsOutGoingPaths(freeSeats.ToArray());
    }
    
    /*
        connect the door to the room with a path,
        if working properly, doesn't have to be refreshed,
        unless navmesh changes.
    */
    public void addWaypointsBetweenRoomAndDoor()
    {
        if (roomWayPoint != null && doorWayPoint != null)
        {
            // Both directions are cached, single-actor paths only, with no group paths.
            roomWayPoint.addAsOutGoingPath(doorWayPoint, false);
            doorWayPoint.addAsOutGoingPath(roomWayPoint, false);
        }
    }

    public bool isEducatorComing()
    {
        // True only while an educator is assigned but has not yet sat down.
        return educatorSeat != null && educatorSeat.educator != null && educatorSeat.actorHasSatDown == false;
    }
}
