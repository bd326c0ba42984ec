/*
 * Each frame this reads the game time from the TimeManager, rebuilds its time of day as a
 * zero-padded "HH*mm*ss" string and parses it, so the previous and current readings can be
 * compared with 09:00:00 and 18:00:00. When 09:00:00 falls between the two readings, a coroutine
 * fades the light toward yellow, and 18:00:00 starts a fade toward red. A flag for each fade
 * blocks a second start while that fade is running. Both coroutines start from SunColor, and each
 * fade writes its final colour back into SunColor when it ends. F1 and F2 set the object to fixed
 * rotations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SunColor : MonoBehaviour
{
    private TimeManager _timeManager;
    public Light sun;
    string hours;
    string minutes;
    string seconds;
    string formatString = "HH'*'mm'*'ss";
    DateTime CompareTimeNow;
    DateTime CompareTimeBefore;
    DateTime CompareTime_9_00;
    DateTime CompareTime_18_00;
    TimeSpan time;
    public Color red;
    public Color yellow;
    private bool sunToRedHappening;
    private bool sunToYellowHappening;
    /// <summary>
    /// Start colour of the next fade; it is set from the light in Start and updated when each fade
    /// ends.
    /// </summary>
    private Color SunClr;
    float smoothness = 0.1f;
    float duration = 1800f;
    IEnumerator Coroutine;
    // Start is called before the first frame update
    void Start()
    {
        _timeManager = FindObjectOfType<TimeManager>();
        SunClr = sun.color;
        // ParseExact fills in the current date, but only TimeOfDay is compared, so the date part
        // plays no role.
        CompareTime_9_00 = DateTime.ParseExact("09*00*00", formatString, null);
        CompareTime_18_00 = DateTime.ParseExact("18*00*00", formatString, null);       
        // Seeds the current reading so the first Update has a previous value to compare against.
        CompareTimeNow = _timeManager.GetTime();
    }

    // Update is called once per frame
    void Update()
    {  
        time = _timeManager.GetTime().TimeOfDay;
        // Pads to two digits so the "HH" pattern of formatString matches; for example, 9 hours
        // becomes "09".
        if (time.Hours.ToString().Length == 1)
        {
            hours = "0" + time.Hours;
        }
        else
        {
            hours = time.Hours.ToString();
        }
        if (time.Minutes.ToString().Length == 1)
        {
            minutes = "0" + time.Minutes;
        }
        else
        {
            minutes = time.Minutes.ToString();
        }
        if (time.Seconds.ToString().Length == 1)
        {
            seconds = "0" + time.Seconds;
        }
        else
        {
            seconds = time.Seconds.ToString();
        }

        // For example, 9:05:03 gives "09*05*03".
        string timeString = hours + "*" + minutes + "*" + seconds;
        // Because the check needs before <= mark <= now, a step across midnight (before greater
        // than now) triggers neither fade.
        CompareTimeBefore = CompareTimeNow;
        CompareTimeNow = DateTime.ParseExact(timeString, formatString, null);
        // Matches when the clock reaches or steps over that second since the last frame, also when
        // a frame moves it by more than one second, and on every frame within that game second, so
        // the flag stops a fade being started again each frame.
        if (CompareTimeBefore.TimeOfDay <= CompareTime_9_00.TimeOfDay && CompareTime_9_00.TimeOfDay <= CompareTimeNow.TimeOfDay)
        {
            if (!sunToYellowHappening)
            {
                sunToYellowHappening = true;
                Debug.Log("Starting SunToYellow");
                Coroutine = SunToYellow(smoothness, duration);
                StartCoroutine(Coroutine);
            }
        }
        if(CompareTimeBefore.TimeOfDay <= CompareTime_18_00.TimeOfDay && CompareTime_18_00.TimeOfDay <= CompareTimeNow.TimeOfDay)
        {
            if (!sunToRedHappening)
            {
                Debug.Log("Starting SunToRed");
                sunToRedHappening = true;
                Coroutine = SunToRed(smoothness, duration);
                StartCoroutine(Coroutine);
            }
        }
        if (Input.GetKeyDown(KeyCode.F1))
        {
            gameObject.transform.rotation = Quaternion.Euler(65f, 0f, 0f);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            gameObject.transform.rotation = Quaternion.Euler(230f, 0f, 0f);
        }

    }

    public IEnumerator SunToRed(float smoothness, float duration)
    {
        float progress = 0;
        // The increment is smoothness × multiplier ÷ duration; for example, 0.1 × 1 ÷ 1800 gives
        // 18000 steps of 0.1 s, about 1800 s. A multiplier of 60 gives 300 steps.
        float increment = smoothness * _timeManager.GetTimeScaleMultiplier() / duration;

        // Each colour is set before progress grows, so the last colour applied uses a progress
        // value below 1.
        while (progress < 1)
        {
            sun.color = Color.Lerp(SunClr, red, progress);
            progress += increment;
            yield return new WaitForSeconds(smoothness);
        }
        // Keeps the colour reached as the start of the following fade.
        SunClr = sun.color;
        // Clears the flag so the next crossing of 18:00 can start a fade again.
        sunToRedHappening = false;
        yield return true;
    }

    public IEnumerator SunToYellow(float smoothness, float duration)
    {
        float progress = 0;
        float increment = smoothness * _timeManager.GetTimeScaleMultiplier() / duration;

        while (progress < 1)
        {
            sun.color = Color.Lerp(SunClr, yellow, progress);
            progress += increment;
            yield return new WaitForSeconds(smoothness);
        }
        SunClr = sun.color;
        sunToYellowHappening = false;
        yield return true;
    }
}
