using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene in a data folder of its own, with no data server or timetable API
/// reachable, and unloads it after the test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "scene-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> logs = new List<string>();
    protected readonly SceneOptions options;

    protected SceneTest()
    {
        Engine.Unload();
        UnityEngine.Random.InitState(7);
        Application.logMessageReceived += log;
        options = new SceneOptions { dataPath = data, port = 1, timetableUrl = "http://127.0.0.1:1/" };
    }

    void log(string message, string stack, LogType type)
    {
        lock (logs) logs.Add(message);
    }

    /// <summary>Builds the scene, runs Awake and the first frame (Start).</summary>
    protected void startScene(Action beforePlay = null)
    {
        Scene.Build(options);
        if (beforePlay != null) beforePlay();
        Engine.Play();
        Engine.Step(0.05f);
    }

    protected static T find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected bool logged(string text)
    {
        lock (logs) return logs.Exists(l => l.Contains(text));
    }

    public void Dispose()
    {
        Application.logMessageReceived -= log;
        Engine.Unload();
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }
}
