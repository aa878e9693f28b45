// Stand-in of the Unity engine: AnimationCurve and its Keyframe (Hermite curve, clamped at both ends).
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        // Get and set copy the array; keys are kept sorted by time.
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                int[] order = new int[k.Length];
                for (int i = 0; i < order.Length; i++) order[i] = i;
                Array.Sort(order, (a, b) => k[a].time != k[b].time ? k[a].time.CompareTo(k[b].time) : a.CompareTo(b));
                m_Keys = new Keyframe[k.Length];
                for (int i = 0; i < order.Length; i++) m_Keys[i] = k[order[i]];
            }
        }

        public int length => m_Keys.Length;
        public Keyframe this[int index] => m_Keys[index];

        /// <summary>
        /// Times before the first key or after the last always give that key's value here, because
        /// this stub has no preWrapMode or postWrapMode; in Unity those can also make a curve loop
        /// or ping-pong.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 0;
            while (time > m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            float m0 = k0.outTangent, m1 = k1.inTangent;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * m0
                 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * m1;
        }
    }
}
