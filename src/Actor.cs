using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A person walking its ActorPath: the agent walks from lastLocation to movingTowards along the cached
/// path, and movingTowards is told once when the agent gets there.
/// </summary>
public class Actor : MonoBehaviour
{
    public NavMeshAgent navMeshAgent;
    private ActorPath path;
    internal Destination walkingTo;

    public virtual ActorPath getPath()
    {
        return path;
    }

    public void setPath(ActorPath newPath)
    {
        path = newPath;
    }

    public virtual void updatePath()
    {
        path.moveToNextWaypoint();
    }

    public void goToNextDestination(bool pathUpdated)
    {
        // A disabled actor (an educator standing at the front) stays where it is.
        if (!enabled)
        {
            return;
        }
        if (!pathUpdated)
        {
            updatePath();
        }
        walkingTo = null;
        ActorPath current = getPath();
        if (current.movingTowards == null)
        {
            return;
        }
        navMeshAgent.SetPath(findPath(current.lastLocation, current.movingTowards));
        walkingTo = current.movingTowards;
    }

    protected virtual NavMeshPath findPath(Destination from, Destination to)
    {
        NavMeshPath cached = from != null ? from.getPathTo(to) : null;
        return cached != null ? cached : calculatePath(to);
    }

    protected NavMeshPath calculatePath(Destination to)
    {
        NavMeshQueryFilter filter = new NavMeshQueryFilter();
        filter.areaMask = NavMesh.AllAreas;
        filter.agentTypeID = navMeshAgent.agentTypeID;
        NavMeshPath navPath = new NavMeshPath();
        NavMesh.CalculatePath(transform.position, to.getPos(), filter, navPath);
        return navPath;
    }

    void Update()
    {
        if (walkingTo != null && navMeshAgent.enabled && !navMeshAgent.pathPending
            && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
        {
            Destination reached = walkingTo;
            walkingTo = null;
            reached.onReached(this);
        }
    }

    public virtual void changeLayer(string layerName)
    {
        gameObject.layer = LayerMask.NameToLayer(layerName);
    }

    // At a stair: the layer of the floor the actor now walks to.
    public void changeLayer()
    {
        Destination towards = getPath().movingTowards != null ? getPath().movingTowards : getPath().lastLocation;
        changeLayer(towards.floor == 2 ? "SecondFloor" : "FirstFloor");
    }

    public void restartAnimation()
    {
        GetComponent<Animator>().Rebind();
    }
}
