// Stand-in for Unity: vectors, rotations, colours, curves and the maths and random helpers.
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
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            var h = (float) Math.PI / 360f;
            float sx = MathF.Sin(euler.x * h), cx = MathF.Cos(euler.x * h);
            float sy = MathF.Sin(euler.y * h), cy = MathF.Cos(euler.y * h);
            float sz = MathF.Sin(euler.z * h), cz = MathF.Cos(euler.z * h);
            return new Quaternion(
                sx * cy * cz + cx * sy * sz,
                cx * sy * cz - sx * cy * sz,
                cx * cy * sz - sx * sy * cz,
                cx * cy * cz + sx * sy * sz);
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

        public static Color white => new Color(1, 1, 1, 1);

        public static Color operator -(Color c, Color d) => new Color(c.r - d.r, c.g - d.g, c.b - d.b, c.a - d.a);

        public static Color Lerp(Color c, Color d, float t)
        {
            return new Color(Mathf.Lerp(c.r, d.r, t), Mathf.Lerp(c.g, d.g, t), Mathf.Lerp(c.b, d.b, t), Mathf.Lerp(c.a, d.a, t));
        }
    }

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

    public class AnimationCurve
    {
        readonly Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys;
        }

        /// <summary>
        /// Keys are joined by straight lines in this stub, unlike Unity, where keys built from only
        /// a time and a value get flat tangents and the curve eases in and out between them. Before
        /// the first key and after the last, both give that key's value.
        /// </summary>
        public float Evaluate(float time)
        {
            for (int i = 1; i < m_Keys.Length; ++i)
                if (time < m_Keys[i].time)
                    return Mathf.Lerp(m_Keys[i - 1].value, m_Keys[i].value, (time - m_Keys[i - 1].time) / (m_Keys[i].time - m_Keys[i - 1].time));
            return m_Keys[m_Keys.Length - 1].value;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (s_Random.Next(0x1000001) / (float) 0x1000000);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? s_Random.Next(minInclusive, maxExclusive) : minInclusive;
        }
    }
}
