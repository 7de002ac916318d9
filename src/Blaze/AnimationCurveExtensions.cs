using UnityEngine;

namespace Blaze
{
    public static class AnimationCurveExtensions
    {
        /// <summary>
        /// The time of the last key, or 0 for a curve without keys.
        /// </summary>
        public static float Length(this AnimationCurve curve)
        {
            return curve.keys.Length == 0 ? 0 : curve.keys[curve.keys.Length - 1].time;
        }

        public static bool IsLooping(this AnimationCurve curve)
        {
            return curve.postWrapMode == WrapMode.Loop || curve.postWrapMode == WrapMode.PingPong;
        }
    }
}
