// Stand-in for the Unity engine (not Unity): the host's side. It loads a scene that the host put together
// in code (Play), runs frames (Step), presses keys and unloads the scene, with the order of calls that the
// project's scripts rely on: Awake, Start before the first Update, Update, Invoke, coroutines,
// OnRenderImage, end of frame, OnDestroy when an object is destroyed or the scene unloaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.Profiling;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly HashSet<string> pressed = new HashSet<string>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Camera, RenderTexture[]> cameraTargets = new Dictionary<Camera, RenderTexture[]>();

        /// <summary>False while the host puts the scene together: Awake waits until Play.</summary>
        public static bool playing { get; private set; }

        /// <summary>The host's gizmo toggle: OnDrawGizmos runs each frame while it is on.</summary>
        public static bool drawGizmos;

        internal sealed class PendingInvoke
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public readonly float due;
            public PendingInvoke(MonoBehaviour owner, string method, float due) { this.owner = owner; this.method = method; this.due = due; }
        }

        public static void Play()
        {
            playing = true;
            foreach (var c in components.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy) awaken(c);
        }

        /// <summary>Holds these keys down through the next frame (KeyCode names or Input.GetKey strings).</summary>
        public static void Press(params string[] keys)
        {
            foreach (var key in keys) pressed.Add(Input.normalize(key));
        }

        /// <summary>Runs frames of the given length until that much game time has passed.</summary>
        public static void Advance(float seconds, float frame = 0.05f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-4f) Step(frame);
        }

        /// <summary>One frame; the game clock moves by seconds times Time.timeScale.</summary>
        public static void Step(float seconds)
        {
            // The frame length is used as given, while Unity caps Time.deltaTime at
            // Time.maximumDeltaTime.
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.beginFrame(pressed);
            pressed.Clear();
            Debug.linesDrawn.Clear();
            components.RemoveAll(c => c.destroyed);

            // Step calls no LateUpdate or FixedUpdate, which Unity also runs each frame.
            var live = components.Where(c => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).ToArray();
            foreach (var c in live)
            {
                if (c.awoken && !c.started && isLive(c)) { c.started = true; call(c, "Start"); }
            }
            foreach (var c in live)
                if (c.started && isLive(c)) call(c, "Update");

            foreach (var invoke in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.owner) call(invoke.owner, invoke.method);
            }
            resume(false);

            foreach (var cam in Object.FindObjectsOfType<Camera>().Where(cam => cam.enabled))
            {
                RenderTexture[] targets;
                if (!cameraTargets.TryGetValue(cam, out targets))
                {
                    var rect = cam.pixelRect;
                    cameraTargets[cam] = targets = new[] { cam.targetTexture ?? new RenderTexture((int)rect.width, (int)rect.height, 24), new RenderTexture((int)rect.width, (int)rect.height, 24) };
                }
                foreach (var c in cam.GetComponents<MonoBehaviour>().Where(isLive)) call(c, "OnRenderImage", targets[0], targets[1]);
            }
            if (drawGizmos)
                foreach (var c in Object.FindObjectsOfType<MonoBehaviour>()) call(c, "OnDrawGizmos");
            resume(true);

            // Writes one line of plain text per frame, unlike Unity, whose binary log holds
            // profiler samples in its own binary format.
            if (Profiler.enabled && Profiler.enableBinaryLog && !string.IsNullOrEmpty(Profiler.logFile))
            {
                string path = Path.Combine(Application.dataPath, Profiler.logFile);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, "frame " + Time.frameCount + " time " + Time.time + " components " + components.Count + "\n", Encoding.UTF8);
            }
        }

        /// <summary>Unloads the scene: objects, time, input, coroutines, invokes and logs are gone.</summary>
        public static void Unload()
        {
            foreach (var o in objects.ToArray()) o.destroyTree(false);
            foreach (var c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            routines.Clear();
            invokes.Clear();
            pressed.Clear();
            cameraTargets.Clear();
            Input.beginFrame(pressed);
            Debug.linesDrawn.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            RenderTexture.active = null;
            Profiler.enabled = Profiler.enableBinaryLog = false;
            Profiler.logFile = null;
            playing = false;
        }

        static bool isLive(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static void awaken(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            call(c, "Awake");
        }

        internal static void awakenTree(GameObject go)
        {
            if (!playing || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) awaken(c);
            foreach (var child in go.transform.children.ToArray()) awakenTree(child.gameObject);
        }

        internal static MethodInfo findMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            return methods[key] = found;
        }

        /// <summary>Calls a message method by name; an exception is logged and ends only that call.</summary>
        internal static void call(Component c, string name, params object[] args)
        {
            var method = findMethod(c.GetType(), name);
            if (method == null) return;
            try
            {
                var result = method.Invoke(c, method.GetParameters().Length == 0 ? null : args);
                // Any message that returns an IEnumerator, Update included, starts a coroutine
                // here, while Unity refuses to run Update as a coroutine.
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            routines.Add(co);
            advance(co);
            return co;
        }

        static void advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            var current = co.routine.Current;
            co.frame = Time.frameCount;
            co.wait = current is IEnumerator nested ? co.owner.StartCoroutine(nested) : current;
            if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        static bool ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.wait is WaitForSeconds) return Time.frameCount > co.frame && Time.time >= co.resumeAt - 1e-5f;
            if (co.wait is Coroutine other) return other.done;
            if (co.wait is AsyncOperation op) return op.isDone;
            return Time.frameCount > co.frame;
        }

        static void resume(bool endOfFrame)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (ready(co, endOfFrame)) advance(co);
            }
            routines.RemoveAll(co => co.done);
        }

        internal static void stopInactiveRoutines()
        {
            foreach (var co in routines)
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool finished;
        public bool isDone { get { return finished; } internal set { finished = value; } }
    }
}
