// Stand-in for the Unity engine's value types (UnityEngine): vectors, rotations, colours, curves,
// and the Time, Mathf and Debug statics. Not the engine.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    /// <summary>
    /// Kept as its Euler angles, which is all that is read of it here.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float LerpUnclamped(float a, float b, float t)
        {
            return a + (b - a) * t;
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Interpolates linearly between keys (no tangents); Loop and PingPong wrap the time outside
    /// the keys, any other mode clamps it.
    /// </summary>
    public class AnimationCurve
    {
        private Keyframe[] keyframes;
        public WrapMode preWrapMode = WrapMode.ClampForever;
        public WrapMode postWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// A copy, both ways, as in Unity.
        /// </summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])keyframes.Clone(); }
            set { keyframes = (Keyframe[])value.Clone(); }
        }

        public float Evaluate(float time)
        {
            if (keyframes.Length == 0)
                return 0;
            float start = keyframes[0].time;
            float span = keyframes[keyframes.Length - 1].time - start;
            WrapMode wrapMode = time < start ? preWrapMode : postWrapMode;
            if (span > 0 && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong))
            {
                float cycles = (float)Math.Floor((time - start) / span);
                time -= cycles * span;
                if (wrapMode == WrapMode.PingPong && Math.Abs(cycles % 2) == 1)
                    time = 2 * start + span - time;
            }
            if (time <= start)
                return keyframes[0].value;
            for (int i = 1; i < keyframes.Length; i++)
            {
                if (time <= keyframes[i].time)
                    return Mathf.LerpUnclamped(keyframes[i - 1].value, keyframes[i].value, (time - keyframes[i - 1].time) / (keyframes[i].time - keyframes[i - 1].time));
            }
            return keyframes[keyframes.Length - 1].value;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Here it can be set from within this assembly, whereas in Unity only the engine sets it,
        /// once per frame.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // This stub writes to standard output, where Unity writes to its console and log.
            // LogError below writes to standard error.
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
