// Stand-in for the Unity engine (not Unity): the profiler. While enabled with enableBinaryLog, each frame
// appends one record to logFile (a relative path lies under Application.dataPath); see Engine.Step.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static string logFile { get; set; }
        public static bool enableBinaryLog { get; set; }
        public static bool enabled { get; set; }
    }
}
