using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Spot where an educator stands through a lecture, then leaves for a random despawn point.
/// </summary>
public class EducatorSeat : Destination
{
    Animation anim;
    public Actor educator;
    public bool actorHasSatDown;
    public Room room;
    private float subjectStartTime;

    void Start()
    {
        room = GetComponentInParent<Room>();
    }

    //turns the Actor out of the EducatorSeat.
    public void LeaveClass(ActorPath destinationToGo)
    {
        anim = gameObject.GetComponent<Animation>();
        anim.Play("LeaveEducator");
        //enables the Actor script
        educator.enabled = true;
        actorHasSatDown = false;
        //assigns the new destination to the Actor.
        educator.setPath(destinationToGo);
        educator.goToNextDestination(false);
        // Cleared so the seat can take the next educator.
        educator = null;
    }

    //triggered onReached from the Actor
    //Device an Animation for the Educator
    public override void onReached(Actor actor)
    {
        Debug.Log("Reached edSeat");
        anim = gameObject.GetComponent<Animation>();
        // Integer Range excludes the upper bound, so each of the three animations can be picked.
        String[] animationSelection = new String[] { "EducatorStandingAnimation", "EducatorStandingAnimation2", "EducatorStandingAnimation3" };
        anim.Play(animationSelection[Random.Range(0, animationSelection.Length)]);
        educator = actor;
        //disables the Actor component of educator.
        educator.enabled = false;
        actorHasSatDown = true;
        //The EducatorSeat starts subject.
        subjectStartTime = Time.time;
        // Started by name, so this string must match the coroutine's method name.
        StartCoroutine("SubjectDuration");
    }

    //appends the waypoints to the path of an Actor after reaching the EducatorSeat.
    public override ActorPath AddPathEnd(ActorPath path)
    {
        //checks if the Room has a doorWayPoint associated.
        if (room.doorWayPoint != null)
            //if so, adds the doorWayPoint waypoint to the path.
            path.addWaypointToPath(room.doorWayPoint);
        //adds the roomWayPoint)waypoint to the path.
        path.addWaypointToPath(room.roomWayPoint);
        //adds itself to the path.
        path.addWaypointToPath(this);
        // Approach order is room door (if any), room waypoint, then this seat.
        return path;
    }

    //adds the waypoints to the path of an Actor.
    public override ActorPath AddPathStart(ActorPath path)
    {
        //adds itself to the path.
        path.addWaypointToPath(this);
        //adds the remaining destinataions to the path through the roomWayPoint.
        return room.roomWayPoint.AddPathStart(path);
    }

    //after the subject has taking place for some time, 
    IEnumerator SubjectDuration()
    {
        //loops to check if the time equals the subject duration.
        while (Time.time < subjectStartTime + 5400)
        {
            // Polls once a second until 5400 s of game time have passed since arrival, so leaving
            // can be up to a second late.
            yield return new WaitForSeconds(1f);
        }
        //assigns for the Actor sitting to a random Despawn destination.
        ActorPath remove = getPathToB(RoomManager.instance.getRandomDespawn());
        LeaveClass(remove);
    }
}
