/*
 * Collects every CeilingLight at startup. Each F3 press starts a coroutine that walks the lamps in
 * order, flips each lamp's state, and flips it back after half a second. It then waits another
 * half second before moving to the next lamp.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;

public class TestLight : MonoBehaviour
{
    CeilingLight[] lamps;
    int currentLamp;
    bool on = true;
    void Start()
    {
        // Lamps are gathered once here, so lamps created later are not part of the sweep.
        lamps = FindObjectsOfType<CeilingLight>();
    }

    /// <summary>
    /// Each lamp ends in its starting state and takes one second, so a full pass lasts one second
    /// per lamp.
    /// </summary>
    IEnumerator switcher()
    {
        foreach (CeilingLight lamp in lamps)
        {
            if (lamp.IsOn)
            {
                lamp.TurnOff();
            }
            else
            {
                lamp.TurnOn();
            }
            yield return new WaitForSeconds(0.5f);
            if (lamp.IsOn)
            {
                lamp.TurnOff();
            }
            else
            {
                lamp.TurnOn();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F3))
        {
            // Every press starts another coroutine, so several passes can overlap if F3 is pressed
            // during a running pass.
            StartCoroutine(switcher());
        }
    }

    void switcher2()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            if (on)
            {
                lamps[currentLamp].TurnOff();
            }
            else
            {
                lamps[currentLamp].TurnOn();
                currentLamp++;
                if (currentLamp >= lamps.Length)
                {
                    currentLamp = 0;
                }
            }
            on = !on;
        }
    }
}
