/*
 * Drives WeatherLoad through its TestCode, TestCloud and TestTemp fields and checks the ground's
 * shader parameters, the rain and snow particle rates, the sun's intensity, and the weather icon
 * and temperature text. Other tests check TimeManager's clock, the sun colour fades at fixed
 * hours, and the F1 and F2 sun angles. Some values are set in startScene's beforePlay callback so
 * that they apply from the first frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeatherTests : SceneTest
{
    /// <summary>
    /// Looked up fresh on each access; the component lives on the Passivescripts object.
    /// </summary>
    WeatherLoad w => find<WeatherLoad>("Passivescripts");
    /// <summary>
    /// Finds the Ground material with the given shader name, or null if there is none.
    /// </summary>
    static Material mat(string shader) => Array.Find(find<MeshRenderer>("Ground").materials, m => m.shader.name == shader);

    [Fact]
    public void Rain_ramps_particles_wets_then_makes_puddles()
    {
        startScene();
        var weather = w;
        var rainy = mat("Weather/RainyShader");
        weather.TestCode = 500;
        // Within 0.5 s the surface turns smooth while the water level is still zero; by 3.5 s the
        // level is around half.
        Engine.Advance(0.5f);
        Assert.True(rainy.GetFloat("_Smoothness") > 0);
        Assert.Equal(0, rainy.GetFloat("_WaterLevel"));
        Engine.Advance(3);
        Assert.InRange(rainy.GetFloat("_WaterLevel"), 0.49f, 0.6f);
        // Particles ramp up: between 500 and 2300 at 10 s, and the full 2400 by 25 s.
        Engine.Advance(6.5f);
        Assert.InRange(weather.rainPart.emission.rateOverTime.constant, 500, 2300);
        Engine.Advance(15);
        Assert.Equal(2400, weather.rainPart.emission.rateOverTime.constant);
        Assert.True(weather.rainPart.gameObject.activeSelf);
    }

    // Started with each code; the sun's lowest and highest intensity over 30 s show dimming and lightning.
    [Theory]
    [InlineData(200, 2400, 0.5f, 2.5f)]
    [InlineData(300, 1000, 0.25f, 1f)]
    [InlineData(741, 0, 0, 1f)]
    public void Codes_start_their_effects(int code, float rain, float water, float sunMax)
    {
        startScene(() => { w.TestCode = code; w.TestCloud = 100; });
        var weather = w;
        // min starts above and max below any expected intensity, so the first sample replaces
        // both; 600 steps of 0.05 s cover 30 s.
        float min = 9, max = 0;
        for (int i = 0; i < 600; i++)
        {
            Engine.Step(0.05f);
            min = Math.Min(min, weather.sun.intensity);
            max = Math.Max(max, weather.sun.intensity);
        }
        Assert.Equal(rain, weather.rainPart.emission.rateOverTime.constant);
        // The water level may overshoot its target by up to 0.1 but fall short by only 0.01.
        Assert.InRange(mat("Weather/RainyShader").GetFloat("_WaterLevel"), water - 0.01f, water + 0.1f);
        // The sun never drops below 1 here, and only the code 200 case reaches 2.5.
        Assert.Equal(1, min);
        Assert.Equal(sunMax, max);
    }

    [Fact]
    public void Clouds_dim_the_sun_gradually_and_show_the_icon()
    {
        startScene();
        var weather = w;
        weather.TestCode = 804;
        weather.TestCloud = 100;
        Engine.Advance(5);
        // Dimming is gradual: part way after 5 s, and 0.5 after 15 s.
        Assert.InRange(weather.sun.intensity, 0.6f, 0.9f);
        Engine.Advance(10);
        Assert.Equal(0.5f, weather.sun.intensity);
        Assert.Equal("01d", find<RawImage>("WeatherImage").texture.name);
    }

    // Frost halts every material change (741 starts none), snow covers below zero, a thaw melts it.
    [Fact]
    public void Temperature_halts_covers_and_melts()
    {
        startScene();
        var weather = w;
        var rainy = mat("Weather/RainyShader");
        var snowy = mat("Weather/UltimateShader");
        weather.TestCode = 500;
        Engine.Advance(0.3f);
        // The smoothness reached after 0.3 s of rain is frozen once frost sets in; code 741 at -5
        // degrees changes neither it nor the water level.
        float smooth = rainy.GetFloat("_Smoothness");
        weather.TestCode = 741;
        weather.TestTemp = -5;
        Engine.Advance(2);
        Assert.True(smooth > 0);
        Assert.Equal(smooth, rainy.GetFloat("_Smoothness"));
        Assert.Equal(0, rainy.GetFloat("_WaterLevel"));
        // Snow raises _SnowAmount first; _SnowHeight is still zero at 0.5 s and reaches at least
        // 0.5 by 3 s.
        weather.TestCode = 600;
        Engine.Advance(0.5f);
        Assert.True(snowy.GetFloat("_SnowAmount") > 0);
        Assert.Equal(0, snowy.GetFloat("_SnowHeight"));
        Engine.Advance(2.5f);
        Assert.True(snowy.GetFloat("_SnowHeight") >= 0.5f);
        Assert.InRange(weather.snowPart.emission.rateOverTime.constant, 200, 5900);
        Assert.Equal("-5 °C", find<Text>("Degrees").text);
        // A thaw lowers the height first while the amount is still at least 1; 3.3 s later both
        // are at or below zero.
        weather.TestTemp = 5;
        Engine.Advance(0.3f);
        Assert.True(snowy.GetFloat("_SnowHeight") < 0.5f);
        Assert.True(snowy.GetFloat("_SnowAmount") >= 1);
        Engine.Advance(3);
        Assert.True(snowy.GetFloat("_SnowHeight") <= 0);
        Assert.True(snowy.GetFloat("_SnowAmount") <= 0);
    }

    [Fact]
    public void Particle_ramp_down_to_zero_disables_the_system()
    {
        startScene(() => w.TestCode = 300);
        var weather = w;
        // After 11 s, code 300 holds 1000. Switching to clear keeps the system active while it
        // ramps down; by 11 s it is at zero and inactive.
        Engine.Advance(11);
        Assert.Equal(1000, weather.rainPart.emission.rateOverTime.constant);
        weather.TestCode = 800;
        Engine.Advance(5);
        Assert.True(weather.rainPart.gameObject.activeSelf);
        Engine.Advance(6);
        Assert.Equal(0, weather.rainPart.emission.rateOverTime.constant);
        Assert.False(weather.rainPart.gameObject.activeSelf);
    }

    [Fact]
    public void Clock_runs_at_its_multiplier()
    {
        startScene(() => { var t = find<TimeManager>("Passivescripts"); t.startTime = "09:05:00"; t.timeScaleMultiplier = 60; });
        var clock = find<TimeDate>("Clock").tekst;
        // Day, month and year are written without zero padding, after two spaces.
        string date = "  " + DateTime.Today.Day + "/" + DateTime.Today.Month + "/" + DateTime.Today.Year;
        Assert.Equal("09:05" + date, clock.text);
        // A multiplier of 60 turns one real second into one clock minute.
        Engine.Advance(1);
        Assert.Equal("09:06" + date, clock.text);
    }

    [Theory]
    [InlineData("08:59:50", "Starting SunToYellow", false)]
    [InlineData("17:59:50", "Starting SunToRed", true)]
    public void Sun_fades_to_yellow_at_nine_and_red_at_six(string start, string log, bool red)
    {
        startScene(() => find<TimeManager>("Passivescripts").startTime = start);
        var sun = find<Light>("Sun");
        // Starting ten clock seconds before the hour, the sun is still white at 9.5 s, and the
        // fade has been logged by 11.5 s.
        Engine.Advance(9.5f);
        Assert.Equal(Color.white, sun.color);
        Engine.Advance(2);
        Assert.True(logged(log));
        Color target = red ? Color.red : Color.yellow, c = sun.color;
        // Yellow and red both have a blue of 0, so the fade fraction is 1 minus the current blue.
        // For example, blue 0.8 gives 0.2, and for red the green should then be 0.8.
        float p = (1 - c.b) / (1 - target.b);
        Assert.True(p > 0);
        Assert.Equal(Color.Lerp(Color.white, target, p).g, c.g, 1e-5f);
    }

    [Fact]
    public void Sun_fade_starts_when_a_frame_steps_over_nine()
    {
        startScene(() => { var t = find<TimeManager>("Passivescripts"); t.startTime = "08:59:50"; t.timeScaleMultiplier = 60; });
        // At 60 times speed, ten clock seconds pass in about 0.17 s, so the hour is crossed within
        // 0.25 s.
        Engine.Advance(0.25f);
        Assert.True(logged("Starting SunToYellow"));
    }

    [Theory]
    [InlineData("F1", 65)]
    [InlineData("F2", 230)]
    public void F_keys_turn_the_sun(string key, float angle)
    {
        startScene();
        Engine.Press(key);
        Engine.Step(0.05f);
        // Unity's Quaternion == compares approximately through the dot product, so small rounding
        // differences still pass.
        Assert.True(find<Transform>("Sun").rotation == Quaternion.Euler(angle, 0, 0));
    }
}
