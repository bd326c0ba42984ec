using System;
using UnityEngine;

/// <summary>
/// The simulation's clock: starts today at startTime ("HH:mm:ss", empty means now) and runs
/// timeScaleMultiplier times as fast as game time.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public string startTime = "";
    public int timeScaleMultiplier = 1;
    private DateTime currentTime;

    void Awake()
    {
        currentTime = startTime == "" ? DateTime.Now : DateTime.Today + TimeSpan.Parse(startTime);
    }

    void Update()
    {
        currentTime = currentTime.AddSeconds(Time.deltaTime * timeScaleMultiplier);
    }

    public DateTime GetTime()
    {
        return currentTime;
    }

    public int GetTimeScaleMultiplier()
    {
        return timeScaleMultiplier;
    }
}
