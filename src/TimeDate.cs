/*
 * Each frame shows the TimeManager's time as zero-padded hours and minutes, followed by an
 * unpadded day/month/year.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeDate : MonoBehaviour
{
    private TimeManager _timeManager;
    public Text tekst;
    void Start()
    {
        _timeManager = FindObjectOfType<TimeManager>();
    }

    // Update is called once per frame
    void Update()
    {
        DateTime zegarek = _timeManager.GetTime();

        String he;
        he = zegarek.Hour.ToString();
        // Hours below 10 get a leading zero, so 7 becomes 07.
        if (he.Length < 2) he = "0" + he;
        String mi;
        mi = zegarek.Minute.ToString();
        if (mi.Length < 2) mi = "0" + mi;

        tekst.text = he + ":" + mi + "  " + zegarek.Date.Day + "/" + zegarek.Date.Month + "/" + zegarek.Date.Year;
    }
}
