using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LerpController
{
    private Color startColor;

    private float smoothness = 0.1f;
    /// <summary>
    /// Seconds: one hour to snow over, three hours to melt.
    /// </summary>
    private float durationIncrease = 3600;
    private float durationDecrease = 10800;

    // lerp function for gradual change from spring to winter look
    public IEnumerator LerpColor_toSnow(Material current, Material snow)
    {
        // The start colour is kept so the lerp runs from a fixed origin, not the colour already
        // changed.
        startColor = current.color;

        // wait for certain seconds with grass still before the change starts
        yield return new WaitForSeconds(420);

        float progress = 0;
        // calculate increment 
        float increment = smoothness / durationIncrease; 

        // change material color
        while (progress < 1)
        {
            current.color = Color.Lerp(startColor, snow.color, progress);

            progress += increment;

            yield return new WaitForSeconds(smoothness);
        }
        yield return true;
    }
    // same as before but for snow gradually melting 
    public IEnumerator LerpColor_toGrass(Material current, Material grass)
    {
        startColor = current.color;
        yield return new WaitForSeconds(420);

        float progress = 0;
        float increment = smoothness / durationDecrease;

        while (progress < 1)
        {
            current.color = Color.Lerp(startColor, grass.color, progress);

            progress += increment;

            yield return new WaitForSeconds(smoothness);
        }
        yield return true;
    }
}
