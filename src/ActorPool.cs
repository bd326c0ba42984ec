/*
 * Keeps a single ActorPool in instance; a second pool destroys its own GameObject in Awake. Taking
 * an actor or group pops a returned one and reactivates it, or instantiates the prefab under
 * actorParent. Either way the agent is warped to the requested position. Returning runs putAway,
 * which clears walkingTo and the agent's path, reparents and deactivates, then pushes the object
 * on its stack. A group returns each member first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out actors and groups from its prefabs under actorParent, reusing returned ones. A returned
/// actor or group is inactive until it is taken again.
/// </summary>
public class ActorPool : MonoBehaviour
{
    public static ActorPool instance = null;
    public Actor actorPrefab;
    public ActorGroup groupPrefab;
    public Transform actorParent;
    /// <summary>
    /// Stacks, so the most recently returned actor is the first reused.
    /// </summary>
    private Stack<Actor> freeActors = new Stack<Actor>();
    private Stack<ActorGroup> freeGroups = new Stack<ActorGroup>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public Actor instantiateActor(Vector3 position, Quaternion rotation)
    {
        return take(freeActors, actorPrefab, position, rotation);
    }

    public ActorGroup instantiateGroup(Vector3 position, Quaternion rotation)
    {
        return take(freeGroups, groupPrefab, position, rotation);
    }

    private T take<T>(Stack<T> pool, T prefab, Vector3 position, Quaternion rotation) where T : Actor
    {
        T actor;
        if (pool.Count > 0)
        {
            actor = pool.Pop();
            // Only rotation is set here; the position comes from the Warp below, which moves the
            // agent itself.
            actor.transform.rotation = rotation;
            actor.gameObject.SetActive(true);
        }
        else
        {
            actor = Instantiate(prefab, position, rotation);
            actor.transform.parent = actorParent;
        }
        actor.navMeshAgent.Warp(position);
        return actor;
    }

    public void returnActorToThePool(Actor actor)
    {
        // A second return of the same actor is ignored, so it cannot sit on the stack twice and be
        // handed out to two callers.
        if (freeActors.Contains(actor))
        {
            return;
        }
        putAway(actor);
        freeActors.Push(actor);
    }

    // A group comes back with its members, who go back to the pool too.
    public void returnGroupToThePool(ActorGroup group)
    {
        if (freeGroups.Contains(group))
        {
            return;
        }
        foreach (Actor actor in group.actors)
        {
            // Enabled before putAway, which calls ResetPath, so each member is stored with its
            // agent on.
            actor.navMeshAgent.enabled = true;
            returnActorToThePool(actor);
        }
        // Cleared so a reused group starts with no members.
        group.actors.Clear();
        putAway(group);
        freeGroups.Push(group);
    }

    private void putAway(Actor actor)
    {
        actor.walkingTo = null;
        actor.navMeshAgent.ResetPath();
        actor.transform.parent = actorParent;
        actor.gameObject.SetActive(false);
    }
}
