/*
 * Feeds the scene's network client newline-separated JSON over a loopback TCP socket. The tests
 * check that camera messages reach a test observer's log, that building messages spawn the given
 * head counts into rooms, that each entry of a state message is processed, and that a failed
 * connection is only logged. Frames.Until pumps engine frames in real time, which gives the client
 * time to receive data between frames.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

static class Frames
{
    /// <summary>
    /// Each pass advances 0.05 of game time and sleeps 10 ms of real time; after 10 real seconds it
    /// stops and reports whether done() holds at that point.
    /// </summary>
    public static bool Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            Engine.Step(0.05f);
            Thread.Sleep(10);
        }
        return done();
    }
}

public class FeedTests : SceneTest
{
    // A room that the scene does not have comes first; the others still apply.
    const string building = "{\"channel\":\"building\",\"data\":{\"z\":{\"name\":\"9999\",\"humanCount\":\"3\"},\"a\":{\"name\":\"1004\",\"humanCount\":\"8\"},\"b\":{\"name\":\"2030\",\"humanCount\":\"5\"}}}";

    [Fact]
    public void ServerMessagesReachTheirObserversAndSpawnPeople()
    {
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        options.port = ((IPEndPoint)server.LocalEndpoint).Port;
        startScene();
        Assert.True(Frames.Until(server.Pending));
        var client = server.AcceptSocket();
        // Sent in two pieces, cut inside a message and inside the bytes of "ü".
        var bytes = Encoding.UTF8.GetBytes("{\"channel\":\"radio\",\"data\":{}}\nnot json\n" + building + "\n{\"channel\":\"camera\",\"data\":{\"cam\":\"Füü\"}}\n");
        // The last seven bytes are the second byte of the first "ü", both bytes of the second "ü",
        // then the quote, two closing braces and the newline, so the first send ends in the middle
        // of a character.
        int cut = bytes.Length - 7;
        client.Send(bytes, 0, cut, SocketFlags.None);
        Frames.Until(() => logged("Notifying every building"));
        client.Send(bytes, cut, bytes.Length - cut, SocketFlags.None);
        Assert.True(Frames.Until(() => logged("IObserver Test{\"cam\":\"Füü\"}")));
        Assert.DoesNotContain(logs, l => l.Contains("Exception"));
        Engine.Advance(200);
        // Room 9999 is not in the scene and is skipped, while 1004 and 2030 get their humanCount
        // of 8 and 5.
        Assert.Equal(8, find<Room>("1004").actorsInRoom());
        Assert.Equal(5, find<Room>("2030").actorsInRoom());
        client.Close();
        server.Stop();
    }

    [Fact]
    public void StateBundleEntriesAreEachProcessed()
    {
        startScene();
        find<AsyncClient>("Passivescripts").ProcessContent("{\"channel\":\"state\",\"data\":{\"x\":" + building + ",\"y\":{\"channel\":\"camera\",\"data\":[7]}}}");
        Assert.True(logged("IObserver Test[7]"));
        Engine.Advance(200);
        Assert.Equal(8, find<Room>("1004").actorsInRoom());
        Assert.Equal(5, find<Room>("2030").actorsInRoom());
    }

    [Fact]
    public void WithoutServerTheClientLogsAndTheSceneRunsOn()
    {
        startScene();
        Assert.True(Frames.Until(() => logged("AsyncClient could not connect to 127.0.0.1:1")));
        Engine.Advance(100);
        Assert.DoesNotContain(logs, l => l.Contains("Exception"));
    }
}
