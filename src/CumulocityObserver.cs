/*
 * Subscribes to the "building" topic of the scene's AsyncClient and forwards each JSON entry's
 * human count and name to SpawnBasedOnData.
 */
using System.Collections.Generic;
using System;
using SimpleJSON;
using UnityEngine;

public class CumulocityObserver : IObserver
{
    private CumulocityManager parent;

    public CumulocityObserver(CumulocityManager parent)
    {
        this.parent = parent;
        UnityEngine.Object.FindObjectOfType<AsyncClient>().Subject.Attach("building", this);
        spawner = UnityEngine.Object.FindObjectOfType<SpawnBasedOnData>();
    }
 
    private SpawnBasedOnData spawner;
 
    public void Notify(string message)
    {
        var N = SimpleJSON.JSON.Parse(message);
        // For example, {"a":{"name":"B1","humanCount":"3"}} calls Refactor(3, "B1").
        foreach (KeyValuePair<string, JSONNode> kvp in N)
        {
            // int.Parse throws on a missing or non-integer humanCount, skipping the remaining
            // entries.
            var count = int.Parse(kvp.Value["humanCount"].Value);
            var name = kvp.Value["name"].Value;
            spawner.Refactor(count, name);
        }
    }
}
