// Stand-in for the Unity engine's AnimationCurve, written from the game's calls: a cubic Hermite
// curve through its keys, clamped to the first and last key outside them.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            Keyframe first = keys[0];
            Keyframe last = keys[keys.Length - 1];
            if (time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }
            int index = 0;
            while (index < keys.Length - 2 && time >= keys[index + 1].time)
            {
                index++;
            }
            Keyframe start = keys[index];
            Keyframe end = keys[index + 1];
            if (float.IsInfinity(start.outTangent) || float.IsInfinity(end.inTangent))
            {
                return start.value;
            }
            float span = end.time - start.time;
            float s = (time - start.time) / span;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            // Key weights play no part here, while Unity's weighted tangent mode reshapes the
            // segment between the two keys.
            return h00 * start.value + h10 * span * start.outTangent + h01 * end.value + h11 * span * end.inTangent;
        }
    }
}
