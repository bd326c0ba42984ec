/*
 * Start begins an asynchronous connect. connectCallback, receive and receiveCallback then chain
 * one read after another, decoding UTF-8 and queueing each whole line. Update prints queued logs
 * and passes each queued line to ProcessContent. ProcessContent sends the channel and data of each
 * message to Subject.Notify. A failed connect or read is logged and closes the socket.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using SimpleJSON;
using UnityEngine;

// Client of the building's live data server: newline-ended JSON messages arrive on socket threads
// and are handed to the observers on the main thread in Update.
public class AsyncClient : MonoBehaviour
{
    public string host = "127.0.0.1";
    public int port = 5000;

    public GenericSubject Subject { get; private set; }

    private StateObserver stateObserver;
    private readonly ConcurrentQueue<string> messages = new ConcurrentQueue<string>();
    private readonly ConcurrentQueue<string> logs = new ConcurrentQueue<string>();
    /// <summary>
    /// One decoder serves every read, so a UTF-8 character cut between two reads is held back and
    /// completed by the next one.
    /// </summary>
    private readonly Decoder decoder = Encoding.UTF8.GetDecoder();

    void Awake()
    {
        // Here, not in Start: observers attach in their own Start.
        Subject = new GenericSubject();
        stateObserver = new StateObserver(this);
    }

    void Start()
    {
        try
        {
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            // Only errors thrown at once are caught here; a connect that fails later is reported
            // in connectCallback.
            socket.BeginConnect(host, port, connectCallback, new StateObject { workSocket = socket });
        }
        catch (Exception e)
        {
            Debug.Log("AsyncClient could not connect to " + host + ":" + port + ": " + e.Message);
        }
    }

    void Update()
    {
        string text;
        while (logs.TryDequeue(out text))
        {
            Debug.Log(text);
        }
        while (messages.TryDequeue(out text))
        {
            // An empty line, or one holding only the \r of a CRLF ending, is skipped.
            if (!string.IsNullOrWhiteSpace(text))
            {
                ProcessContent(text);
            }
        }
    }

    public void ProcessContent(string content)
    {
        JSONNode message;
        try
        {
            message = JSON.Parse(content);
        }
        catch (Exception e)
        {
            Debug.Log("AsyncClient dropped a message that is not valid JSON: " + e.Message);
            return;
        }
        // {"channel":"rooms","data":{"a":1}} gives observers "rooms" and the text {"a":1}. A
        // missing channel gives "" and missing data gives "null".
        Subject.Notify(message["channel"].Value, message["data"].ToString());
    }

    // The callbacks below run on socket threads: they touch only the queues.
    private void connectCallback(IAsyncResult result)
    {
        StateObject state = (StateObject)result.AsyncState;
        try
        {
            state.workSocket.EndConnect(result);
        }
        catch (Exception e)
        {
            logs.Enqueue("AsyncClient could not connect to " + host + ":" + port + ": " + e.Message);
            state.workSocket.Close();
            return;
        }
        logs.Enqueue("AsyncClient connected to " + host + ":" + port);
        receive(state);
    }

    private void receive(StateObject state)
    {
        try
        {
            state.workSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, receiveCallback, state);
        }
        catch (Exception e)
        {
            connectionLost(state, e.Message);
        }
    }

    private void receiveCallback(IAsyncResult result)
    {
        StateObject state = (StateObject)result.AsyncState;
        int read;
        try
        {
            read = state.workSocket.EndReceive(result);
        }
        catch (Exception e)
        {
            connectionLost(state, e.Message);
            return;
        }
        if (read == 0)
        {
            connectionLost(state, "closed by the server");
            return;
        }
        char[] chars = new char[decoder.GetCharCount(state.buffer, 0, read)];
        decoder.GetChars(state.buffer, 0, read, chars, 0);
        state.sb.Append(chars);
        string text = state.sb.ToString();
        int start = 0;
        int end;
        // Complete lines are queued. From buffered text "a\nb", "a" is queued and "b" stays in sb
        // for the next read.
        while ((end = text.IndexOf('\n', start)) >= 0)
        {
            messages.Enqueue(text.Substring(start, end - start));
            start = end + 1;
        }
        state.sb.Remove(0, start);
        // Receiving again only after this read is handled keeps just one read pending, so state is
        // never used by two reads at once.
        receive(state);
    }

    private void connectionLost(StateObject state, string reason)
    {
        logs.Enqueue("AsyncClient connection lost: " + reason);
        state.workSocket.Close();
    }
}
