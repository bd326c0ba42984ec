// The start: does the host's part. It puts the scene together (Scene.cs), lets Awake and Start run, then
// runs frames in real time and takes the user's keys and inspector settings as lines on standard input:
//   key x w | set Object/Component.field value | get Object/Component.field | call Object/Component.method args
//   wait seconds | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Builds the scene from command-line flags, applies Object/Component.field=value arguments through
/// Run, then starts play. A background thread queues standard-input lines. The main loop takes
/// queued lines between frames, steps the engine by a fixed 1/60 s and sleeps to keep near real
/// time. Run finds an Object/Component.member path by reflection for get, set and call, and convert
/// turns each text word into the type it is given to.
/// </summary>
public static class Program
{
    /// <summary>
    /// The game-time step of every frame, 1/60 s (about 16.7 ms); the loop also uses it to pace
    /// frames in real time.
    /// </summary>
    const float frame = 1 / 60f;

    public static int Main(string[] args)
    {
        var options = new SceneOptions();
        // Arguments such as Passivescripts/TimeManager.startTime=08:00:00 are kept aside and
        // applied after Build, once the objects they name exist.
        var settings = args.Where(a => a.Contains('=') && a.Contains('/')).ToList();
        // Flags are read in pairs, so a flag in last position, with no value after it, is ignored.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--host") options.host = args[i + 1];
            else if (args[i] == "--port") options.port = int.Parse(args[i + 1]);
            else if (args[i] == "--timetable-url") options.timetableUrl = args[i + 1];
            else if (args[i] == "--data") options.dataPath = args[i + 1];
            else if (args[i] == "--timescale") Time.timeScale = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
        }
        // Plain log messages print bare; warnings, errors and other types are prefixed, as in
        // "Warning: ...".
        Application.logMessageReceived += (message, stack, type) => Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
        Scene.Build(options);
        // Inspector settings given as Object/Component.field=value are set before play.
        foreach (var setting in settings)
        {
            int eq = setting.IndexOf('=');
            // The setting is split at the first '=', so the value itself may contain '='; what is
            // printed is Run's answer, including any "cannot ..." error.
            Console.WriteLine(Run("set " + setting.Substring(0, eq) + " " + setting.Substring(eq + 1)));
        }
        Engine.Play();

        var lines = new BlockingCollection<string>();
        // Reading on a background thread keeps the frame loop from blocking on ReadLine.
        // CompleteAdding at end of input tells the loop that no more lines will come.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // Game time (Time.time) before which no further command is taken; 0 means no wait is
        // pending.
        float waitUntil = 0;
        var clock = Stopwatch.StartNew();
        double next = 0;
        while (true)
        {
            string command;
            // As in Unity, no input reaches a component before the first frame (Awake and Start) has run.
            while (Time.frameCount > 0 && Time.time >= waitUntil && lines.TryTake(out command))
            {
                command = command.Trim();
                if (command == "quit") return 0;
                if (command.StartsWith("wait "))
                {
                    // "wait 2" at Time.time 5 sets waitUntil to 7; the break leaves the later
                    // lines queued until then.
                    waitUntil = Time.time + float.Parse(command.Substring(5), CultureInfo.InvariantCulture);
                    break;
                }
                if (command.Length > 0) Console.WriteLine(Run(command));
            }
            // IsCompleted is true only once input has ended and every queued line has been taken,
            // so the program ends after the last line and any pending wait.
            if (lines.IsCompleted && Time.time >= waitUntil) return 0;
            Engine.Step(frame);
            next += frame;
            // next moves on 1/60 s per frame. After 3 frames it is 0.05 s, so if 0.03 s have
            // passed the loop sleeps 20 ms. When the loop is behind, sleep is not positive and
            // frames run back to back to catch up.
            int sleep = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
        }
    }

    /// <summary>Runs one input line other than wait and quit, and returns what it prints.</summary>
    public static string Run(string line)
    {
        // Runs of spaces count as one separator. An empty line leaves words empty, so words[0]
        // throws and the catch answers "cannot".
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words[0] == "key")
            {
                Engine.Press(words.Skip(1).ToArray());
                return "pressed " + string.Join(" ", words.Skip(1));
            }
            // Passivescripts/TimeManager.startTime splits at the first '/' and the last '.',
            // giving object Passivescripts, component TimeManager and member startTime. A path
            // without '/' makes Substring throw.
            int slash = words[1].IndexOf('/'), dot = words[1].LastIndexOf('.');
            var go = GameObject.Find(words[1].Substring(0, slash));
            string componentName = words[1].Substring(slash + 1, dot - slash - 1), member = words[1].Substring(dot + 1);
            // The component is matched by its simple type name; if none matches, First throws and
            // the catch reports it.
            object target = go.GetComponents<Component>().First(c => c.GetType().Name == componentName);
            var type = target.GetType();
            // A public field is used before a property. When neither exists, property is null and
            // get or set throws into the catch.
            var field = type.GetField(member);
            var property = type.GetProperty(member);
            if (words[0] == "get")
                return words[1] + " = " + (field != null ? field.GetValue(target) : property.GetValue(target));
            if (words[0] == "set")
            {
                // The value is rejoined from the remaining words, so "set X/Y.z a  b" stores "a b"
                // with a single space.
                string value = string.Join(" ", words.Skip(2));
                if (field != null) field.SetValue(target, convert(value, field.FieldType));
                else property.SetValue(target, convert(value, property.PropertyType));
                return words[1] + " = " + value;
            }
            if (words[0] == "call")
            {
                var args = words.Skip(2).ToArray();
                // Takes the first public method with this name and argument count; each argument
                // is a single word converted to its parameter's type.
                var method = type.GetMethods().First(m => m.Name == member && m.GetParameters().Length == args.Length);
                var parameters = method.GetParameters();
                var result = method.Invoke(target, args.Select((a, i) => convert(a, parameters[i].ParameterType)).ToArray());
                return method.ReturnType == typeof(void) ? "called " + words[1] : words[1] + " returned " + result;
            }
            return "unknown command: " + words[0];
        }
        catch (Exception e)
        {
            // Invoke wraps an exception thrown inside the called method in
            // TargetInvocationException, so the inner message is the one shown.
            return "cannot " + line + ": " + (e is TargetInvocationException ? e.InnerException.Message : e.Message);
        }
    }

    /// <summary>
    /// Strings are returned as given, and enums are parsed by name, ignoring case. Other types go
    /// through Convert.ChangeType with the invariant culture, so "0.5" parses the same in every
    /// locale. A string that cannot be converted throws, and Run reports "cannot".
    /// </summary>
    static object convert(string value, Type type)
    {
        if (type == typeof(string)) return value;
        if (type.IsEnum) return Enum.Parse(type, value, true);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
