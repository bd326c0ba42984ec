/*
 * Drives scene weather once per frame: it builds a reading from the test fields, compares it with
 * the previous frame's reading and, only on a change, retargets particle emission, sun intensity,
 * the temperature text and the WeatherMaterial components found at Start. Condition ids are mapped
 * by range to thunder, drizzle, rain or cloud handlers, and snow is checked separately. Each
 * handler first stops the running rain, snow and lightning coroutines and stores the new handles,
 * so only one ramp per particle system runs at a time. Update depends on the TimeManager and
 * material list that Start looks up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class WeatherLoad : MonoBehaviour
{
    private TimeManager _timeManager;
    private int _timeScaleMultiplier;

    /// <summary>
    /// Divisor applied to WaterRate and snowRate before they reach the materials, where the result
    /// is both the step size and the wait per step; snowRate 0.1 with Smoothness 2 gives steps of
    /// 0.05 every 0.05 seconds.
    /// </summary>
    public float Smoothness = 1;
    public Light sun;
    public ParticleSystem rainPart;
    public ParticleSystem snowPart;
    public Assets.Scripts.Weather.WeatherImage weatherImage;

    UnityWebRequest www;
    /// <summary>
    /// Reading from the previous frame; it stays null until the first Update ends, which makes
    /// every change check true on that frame so the initial weather is applied.
    /// </summary>
    private WeatherJson currentWeather;
    private Coroutine rainCoroutine;
    private Coroutine snowCoroutine;
    private Coroutine lightningCoroutine;
    private Coroutine cloudCoroutine;
    /// <summary>
    /// Filled once in Start, so materials created later are not driven.
    /// </summary>
    private WeatherMaterial[] weatherMaterials; //Materials with my shaders on it
    //GUI
    public Text degrees;

    /// <summary>
    /// Applied as one step per second in ChangeParticle, so going from 0 to 2400 at rate 100 takes
    /// about 24 seconds.
    /// </summary>
    public float rate; //Speed in particle spawn per second 
    public float snowRate; //Snow speed
    public float MaxWaterLevel; //Max puddles of water
    public float MaxRainIntensity; //Max rain intensity
    public float WaterRate; //water removal speed
    private bool test;

    // Test Values Change them for changing weather
    public float TestCode = 800f;
    public float TestTemp = 20f;
    public float TestCloud = 20f;



    void Start() 
    {

        weatherMaterials = FindObjectsOfType<WeatherMaterial>();
        _timeManager = FindObjectOfType<TimeManager>();
        //Reducing visual errors
        Camera[] cameras = FindObjectsOfType<Camera>();
        foreach (var cam in cameras)
            cam.depthTextureMode = DepthTextureMode.None;
        RenderTexture.active = null;
        QualitySettings.shadows = ShadowQuality.Disable;
    }

    void Update()
    {
        this._timeScaleMultiplier = this._timeManager.GetTimeScaleMultiplier();

        WeatherJson weather = getWeather();

        //temper 
        if (checkWeatherTempChange(weather))
        {
            degrees.text = weather.main.temp + " °C";
            // At or above zero each material melts snow at snowRate / Smoothness; below zero every
            // running material ramp is halted where it is.
            if (weather.main.temp < 0)
            {
                StopWinterMaterials();
            }
            else
            {
                foreach (var mat in weatherMaterials)
                {
                    mat.Summer(snowRate / Smoothness);
                }
            }

        }
        // Also runs on a temperature change alone, because snow() decides from the temperature
        // whether materials are winterized.
        if (checkWeatherIdChange(weather) || checkWeatherTempChange(weather))
        {
            StartCoroutine(weatherImage.updateIcon(weather.weather[0].icon));
            // At most one of these four ranges matches; for ids outside all of them this chain
            // leaves particles and materials unchanged.
            if (weather.weather[0].id >= 200 && weather.weather[0].id <= 232)
            {
                thunder(weather);
            }
            else if (weather.weather[0].id >= 300 && weather.weather[0].id <= 321)
            {
                drizzle(weather);
            }
            else if (weather.weather[0].id >= 500 && weather.weather[0].id <= 531)
            {
                rain(weather);
            }
            else if (weather.weather[0].id >= 800 && weather.weather[0].id <= 804)
            {
                clouds(weather);
            }


            // Checked independently of the chain above; for any id outside 600 to 622 only the
            // MakeSnow ramp on each material is stopped.
            if (weather.weather[0].id >= 600 && weather.weather[0].id <= 622)
            {
                snow(weather);
            }
            else
            {
                StopWinterMaterialsSnow();
            }
        }

        if (checkWeatherCloudsChange(weather))
        {


        }
        // Stored last so every check in this frame compares against the previous frame's reading.
        currentWeather = weather;

    }

    /// <summary>
    /// Builds a fresh reading on each call; the float test fields are cast to int, so TestTemp 20.7
    /// gives 20 and TestCode 800.9 gives 800.
    /// </summary>
    WeatherJson getWeather()  //weather changing
    {

        WeatherJson weather = new WeatherJson();
        Weather w = new Weather();
        w.id = (int)TestCode;
        w.icon = "01d";
        weather.weather = new List<Weather>();
        weather.weather.Add(w);
        Main main = new Main();
        main.temp = (int)TestTemp;
        weather.main = main;
        Clouds clouds = new Clouds();
        clouds.all = (int)TestCloud;
        weather.clouds = clouds;
        return weather;




    }


    /// <summary>
    /// Each id check reads index 0, so every reading must carry at least one condition entry.
    /// </summary>
    private bool checkWeatherIdChange(WeatherJson weather)
    {
        return currentWeather == null || (currentWeather.weather[0].id != weather.weather[0].id);
    }

    private bool checkWeatherTempChange(WeatherJson weather)
    {
        return currentWeather == null || (currentWeather.main.temp != weather.main.temp);
    }

    private bool checkWeatherCloudsChange(WeatherJson weather)
    {
        return currentWeather == null || currentWeather.clouds.all != weather.clouds.all;
    }

    /// <summary>
    /// Same rain ramp and material wetting as rain(), plus a repeating lightning coroutine that
    /// ends when stopCoroutines runs on the next change.
    /// </summary>
    private void thunder(WeatherJson weather)
    {
        stopCoroutines();
        rainCoroutine = StartCoroutine(ChangeParticle(2400, rate, rainPart));
        snowCoroutine = StartCoroutine(ChangeParticle(0, rate, snowPart));
        lightningCoroutine = StartCoroutine(lightning());
        foreach (var mat in weatherMaterials)
        {
            mat.Rain(WaterRate / Smoothness, MaxWaterLevel, MaxRainIntensity);
        }

        
    }
     
    /// <summary>
    /// Uses a rain emission target of 1000 instead of the 2400 in rain(), and half the water level
    /// and rain intensity ceilings.
    /// </summary>
    private void drizzle(WeatherJson weather)
    {
        stopCoroutines();
        rainCoroutine = StartCoroutine(ChangeParticle(1000, rate, rainPart));
        snowCoroutine = StartCoroutine(ChangeParticle(0, rate, snowPart));
        foreach (var mat in weatherMaterials)
        {
            mat.Rain(WaterRate / Smoothness, MaxWaterLevel/2, MaxRainIntensity/2);
        }
    }

    private void rain(WeatherJson weather)
    {
        stopCoroutines();
        rainCoroutine = StartCoroutine(ChangeParticle(2400, rate, rainPart));
        snowCoroutine = StartCoroutine(ChangeParticle(0, rate, snowPart));
        foreach (var mat in weatherMaterials)
        {
            mat.Rain(WaterRate / Smoothness, MaxWaterLevel, MaxRainIntensity);
        }
    }

    private void snow(WeatherJson weather)
    {
        stopCoroutines();
        rainCoroutine = StartCoroutine(ChangeParticle(0, rate, rainPart));
        snowCoroutine = StartCoroutine(ChangeParticle(6000, rate, snowPart));
        // Snow particles run at any temperature, but materials gain snow cover and snow height
        // only below zero.
        if (weather.main.temp<0)
        {
            foreach (var mat in weatherMaterials)
            {
                mat.Winter(snowRate / Smoothness, true);
            }
        }
    }

    private void clouds(WeatherJson weather)
    {
        // Stopped here separately because stopCoroutines does not track the cloud ramp.
        if (cloudCoroutine != null)
            StopCoroutine(cloudCoroutine);

        stopCoroutines();
        rainCoroutine = StartCoroutine(ChangeParticle(0, rate, rainPart));
        snowCoroutine = StartCoroutine(ChangeParticle(0, rate, snowPart));
        foreach (var mat in weatherMaterials)
        {
            mat.NoRain(WaterRate / Smoothness);
        }
        // Cloud value lowers the target sun intensity linearly: all 0 gives 1, all 100 gives 0.5.
        float target = 1 - weather.clouds.all / 200f;
        cloudCoroutine = StartCoroutine(ChangeClouds(sun.intensity, target));

    }


    /// <summary>
    /// Steps the emission rate by rate once per second until it is within one step of target, then
    /// sets target exactly; from 0 to 2400 at rate 100 it climbs to 2300 over 23 seconds and is
    /// then set to 2400. The sign of rate is flipped when target is below the current value. The
    /// object is enabled before ramping and disabled at the end when target is 0 or less.
    /// </summary>
    IEnumerator ChangeParticle(float target, float rate, ParticleSystem pSystem)
    {
        pSystem.gameObject.SetActive(true);
        var emission = pSystem.emission;
        if (target - emission.rateOverTime.constant < 0)
            rate = -rate;

        while (Mathf.Abs(target - emission.rateOverTime.constant) - Mathf.Abs(rate) > 0)
        {
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(emission.rateOverTime.constant + rate);
            yield return new WaitForSeconds(1);
        }

        emission.rateOverTime = new ParticleSystem.MinMaxCurve(target);
        if (target <= 0)
        {
            pSystem.gameObject.SetActive(false);
        }


    }

    /// <summary>
    /// Flashes the sun, then waits a random whole number of seconds from 1 to 100, as the upper
    /// bound of Next is exclusive; it loops until stopped.
    /// </summary>
    IEnumerator lightning() {
        while (true) {

            System.Random rnd = new System.Random();
            int time = rnd.Next(1, 101);
            StartCoroutine(new SunCollor().lightning(sun));
            yield return new WaitForSeconds(time);
        }
       
    }


    /// <summary>
    /// Moves sun intensity from start toward end by 0.1 of progress once per second, roughly ten
    /// seconds in all, then assigns end so float rounding in progress leaves no gap.
    /// </summary>
    IEnumerator ChangeClouds(float start,float end) {
        float progress = 0;
        float increment = 0.1f;
        while (progress < 1) { 

            sun.intensity = Mathf.Lerp(start, end, progress);
            progress += increment;
            yield return new WaitForSeconds(1);  
        }
        sun.intensity = end;
        yield return true;
    }

    /// <summary>
    /// cloudCoroutine is left running here; clouds() stops it itself.
    /// </summary>
    private void stopCoroutines()
    {
        if (rainCoroutine != null)
            StopCoroutine(rainCoroutine);

        if (snowCoroutine != null)
            StopCoroutine(snowCoroutine);

        if (lightningCoroutine != null)
            StopCoroutine(lightningCoroutine);
    }


    /// <summary>
    /// StopAll halts every coroutine on each material, freezing snow, wetness and puddles where
    /// they are, while StopSnow below only ends growth of snow height.
    /// </summary>
    private void StopWinterMaterials()
    {
        foreach (var mat in weatherMaterials)
        {
            mat.StopAll();
        }
    }
    private void StopWinterMaterialsSnow()
    {
        foreach (var mat in weatherMaterials)
        {
            mat.StopSnow();
        }
    }


}
