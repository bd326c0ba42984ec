/*
 * Moves several actors as one navigation agent. addActor parents each member under the group and
 * turns its own agent off, while removeActor and dissolve hand members back to the pool's parent
 * with their agents on. The group's path is read from its first member, but updatePath advances
 * every member's path, so all members stay on the same waypoint. Group paths are cached on the
 * starting destination apart from single-actor paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Actors walking as one agent: the members are its children with their own agents off. Its path is the
/// first member's path, and advancing it advances every member's.
/// </summary>
public class ActorGroup : Actor
{
    public List<Actor> actors = new List<Actor>();
    public int maxSize;

    public bool isFull()
    {
        // With maxSize zero or less the group always counts as full, so addActor refuses every
        // actor.
        return actors.Count >= maxSize;
    }

    public bool addActor(Actor actor)
    {
        if (isFull())
        {
            return false;
        }
        // Clearing walkingTo and disabling the agent keep the member's own Update from firing
        // onReached while the group carries it.
        actor.walkingTo = null;
        actor.navMeshAgent.ResetPath();
        actor.navMeshAgent.enabled = false;
        actor.transform.parent = transform;
        actors.Add(actor);
        return true;
    }

    // The actor stays where it stands, back under the pool's parent with its own agent on.
    public void removeActor(Actor actor, bool walkOn, bool returnIfEmpty)
    {
        if (!actors.Remove(actor))
        {
            return;
        }
        actor.transform.parent = ActorPool.instance.actorParent;
        actor.navMeshAgent.enabled = true;
        // Warp re-seats the re-enabled agent at the spot the group brought the member to.
        actor.navMeshAgent.Warp(actor.transform.position);
        if (walkOn)
        {
            // Passing false makes the member advance its own path one waypoint before walking on.
            actor.goToNextDestination(false);
        }
        if (returnIfEmpty && actors.Count == 0)
        {
            ActorPool.instance.returnGroupToThePool(this);
        }
    }

    public List<Actor> dissolve(bool walkOn)
    {
        // The copy is iterated because removeActor shrinks actors; returnIfEmpty is false so the
        // group goes back to the pool only once, below.
        List<Actor> members = new List<Actor>(actors);
        foreach (Actor actor in members)
        {
            removeActor(actor, walkOn, false);
        }
        ActorPool.instance.returnGroupToThePool(this);
        return members;
    }

    public override ActorPath getPath()
    {
        return actors.Count > 0 ? actors[0].getPath() : null;
    }

    public override void updatePath()
    {
        foreach (Actor actor in actors)
        {
            actor.updatePath();
        }
    }

    protected override NavMeshPath findPath(Destination from, Destination to)
    {
        NavMeshPath cached = from != null ? from.getGroupPathTo(to) : null;
        if (cached == null)
        {
            // A freshly calculated path is stored on the start destination for later group walks;
            // with no start it is not cached.
            cached = calculatePath(to);
            if (from != null)
            {
                from.addNewPath(to, cached);
            }
        }
        return cached;
    }

    public override void changeLayer(string layerName)
    {
        base.changeLayer(layerName);
        foreach (Actor actor in actors)
        {
            actor.changeLayer(layerName);
        }
    }
}
