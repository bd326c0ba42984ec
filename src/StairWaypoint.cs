/*
 * Handles arrival as usual, then changes the actor's layer.
 */
using UnityEngine;

public class StairWaypoint : Destination
{
    public override void onReached(Actor actor)
    {
        base.onReached(actor);
        actor.changeLayer();
    }
}
