/*
 * Stand-in for Unity's coroutines, yield instructions, Time, Debug, Application, Cursor,
 * QualitySettings and GUI: simulated time at a fixed step, the log kept for the host, Quit ending
 * the host's loop, and GUI.Button answering the clicks the host gives.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        /// <summary>
        /// Waits on simulated unscaled time, which moves only when the host runs frames; Unity
        /// waits on the real clock.
        /// </summary>
        public override bool keepWaiting { get { return Time.unscaledTime < until - 1e-4f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator Routine;
        internal bool done;
        int resumeFrame;
        float resumeTime;
        Coroutine nested;
        CustomYieldInstruction custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Routine = routine; }

        internal void Tick()
        {
            if (nested != null && !nested.done) return;
            if (custom != null && custom.keepWaiting) return;
            if (Time.frameCount < resumeFrame || Time.time < resumeTime - 1e-4f) return;
            Advance();
        }

        internal void Advance()
        {
            nested = null; custom = null; resumeTime = 0f; resumeFrame = Time.frameCount + 1;
            bool more;
            try { more = Routine.MoveNext(); }
            catch (Exception e) { more = false; Debug.LogException(e); }
            if (!more) { done = true; owner.coroutines.Remove(this); return; }
            object current = Routine.Current;
            if (current is WaitForSeconds w) resumeTime = Time.time + w.seconds;
            else if (current is Coroutine c) nested = c;
            else if (current is CustomYieldInstruction y) custom = y;
            else if (current is IEnumerator e) nested = owner.StartCoroutine(e);
        }
    }

    public static class Time
    {
        static float scale = 1f;
        public static float timeScale { get { return scale; } set { scale = value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : Engine.FrameTime * scale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }

        internal static void Advance()
        {
            frameCount++;
            time += Engine.FrameTime * scale;
            unscaledTime += Engine.FrameTime;
        }

        internal static void Reset()
        {
            scale = 1f; fixedDeltaTime = 0.02f; time = 0f; unscaledTime = 0f; frameCount = 0;
        }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string message)
        {
            Engine.Log.Add((type, message));
            if (Engine.Echo) Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message);
        }
        public static void Log(object message) { Write(LogType.Log, message?.ToString()); }
        /// <summary>
        /// The context is ignored; Unity uses it to highlight the object from the console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
    }

    public enum SystemLanguage { English, Japanese }

    public static class Application
    {
        internal static bool quitRequested;
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Settable here for the host; in Unity this property is read-only.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; }
        /// <summary>True once Quit was called; the host's loop ends.</summary>
        public static bool hasQuit { get { return quitRequested; } }

        public static void Quit()
        {
            quitRequested = true;
            PlayerPrefs.Save();
        }

        internal static void Reset() { quitRequested = false; systemLanguage = SystemLanguage.English; }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        internal static int level;
        public static void SetQualityLevel(int index) { level = index; }
        public static int GetQualityLevel() { return level; }
    }

    public static class GUI
    {
        static readonly HashSet<string> clicks = new HashSet<string>();
        static readonly HashSet<string> clicking = new HashSet<string>();
        /// <summary>The labels drawn in the last OnGUI pass.</summary>
        public static readonly List<string> Labels = new List<string>();

        /// <summary>The host clicks the button with this text; GUI.Button answers true in the next OnGUI pass.</summary>
        public static void Click(string text) { clicks.Add(text); }

        public static bool Button(Rect position, string text) { return clicking.Remove(text); }
        public static void Label(Rect position, string text) { Labels.Add(text); }

        internal static void BeginPass() { clicking.Clear(); clicking.UnionWith(clicks); clicks.Clear(); Labels.Clear(); }
        internal static void EndPass() { clicking.Clear(); }
        internal static void Reset() { clicks.Clear(); clicking.Clear(); Labels.Clear(); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing, unlike Unity, which draws in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
