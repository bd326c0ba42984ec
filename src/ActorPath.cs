using System.Collections.Generic;

/// <summary>
/// The waypoints an actor walks, in order. movingTowards is where the actor stands or is heading;
/// advancing moves it into lastLocation and takes the next waypoint, null when none is left.
/// </summary>
public class ActorPath
{
    private Queue<Destination> waypoints = new Queue<Destination>();
    private Destination endDestination;
    public Destination movingTowards;
    public Destination lastLocation;

    public ActorPath()
    {
    }

    public ActorPath(Destination start)
    {
        addWaypointToPath(start);
    }

    public void addWaypointToPath(Destination destination)
    {
        // The first waypoint added is where the path starts.
        if (movingTowards == null && lastLocation == null)
        {
            movingTowards = destination;
        }
        else
        {
            waypoints.Enqueue(destination);
        }
        endDestination = destination;
    }

    public Destination getEndDestination()
    {
        return endDestination;
    }

    public void moveToNextWaypoint()
    {
        lastLocation = movingTowards;
        movingTowards = waypoints.Count > 0 ? waypoints.Dequeue() : null;
    }
}
