using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Passes actors through its door, waiting until the door has had time to open. On an
/// outside-to-outside route it also gathers leaving actors into groups headed for the same next
/// waypoint.
/// </summary>
public class DoorWaypoint : Destination
{
    public float doorOpenTime = 0.5f;
    public DoorOpen door = null;
    public DoorOpen mainDoor = null;
    public bool pathsCached = false;
    private Dictionary<Transform, Coroutine> groupCoroutines;
    private Dictionary<Transform, ActorGroup> groupsInMaking;
    private int[] groupSizes;
    public float groupFormTime;
    public float actorsLeaving = 0;

    // Actors spawn this door, which needs to retrieve the spawn afterwards
    private Spawnpoint spawn;

    private void Start()
    {
        spawn = GameObject.FindWithTag("Respawn").GetComponent<Spawnpoint>();
        // Six of the nine entries are 1, so two thirds of leaving actors walk alone; sizes 2, 3
        // and 4 each come up one time in nine.
        groupSizes = new int[] {1, 1, 1, 1, 1, 1, 2, 3, 4};
        groupCoroutines = new Dictionary<Transform, Coroutine>();
        groupsInMaking = new Dictionary<Transform, ActorGroup>();

        // Zero counts as unset and falls back to 3 seconds.
        if (groupFormTime == 0)
            groupFormTime = 3f;

        if (door == null)
            door = GetComponentInParent<DoorOpen>();
    }

    // this override looks different because the door waypoint is connected to the main door, the door to
    // the first floor
    public override void onReached(Actor actor)
    {
        if (mainDoor != null)
            actor.changeLayer("FirstFloor");

        // Null means the actor did not come from a RoomWaypoint.
        var fromRoom = actor.getPath().lastLocation.GetComponent<RoomWaypoint>();

        // Open the door only if the previous waypoint has no door (meaning this is the outside door)
        if (fromRoom == null && door != null || mainDoor != null)
        {
            ActorGroup group = actor.GetComponent<ActorGroup>();
            if (group != null && mainDoor == null)
            {
                // Dissolve group since it's just a group for navigation
                // and the actors might have to take different directions now
                var listActors = group.dissolve(false);
                for(int i = 0;i < listActors.Count;i++){
                    dealWithTheDoor(listActors[i]);
                }   
            }
            else
                dealWithTheDoor(actor);
        }
        else // From outside to outside
        {
            // When this reaches zero, no new group is started and a forming group is closed at
            // once.
            actorsLeaving--;
            actor.updatePath();
            var nextDest = actor.getPath().movingTowards.transform;
            // The integer Range excludes its upper bound, giving an index from 0 to 8.
            var sizeIndex = Random.Range(0, groupSizes.Length);
            var size = groupSizes[sizeIndex];
            ActorGroup theGroup;

            // Wait for other group members
            if (groupsInMaking.ContainsKey(nextDest))
            {
                theGroup = groupsInMaking[nextDest];
                if (theGroup.addActor(actor))
                {
                    // add actor to the group
                    if (theGroup.isFull() || actorsLeaving == 0)
                    {
                        if (groupCoroutines.ContainsKey(nextDest))
                        {
                            StopCoroutine(groupCoroutines[nextDest]);
                            groupCoroutines.Remove(nextDest);
                            groupsInMaking.Remove(nextDest);
                            finalizeGroup(theGroup);
                        }
                    }
                    else
                    {
                        // Spread groupmembers
                        theGroup.navMeshAgent.radius = 0.05f;
                    }
                }
                else
                {
                    // Cannot add actor, so continue
                    actor.goToNextDestination(true);
                }
            }
            else if (size != 1 && actorsLeaving != 0)
            {
                // Create group
                theGroup = spawn.createEmptyActorGroup(size);
                // The group agent starts at this waypoint so members set off together.
                theGroup.navMeshAgent.Warp(transform.position);
                theGroup.addActor(actor);
                theGroup.navMeshAgent.radius = 0.05f;
                groupsInMaking.Add(nextDest, theGroup);
                groupCoroutines.Add(nextDest, StartCoroutine(waitForOtherGroupMembers(theGroup)));
            }
            else
            {
                actor.goToNextDestination(true);
            }
        }
    }

    /// <summary>
    /// Timeout: after groupFormTime the group leaves with whoever has joined.
    /// </summary>
    IEnumerator waitForOtherGroupMembers(ActorGroup group)
    {
        yield return new WaitForSeconds(groupFormTime);
        finalizeGroup(group);
    }

    void finalizeGroup(ActorGroup group)
    {
        // An empty group goes back to the pool without moving.
        if (group == null || group.actors.Count == 0)
        {
            ActorPool.instance.returnGroupToThePool(group);
            return;
        }

        // The key is taken from the first member's next waypoint, matching the key it was stored
        // under. Clearing both entries lets the next leaver start a new group.
        var nextDest = group.actors[0].getPath().movingTowards.transform;
        if (groupCoroutines.ContainsKey(nextDest))
            groupCoroutines.Remove(nextDest);
        if (groupsInMaking.ContainsKey(nextDest))
            groupsInMaking.Remove(nextDest);

        // A group of one is dissolved so the actor walks on by itself.
        if (group.actors.Count == 1)
        {
            Actor rmActor = group.actors[0];
            group.removeActor(rmActor, false, true);
            rmActor.goToNextDestination(true);
        }
        else
            group.goToNextDestination(true);
    }

    // the next part was added because each type of waypoint has its own wayPoint
    // class so the door script does not work statically, so it is set here dynamically
    protected void dealWithTheDoor(Actor actor)
    {
        if (mainDoor != null)
            mainDoor.openTheDoor();

        if (door == null)
        {
            base.onReached(actor);
            return;
        }

        door.openTheDoor();

        // Remaining wait is the open time minus time since opening. Example: opened at 10.0,
        // doorOpenTime 0.5, now 10.2 gives a 0.3 s wait. Negative means already open, and the wait
        // is capped at 1 s.
        var timeUntilDoorIsOpen = (door.doorOpenedAt - Time.time) + doorOpenTime;
        if (timeUntilDoorIsOpen < 0)
        {
            base.onReached(actor);
            return;
        }

        if (timeUntilDoorIsOpen > 1)
            timeUntilDoorIsOpen = 1f;

        // Wait for the door to open
        StartCoroutine(callSuperClassOnReached(actor, timeUntilDoorIsOpen));
    }

    IEnumerator callSuperClassOnReached(Actor actor, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        base.onReached(actor);
    }
}
