// Stand-in for the Unity engine (UnityEngine): AnimationCurve (Hermite curve through keyframes, as Unity
// evaluates it) and Gradient (colour and alpha keys, blended linearly).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            // The caller's array is kept and sorted in place, so later changes to that array
            // change the curve, whereas Unity's AnimationCurve copies the keys it is given.
            m_Keys = keys ?? new Keyframe[0];
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        // Before the first key and after the last the end values hold (Unity's default clamp).
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            Keyframe last = m_Keys[m_Keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 0;
            while (m_Keys[i + 1].time < time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i];
            Keyframe k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            // Any number of keys is accepted here, while Unity's Gradient holds at most eight
            // colour keys and eight alpha keys.
            set { m_ColorKeys = Sorted(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = Sorted(value); }
        }

        static T[] Sorted<T>(T[] keys)
        {
            T[] copy = (T[])(keys ?? new T[0]).Clone();
            Array.Sort(copy, (a, b) => Time(a).CompareTo(Time(b)));
            return copy;
        }

        static float Time(object key)
        {
            return key is GradientColorKey ? ((GradientColorKey)key).time : ((GradientAlphaKey)key).time;
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                c = m_ColorKeys[0].color;
                for (int i = 0; i < m_ColorKeys.Length; i++)
                {
                    GradientColorKey k = m_ColorKeys[i];
                    if (time <= k.time)
                    {
                        if (i == 0)
                        {
                            c = k.color;
                        }
                        else
                        {
                            GradientColorKey p = m_ColorKeys[i - 1];
                            float t = k.time > p.time ? (time - p.time) / (k.time - p.time) : 1f;
                            c = Color.Lerp(p.color, k.color, t);
                        }
                        break;
                    }
                    c = k.color;
                }
            }
            float a = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                a = m_AlphaKeys[0].alpha;
                for (int i = 0; i < m_AlphaKeys.Length; i++)
                {
                    GradientAlphaKey k = m_AlphaKeys[i];
                    if (time <= k.time)
                    {
                        if (i > 0)
                        {
                            GradientAlphaKey p = m_AlphaKeys[i - 1];
                            float t = k.time > p.time ? (time - p.time) / (k.time - p.time) : 1f;
                            a = Mathf.Lerp(p.alpha, k.alpha, t);
                        }
                        else
                        {
                            a = k.alpha;
                        }
                        break;
                    }
                    a = k.alpha;
                }
            }
            c.a = a;
            return c;
        }
    }
}
