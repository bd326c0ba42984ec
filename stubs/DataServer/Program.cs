// Stand-in for the building's live data server, which cannot be had: a TCP server on 127.0.0.1
// that sends message lines, first from an optional file, then from standard input, to every client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: DataServer PORT [FILE]");
    return 1;
}
var gate = new object();
var lines = new List<string>(args.Length > 1 ? File.ReadAllLines(args[1]) : new string[0]);
var clients = new List<Socket>();

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"DataServer listening on 127.0.0.1:{port}");
new Thread(() =>
{
    while (true)
    {
        Socket client = listener.AcceptSocket();
        client.SendTimeout = 5000;
        Console.WriteLine($"Client connected: {client.RemoteEndPoint}");
        lock (gate)
        {
            // Every line so far, then the new ones as they come.
            if (lines.TrueForAll(line => TrySend(client, line)))
            {
                clients.Add(client);
            }
        }
    }
}) { IsBackground = true }.Start();

string typed;
while ((typed = Console.ReadLine()) != null)
{
    lock (gate)
    {
        lines.Add(typed);
        clients.RemoveAll(client => !TrySend(client, typed));
    }
}
// Standard input has ended: keep serving what was read until stopped.
Thread.Sleep(Timeout.Infinite);
return 0;

static bool TrySend(Socket client, string line)
{
    try
    {
        client.Send(Encoding.UTF8.GetBytes(line + "\n"));
        return true;
    }
    catch (Exception)
    {
        client.Close();
        return false;
    }
}
