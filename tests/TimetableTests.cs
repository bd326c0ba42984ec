/*
 * Tests the timetable download against local HTTP endpoints. One test runs the TimetableApi
 * assembly on a free loopback port, serving a JSON file of generated timetables and registrations,
 * and checks the JSON that the scene writes to StreamingAssets. Another serves only the
 * academic-year request from a raw TcpListener and drops every other connection. The last relies
 * on SceneTest's unreachable default URL. Both of these expect that no file is written.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;

public class TimetableTests : SceneTest
{
    /// <summary>
    /// Where the scene writes the downloaded timetable.
    /// </summary>
    string written => Path.Combine(data, "StreamingAssets", "timetable_new2.json");

    /// <summary>
    /// Builds one event in the API's shape: an address, the weekday code as a string, a begin time,
    /// one group and the lecture type.
    /// </summary>
    static object ev(string address, int day, string time) => new { location = new { address }, time = new { begin_time = time, weekday = new { code = day.ToString() } }, group_uuids = new[] { "g" }, event_type = new { code = "lecture" } };

    [Fact]
    public void TheBuildingsEventsAreDownloadedAndWritten()
    {
        // Four events are kept among 130 timetables: indexes 0, 99, 104 and 120, on weekdays 1, 2,
        // 5 and 6, each with its registration group sizes.
        var kept = new (int i, int day, string room, string start, int[] sizes)[] { (0, 1, "1037", "08:15", new[] { 42, 18 }), (99, 2, "2030", "10:15", new[] { 20 }), (104, 5, "1037", "14:15", new[] { 7 }), (120, 6, "1037", "16:15", new[] { 9 }) };
        // Every timetable also carries an event at another address, which must be left out of the
        // result.
        var timetables = Enumerable.Range(0, 130).Select(i => new
        {
            uuid = "t" + i,
            info = new { year = new { code = "2026" } },
            course_events = new[] { new { info = new { title = new { en = "C" + i, et = "K" + i }, course_version_uuid = "cv" + i },
                events = kept.Where(k => k.i == i).Select(k => ev("Sample Street 2 - " + k.room, k.day, k.start)).Append(ev("Other Road 5", 1, "08:15")) } }
        });
        // Registrations are keyed by course version uuid, with one entry per group size.
        var registrations = kept.ToDictionary(k => "cv" + k.i, k => k.sizes.Select(n => new { current_size = n }));
        Directory.CreateDirectory(data);
        string file = Path.Combine(data, "api.json");
        File.WriteAllText(file, JsonSerializer.Serialize(new { year = new { academic_year = new { code = "2026" } }, timetables, registrations }));
        // Binding port 0 gets a free port from the OS, which is then released for the API to use.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The API is started by invoking its entry point with the port and the path of the JSON
        // file.
        var entry = Assembly.Load("TimetableApi").EntryPoint;
        // Ready once it says it listens: a connection made while HttpListener starts can crash it.
        var said = new StringWriter();
        var console = Console.Out;
        // Console output is captured in a synchronized writer because the API writes from another
        // thread; the original writer is restored afterwards.
        Console.SetOut(TextWriter.Synchronized(said));
        new Thread(() => entry.Invoke(null, new object[] { new[] { port.ToString(), file } })) { IsBackground = true }.Start();
        Assert.True(SpinWait.SpinUntil(() => said.ToString().Contains("listening"), 10000));
        Console.SetOut(console);

        options.timetableUrl = "http://127.0.0.1:" + port + "/";
        startScene();
        // Frames.Until waits until the scene has written the file.
        Assert.True(Frames.Until(() => File.Exists(written)));
        var timetable = JsonUtility.FromJson<TimetableJson>(File.ReadAllText(written));
        // Only weekdays 1 to 5 are read, so the day 6 event at index 120 is absent from both
        // sides.
        var found = Enumerable.Range(1, 5).SelectMany(d => timetable.getDayByNumber(d).Rooms.SelectMany(r => r.subjects.Select(s => (d, r.Id, s.start, s.en, s.et, s.students))));
        // One entry per registration group, each with that group's size.
        var expected = kept.Take(3).SelectMany(k => k.sizes.Select(n => (k.day, "Sample Street 2 - " + k.room, k.start, "C" + k.i, "K" + k.i, n)));
        // Sorting both sequences makes the comparison independent of room and day order.
        Assert.Equal(expected.OrderBy(e => e), found.OrderBy(f => f));
    }

    [Fact]
    public void AFailingBatchEndsTheDownloadAndNothingIsWritten()
    {
        // Answers the academic year, then drops every other connection unanswered: a network error.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Counts connections other than the academic-year request.
        int batches = 0;
        new Thread(() =>
        {
            try
            {
                while (true)
                    using (var client = server.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        // Reads only the request line; a request for anything other than the year
                        // is counted, and its connection is closed without a reply when the using
                        // block ends.
                        if (!new StreamReader(stream).ReadLine().StartsWith("GET /api/academic/year")) { Interlocked.Increment(ref batches); continue; }
                        string body = "{\"academic_year\":{\"code\":\"2026\"}}";
                        // Content-Length uses the string length, which equals the byte count
                        // because the body is ASCII.
                        var answer = System.Text.Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        stream.Write(answer, 0, answer.Length);
                    }
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();

        options.timetableUrl = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
        startScene();
        // The first failed batch logs this error.
        Assert.True(Frames.Until(() => logged("Error near getting courses")));
        // Steps 50 more frames, sleeping between them so that any further request would have time
        // to arrive; a single batch request shows the download stopped after the failure.
        for (int i = 0; i < 50; i++) { Engine.Step(0.05f); Thread.Sleep(10); }
        Assert.Equal(1, batches);
        Assert.False(File.Exists(written));
        // Stopping the listener makes AcceptTcpClient throw a SocketException, which ends the
        // server thread.
        server.Stop();
    }

    [Fact]
    public void WithoutServerNothingIsWritten()
    {
        startScene();
        // SceneTest's default URL points at port 1 on loopback, where nothing listens, so the
        // academic-year request fails.
        Assert.True(Frames.Until(() => logged("Couldnt get academic year info")));
        Engine.Advance(5);
        Assert.False(File.Exists(written));
    }
}
