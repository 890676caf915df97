// Stand-in for UnityEngine: keys, input, behaviours, time and vectors, as far as the plug-in calls
// them. PlayerLoop.Frame is the host's part: it runs one frame and updates every behaviour.
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304,
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> Held = [];
        internal static HashSet<KeyCode> Down = [];
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
    }

    public abstract class MonoBehaviour
    {
        internal static readonly List<MonoBehaviour> Live = [];
        protected MonoBehaviour() => Live.Add(this);
    }

    public static class PlayerLoop
    {
        /// <summary>Called once a frame, before the behaviours, as the game's own updates.</summary>
        public static event Action? GameUpdate;

        /// <summary>One frame of <paramref name="seconds"/>, with <paramref name="keys"/> down in it.</summary>
        public static void Frame(float seconds, params KeyCode[] keys)
        {
            Time.time += seconds;
            Input.Down = [.. keys];
            Input.Held = [.. keys];
            GameUpdate?.Invoke();
            foreach (var behaviour in MonoBehaviour.Live.ToList())
                behaviour.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(behaviour, null);
            Input.Down = [];
            Input.Held = [];
        }
    }
}
