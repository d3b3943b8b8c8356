// Stand-in for the Unity engine's Time, Debug and Application, written from the game's calls. Time advances by
// a fixed step a frame; Debug writes a line to standard output (errors to standard error).
using System;

namespace UnityEngine
{
    public static class Time
    {
        public const float step = 0.02f;
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime = step;

        public static float realtimeSinceStartup
        {
            // Follows the fixed simulated step, not the wall clock as in Unity, so it does not
            // depend on how long a frame really takes.
            get { return unscaledTime; }
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
        }

        internal static void Advance()
        {
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledDeltaTime = step;
            unscaledTime += step;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public static class Application
    {
        public static string dataPath = "Assets";
        public static string persistentDataPath = "";
        public static bool quitRequested;

        public static void Quit()
        {
            // Only sets a flag here; Unity's Application.Quit shuts down the running player.
            quitRequested = true;
        }
    }
}
