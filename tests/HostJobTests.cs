/*
 * Drives the built scene through the static Engine to check host-side jobs: the Ctrl+L profiler
 * log, the one-shot snow depth PNG, how the screen is split between two cameras, the room label
 * copying the subject text's font size, two coroutine helpers, and the sun position calculation.
 * Each test first calls startScene from SceneTest. It then presses keys, steps frames or advances
 * time, and inspects scene objects or files under the test's own data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rennomex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HostJobTests : SceneTest
{
    [Fact]
    public void Ctrl_L_writes_a_profiler_log_every_300_frames()
    {
        startScene();
        string dir = Path.Combine(data, "Assets", "Data");
        // L alone must not start logging; only the chord with LeftControl does, and the first log
        // appears within three 0.02 s frames.
        Engine.Press("L");
        Engine.Step(0.02f);
        Assert.False(File.Exists(Path.Combine(dir, "Profiler0.log")));
        Engine.Press("LeftControl", "L");
        for (int i = 0; i < 3; i++) Engine.Step(0.02f);
        Assert.True(File.Exists(Path.Combine(dir, "Profiler0.log")));
        Assert.False(File.Exists(Path.Combine(dir, "Profiler1.log")));
        // Another 300 frames produce the second file, so the log files are numbered in sequence.
        for (int i = 0; i < 300; i++) Engine.Step(0.02f);
        Assert.True(File.Exists(Path.Combine(dir, "Profiler1.log")));
    }

    [Fact]
    public void Save_writes_the_snow_depth_png_once()
    {
        startScene();
        var save = find<Save>("SnowDepthCamera");
        // Setting the flag requests one save; the component clears it after writing, which the
        // last assertion checks.
        save.save = true;
        Engine.Step(0.05f);
        var png = File.ReadAllBytes(Path.Combine(data, "Persistent", "SnowDepth.png"));
        // Checks the fixed PNG signature, the IHDR chunk type at offset 12, and the width and
        // height fields at bytes 16 to 24, each stored as four big-endian bytes.
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png[..8]);
        Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(png, 12, 4));
        Assert.Equal(new byte[] { 0, 0, 32, 0, 0, 0, 32, 0 }, png[16..24]);
        Assert.False(save.save);
    }

    [Fact]
    public void Screen_is_split_between_the_cameras()
    {
        startScene();
        var main = find<Camera>("MainCamera").pixelRect;
        var second = find<Camera>("SecondCamera");
        // The main camera starts 350 pixels in and fills the rest of the screen width, leaving 350
        // pixels for the second camera.
        Assert.Equal(350, main.x);
        Assert.Equal(Screen.width - 350, main.width);
        Assert.Equal(350, second.pixelRect.width);
        Assert.True(second.enabled);
    }

    [Fact]
    public void Room_label_takes_the_subject_font_size()
    {
        startScene();
        find<Text>("SubjectText").fontSize = 37;
        Engine.Step(0.05f);
        Assert.Equal(37, find<Text>("RoomLabel").fontSize);
    }

    [Fact]
    public void Helpers_wait_then_lerp_to_snow_and_make_puddles()
    {
        startScene();
        var host = find<Debugger>("Passivescripts");
        Material grass = new Material(Shader.Find("Grass")) { color = Color.red }, snow = new Material(Shader.Find("Snow"));
        var puddle = new GameObject("Puddle").AddComponent<Animator>();
        host.StartCoroutine(new LerpController().LerpColor_toSnow(grass, snow));
        host.StartCoroutine(new ObjectController().makePuddles(new List<GameObject> { puddle.gameObject }, null, 10));
        // At 9.5 s the puddle has not yet been told to grow.
        Engine.Advance(9.5f);
        Assert.False(puddle.GetBool("inc"));
        Engine.Advance(409.5f, 0.5f);
        Assert.True(puddle.GetBool("inc"));
        // Grass is still red after the first phase; only the five further seconds bring its green
        // and blue down near zero and equal to each other.
        Assert.Equal(Color.red, grass.color);
        Engine.Advance(5);
        Assert.InRange(grass.color.g, 1e-4f, 0.01f);
        Assert.Equal(grass.color.g, grass.color.b);
    }

    // Local solar noon, and after midnight and in the evening, which fall in other azimuth quadrants;
    // in May, away from the solstice, the declination follows the ecliptic longitude.
    [Theory]
    [InlineData(6, 21, 10, 13, 55.07, 179.4)]
    [InlineData(6, 21, 0, 0, -5.27, 24.2)]
    [InlineData(6, 21, 20, 0, -3.53, 329.4)]
    [InlineData(5, 5, 10, 10, 47.94, 180.1)]
    public void Sun_position_for_Tartu(int month, int day, int hour, int minute, double altitude, double azimuth)
    {
        double az, alt;
        SunPosition.CalculateSunPosition(new DateTime(2026, month, day, hour, minute, 0, DateTimeKind.Utc), 58.38, 26.72, out az, out alt);
        // Results come back in radians, and multiplying by 180/π gives degrees, so π/2 compares as
        // 90. Altitude must match within 0.3 degrees and azimuth within 3.
        Assert.Equal(altitude, alt * 180 / Math.PI, 0.3);
        Assert.Equal(azimuth, az * 180 / Math.PI, 3.0);
    }
}
