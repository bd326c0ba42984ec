/*
 * Animates shader float properties on one renderer's materials to show snow, wetness and puddles.
 * Start sorts the renderer's materials into two groups by shader name and zeroes their properties;
 * each public method then stops the coroutines running on this component and starts a new ramp.
 * Every ramp changes a property by rate per step and waits rate seconds, and several chain into a
 * follow-up: Wet into Puddles, RemovePuddles into Dry, MeltSnow into Summerize and Winterize into
 * MakeSnow. Values are read back from the materials on each step, so a new ramp continues from
 * wherever an interrupted one stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class WeatherMaterial : MonoBehaviour
{
    private Renderer renderer;
    /// <summary>
    /// Materials on Weather/UltimateShader; they get smoothness, snow cover and snow height but
    /// never water level or rain intensity.
    /// </summary>
    private Material[] snowMaterials;
    /// <summary>
    /// Materials on Weather/RainyShader; the only group given water level and rain intensity, and
    /// never snow height.
    /// </summary>
    private Material[] rainyMaterials;
    /// <summary>
    /// Handle to the MakeSnow ramp, kept so StopSnow can end it without touching other ramps.
    /// </summary>
    private Coroutine snowCoroutine;
    /// <summary>
    /// Ceiling checked before each step in Winterize, so the final snow cover can pass it by up to
    /// one rate step.
    /// </summary>
    public float MaxSnowAmount = 1;
    public float MaxDisplacement;

    // Start is called before the first frame update
    void Start()
    {
        // Both arrays stay null until this runs, and every ramp iterates them.
        renderer = GetComponent<Renderer>();
        snowMaterials = renderer.materials.Where(mat => mat.shader.name == "Weather/UltimateShader").ToArray();
        rainyMaterials = renderer.materials.Where(mat => mat.shader.name == "Weather/RainyShader").ToArray();

        foreach (var mat in snowMaterials)
        {
            mat.SetFloat("_Smoothness", 0);
            mat.SetFloat("_SnowAmount", 0);
            mat.SetFloat("_SnowHeight", 0);
        }

        foreach (var mat in rainyMaterials)
        {
            mat.SetFloat("_Smoothness", 0);
            mat.SetFloat("_RainIntensity", 0);
            mat.SetFloat("_WaterLevel", 0);
            mat.SetFloat("_SnowAmount", 0);
        }
    }

    /// <summary>
    /// Snow height melts first and MeltSnow then starts Summerize, so snow cover stays until height
    /// reaches 0.
    /// </summary>
    public void Summer(float rate)
    {
        StopAllCoroutines();
        StartCoroutine(MeltSnow(rate));
    }

    /// <summary>
    /// Snow cover builds while puddles drain at the same time; makeSnow decides whether snow height
    /// starts growing once cover has reached MaxSnowAmount.
    /// </summary>
    public void Winter(float rate, bool makeSnow)
    {
        StopAllCoroutines();
        StartCoroutine(Winterize(rate, makeSnow));
        StartCoroutine(RemovePuddles(rate));

    }

    public void Rain(float rate, float maxWater, float maxRainIntensity)
    {
        StopAllCoroutines();
        StartCoroutine(Wet(rate, maxWater, maxRainIntensity));
    }
    public void NoRain(float rate)
    {
        StopAllCoroutines();
        StartCoroutine(RemovePuddles(rate));
    }

    /// <summary>
    /// Nothing is reset, so every property keeps its current value.
    /// </summary>
    public void StopAll()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Only the MakeSnow ramp stops; a Winterize still raising snow cover keeps running and may
    /// start a new MakeSnow when it finishes.
    /// </summary>
    public void StopSnow()
    {
        if (snowCoroutine != null)
        {
            StopCoroutine(snowCoroutine);
            snowCoroutine = null;
        }
    }


    /// <summary>
    /// With rate 0.05 and MaxSnowAmount 1, cover rises from 0 in 20 steps of 0.05 seconds, about
    /// one second; the loop ends when neither group has a material below the ceiling.
    /// </summary>
    private IEnumerator Winterize(float rate, bool makeSnow)
    {
        Material[] mats;
        Material[] mats2;
        do
        {
            mats = snowMaterials.Where(mat => mat.GetFloat("_SnowAmount") < MaxSnowAmount).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_SnowAmount", mat.GetFloat("_SnowAmount") + rate);
            }
            mats2 = rainyMaterials.Where(mat => mat.GetFloat("_SnowAmount") < MaxSnowAmount).ToArray();
            foreach (var mat in mats2)
            {
                mat.SetFloat("_SnowAmount", mat.GetFloat("_SnowAmount") + rate);
            }
            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0 || mats2.Length != 0);

        if (makeSnow)
        {

            snowCoroutine = StartCoroutine(MakeSnow(rate));

        }

    }

    /// <summary>
    /// Puddles start only after every material in both groups has smoothness of at least 0.9.
    /// </summary>
    private IEnumerator Wet(float rate, float maxWater, float maxRainIntensity)
    {
        Material[] mats;
        Material[] mats2;
        do
        {
            mats = snowMaterials.Where(mat => mat.GetFloat("_Smoothness") < 0.9).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_Smoothness", mat.GetFloat("_Smoothness") + rate);
            }

            mats2 = rainyMaterials.Where(mat => mat.GetFloat("_Smoothness") < 0.9).ToArray();
            foreach (var mat in mats2)
            {
                mat.SetFloat("_Smoothness", mat.GetFloat("_Smoothness") + rate);
            }
            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0 || mats2.Length != 0);

        StartCoroutine(Puddles(rate, maxWater, maxRainIntensity));
    }

    /// <summary>
    /// Lowers smoothness until every material is at or below 0.25; from 0.9 at rate 0.1 that takes
    /// 7 steps and ends near 0.2, while from 0 the first pass finds nothing and it ends after one
    /// wait.
    /// </summary>
    private IEnumerator Dry(float rate, float maxWater, float maxRainIntensity)
    {
        Material[] mats;
        Material[] mats2;

        do
        {
            mats = snowMaterials.Where(mat => mat.GetFloat("_Smoothness") > 0.25).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_Smoothness", mat.GetFloat("_Smoothness") - rate);
            }

            mats2 = rainyMaterials.Where(mat => mat.GetFloat("_Smoothness") > 0.25).ToArray();
            foreach (var mat in mats2)
            {
                mat.SetFloat("_Smoothness", mat.GetFloat("_Smoothness") - rate);
            }
            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0 || mats2.Length != 0);
    }

    /// <summary>
    /// Water level and rain intensity rise separately, each capped by its own limit, and the loop
    /// runs until both have reached their limits on every rainy material.
    /// </summary>
    private IEnumerator Puddles(float rate, float maxWater, float maxRainIntensity)
    {
        Material[] mats;
        Material[] mats2;
        do
        {
            mats = rainyMaterials.Where(mat => mat.GetFloat("_WaterLevel") < maxWater).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_WaterLevel", mat.GetFloat("_WaterLevel") + rate);
            }
            mats2 = rainyMaterials.Where(mat => mat.GetFloat("_RainIntensity") < maxRainIntensity).ToArray();
            foreach (var mat in mats2)
            {
                mat.SetFloat("_RainIntensity", mat.GetFloat("_RainIntensity") + rate);
            }

            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0 || mats2.Length != 0);

    }

    /// <summary>
    /// Values are lowered while above 0, so they can end below 0 by less than one step; 0.15 at
    /// rate 0.1 goes to 0.05 and then to -0.05.
    /// </summary>
    private IEnumerator RemovePuddles(float rate)
    {
        Material[] mats;
        Material[] mats2;
        do
        {
            mats = rainyMaterials.Where(mat => mat.GetFloat("_WaterLevel") > 0).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_WaterLevel", mat.GetFloat("_WaterLevel") - rate);
            }
            mats2 = rainyMaterials.Where(mat => mat.GetFloat("_RainIntensity") > 0).ToArray();
            foreach (var mat in mats2)
            {
                mat.SetFloat("_RainIntensity", mat.GetFloat("_RainIntensity") - rate);
            }

            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0 || mats2.Length != 0);
        StartCoroutine(Dry(rate, 0, 0));
    }

    /// <summary>
    /// If MaxDisplacement is 0, the first pass finds nothing and the ramp ends after one wait.
    /// </summary>
    private IEnumerator MakeSnow(float rate)
    {
        Material[] mats;

        do
        {
            mats = snowMaterials.Where(mat => mat.GetFloat("_SnowHeight") < MaxDisplacement).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_SnowHeight", mat.GetFloat("_SnowHeight") + rate);
            }
            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0);
     
    }
    private IEnumerator MeltSnow(float rate) 
    {
        Material[] mats;

        do
        {
            mats = snowMaterials.Where(mat => mat.GetFloat("_SnowHeight") > 0).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_SnowHeight", mat.GetFloat("_SnowHeight") - rate);
            }
            yield return new WaitForSeconds(rate);
        } while (mats.Length != 0);
        // Snow cover is removed only after snow height has fully melted on every snow material.
        StartCoroutine(Summerize(rate));
    }

    /// <summary>
    /// Lowers snow cover by rate per step in both groups and stops once no material has snow cover
    /// above 0.
    /// </summary>
    private IEnumerator Summerize(float rate)
    {
        Material[] mats;
        Material[] mats2;
        do
        {
            mats = snowMaterials.Where(mat => mat.GetFloat("_SnowAmount") > 0).ToArray();
            foreach (var mat in mats)
            {
                mat.SetFloat("_SnowAmount", mat.GetFloat("_SnowAmount") - rate);
            }
            mats2 = rainyMaterials.Where(mat => mat.GetFloat("_SnowAmount") > 0).ToArray();
            foreach (var mat in mats2)
            {
                mat.SetFloat("_SnowAmount", mat.GetFloat("_SnowAmount") - rate);
            }
            yield return new WaitForSeconds(rate);

        } while (mats.Length != 0 || mats2.Length != 0);
    }
}
