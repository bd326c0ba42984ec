/*
 * Keeps observers grouped under string categories and forwards a message only to the observers of
 * the named category, in the order they were attached.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenericSubject
{
    private readonly Dictionary<string, List<IObserver>> observersDict = new Dictionary<string, List<IObserver>> ();

    public void Attach(string category, IObserver observer)
    {
        // A category's list is created on its first Attach. Attaching the same observer twice adds
        // it twice, so it is then notified twice per message.
        if (!observersDict.ContainsKey(category))
        {
            observersDict.Add(category, new List<IObserver>());
        }
        observersDict[category].Add(observer);
        Debug.Log("IObserver attached " + category);
    }
    
    public void Detach(string category, IObserver observer)
    {
        if (observersDict.ContainsKey(category))
        {
            observersDict[category].Remove(observer);
        }
        Debug.Log("IObserver detatched");
    }

    public void Notify(string category, string message)
    {
        Debug.Log("Notifying every " + category + " observer with " + message);
        // A category with no attached observers gets only the log line.
        if (observersDict.ContainsKey(category))
        {
            foreach (IObserver observer in observersDict[category])
            {
                observer.Notify(message);
            }
        }
    }
}
