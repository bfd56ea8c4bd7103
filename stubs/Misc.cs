// Stands in for the Unity engine's Time, Input, PlayerPrefs, Debug and Gizmos.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The seconds since the start, at the beginning of this frame.</summary>
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { A, D, S, W, LeftArrow, RightArrow, UpArrow, DownArrow, Space }

    /// <summary>The keys that the host holds in each frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        internal static void NextFrame(IEnumerable<KeyCode> keys)
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
    }

    /// <summary>Saved values, kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out var v) ? (int)v : defaultValue; }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out var v) ? (float)v : defaultValue; }

        public static void SetFloat(string key, float value) { values[key] = value; }
    }

    public static class Debug
    {
        public static void LogWarning(object message) { Engine.Print("Warning: " + message); }

        public static void LogError(object message) { Engine.Print("Error: " + message); }

        /// <summary>
        /// Draws nothing here, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing here, unlike Unity, which draws a wire sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
