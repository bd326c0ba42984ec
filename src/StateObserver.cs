/*
 * Subscribes to the parent's "state" category when constructed, then parses each message as JSON
 * and hands every top-level child, re-serialized to text, to the parent's ProcessContent.
 */
using SimpleJSON;
using UnityEngine;

public class StateObserver: IObserver
{
    private AsyncClient _parent;
    
    public StateObserver(AsyncClient parent)
    {
        _parent = parent;
        _parent.Subject.Attach("state", this);
    }

    public void Notify(string message)
    {
        var json = JSON.Parse(message);
        foreach (var pack in json)
        {
            Debug.Log(pack.Value.ToString());
            _parent.ProcessContent(pack.Value.ToString());
        }
    }
}
