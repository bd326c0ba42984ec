/*
 * Flickers a light for a lightning flash, stepping its intensity through fixed values over short
 * waits and ending at 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// for the lightning effect
public class SunCollor
{
    /// <summary>
    /// The coroutine uses its argument, not this field.
    /// </summary>
    public Light light;

    public IEnumerator lightning(Light light)
    {
        light.intensity = 2f;
        yield return new WaitForSeconds(0.02f);
        light.intensity = 1f;
        yield return new WaitForSeconds(0.3f);
        light.intensity = 2.5f;
        yield return new WaitForSeconds(0.02f);
        light.intensity = 2f;
        yield return new WaitForSeconds(0.05f);
        light.intensity = 1f;
    }
}
