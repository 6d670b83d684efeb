// Stand-in for Unity's engine (UnityEngine): math types (vectors, quaternion, color, rect, bounds, ray, Mathf, Random, LayerMask).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float p_x, float p_y)
        {
            x = p_x;
            y = p_y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public static Vector2 operator +(Vector2 p_a, Vector2 p_b) { return new Vector2(p_a.x + p_b.x, p_a.y + p_b.y); }
        public static Vector2 operator *(Vector2 p_a, float p_d) { return new Vector2(p_a.x * p_d, p_a.y * p_d); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float p_x, float p_y, float p_z)
        {
            x = p_x;
            y = p_y;
            z = p_z;
        }

        public float this[int p_index]
        {
            // Any index other than 0 or 1 reads or writes z here, where Unity throws an
            // IndexOutOfRangeException for indices outside 0 to 2.
            get { return p_index == 0 ? x : p_index == 1 ? y : z; }
            set { if (p_index == 0) x = value; else if (p_index == 1) y = value; else z = value; }
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1E-05f ? this / m : zero; } }

        public static float Distance(Vector3 p_a, Vector3 p_b) { return (p_a - p_b).magnitude; }
        public static float Dot(Vector3 p_a, Vector3 p_b) { return p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z; }
        public static Vector3 Cross(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.y * p_b.z - p_a.z * p_b.y, p_a.z * p_b.x - p_a.x * p_b.z, p_a.x * p_b.y - p_a.y * p_b.x); }
        public static Vector3 Scale(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z); }
        public static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t) { return p_a + (p_b - p_a) * Mathf.Clamp01(p_t); }
        public static Vector3 Min(Vector3 p_a, Vector3 p_b) { return new Vector3(Math.Min(p_a.x, p_b.x), Math.Min(p_a.y, p_b.y), Math.Min(p_a.z, p_b.z)); }
        public static Vector3 Max(Vector3 p_a, Vector3 p_b) { return new Vector3(Math.Max(p_a.x, p_b.x), Math.Max(p_a.y, p_b.y), Math.Max(p_a.z, p_b.z)); }

        public static float Angle(Vector3 p_from, Vector3 p_to)
        {
            // A zero-length argument normalizes to zero here, so the dot product is 0 and the
            // result is 90 degrees; Unity returns 0 in that case.
            return (float)Math.Acos(Mathf.Clamp(Dot(p_from.normalized, p_to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        }

        public static Vector3 operator +(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z); }
        public static Vector3 operator -(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z); }
        public static Vector3 operator -(Vector3 p_a) { return new Vector3(-p_a.x, -p_a.y, -p_a.z); }
        public static Vector3 operator *(Vector3 p_a, float p_d) { return new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d); }
        public static Vector3 operator *(float p_d, Vector3 p_a) { return p_a * p_d; }
        public static Vector3 operator /(Vector3 p_a, float p_d) { return new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float p_x, float p_y, float p_z, float p_w)
        {
            x = p_x;
            y = p_y;
            z = p_z;
            w = p_w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float p_angle, Vector3 p_axis)
        {
            Vector3 a = p_axis.normalized * (float)Math.Sin(p_angle * Mathf.Deg2Rad * 0.5f);
            return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(p_angle * Mathf.Deg2Rad * 0.5f));
        }

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float p_x, float p_y, float p_z)
        {
            return AngleAxis(p_y, Vector3.up) * AngleAxis(p_x, Vector3.right) * AngleAxis(p_z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 p_euler) { return Euler(p_euler.x, p_euler.y, p_euler.z); }
        public static Quaternion Inverse(Quaternion p_q) { return new Quaternion(-p_q.x, -p_q.y, -p_q.z, p_q.w); }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
                float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
                float pitch = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f)), yaw, roll = 0;
                if (Math.Abs(m12) < 0.9999f)
                {
                    yaw = (float)Math.Atan2(m02, m22);
                    roll = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    yaw = (float)Math.Atan2(-m20, m00);
                }
                return new Vector3(Mathf.Repeat(pitch * Mathf.Rad2Deg, 360f), Mathf.Repeat(yaw * Mathf.Rad2Deg, 360f), Mathf.Repeat(roll * Mathf.Rad2Deg, 360f));
            }
        }

        public static Quaternion operator *(Quaternion p_a, Quaternion p_b)
        {
            return new Quaternion(
                p_a.w * p_b.x + p_a.x * p_b.w + p_a.y * p_b.z - p_a.z * p_b.y,
                p_a.w * p_b.y + p_a.y * p_b.w + p_a.z * p_b.x - p_a.x * p_b.z,
                p_a.w * p_b.z + p_a.z * p_b.w + p_a.x * p_b.y - p_a.y * p_b.x,
                p_a.w * p_b.w - p_a.x * p_b.x - p_a.y * p_b.y - p_a.z * p_b.z);
        }

        public static Vector3 operator *(Quaternion p_q, Vector3 p_v)
        {
            Vector3 u = new Vector3(p_q.x, p_q.y, p_q.z);
            Vector3 t = 2f * Vector3.Cross(u, p_v);
            return p_v + p_q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float p_r, float p_g, float p_b)
        {
            r = p_r;
            g = p_g;
            b = p_b;
            a = 1f;
        }

        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92156863f, 0.015686275f); } }
        public static Color cyan { get { return new Color(0, 1, 1); } }
    }

    // Only GUI.Label takes one, and draws nothing.
    public struct Rect
    {
        /// <summary>
        /// The constructor keeps none of its arguments, unlike Unity's Rect, which stores position
        /// and size.
        /// </summary>
        public Rect(float p_x, float p_y, float p_width, float p_height)
        {
        }
    }

    public struct Bounds
    {
        Vector3 m_center, m_extents;

        public Bounds(Vector3 p_center, Vector3 p_size)
        {
            m_center = p_center;
            m_extents = p_size * 0.5f;
        }

        public Vector3 min { get { return m_center - m_extents; } }
        public Vector3 max { get { return m_center + m_extents; } }
        public Vector3 ClosestPoint(Vector3 p_point) { return Vector3.Max(min, Vector3.Min(max, p_point)); }
        public float SqrDistance(Vector3 p_point) { return (ClosestPoint(p_point) - p_point).sqrMagnitude; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 p_origin, Vector3 p_direction)
        {
            origin = p_origin;
            direction = p_direction.normalized;
        }

        public Vector3 GetPoint(float p_distance) { return origin + direction * p_distance; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float p_f) { return Math.Abs(p_f); }
        public static float Sin(float p_f) { return (float)Math.Sin(p_f); }
        public static float Tan(float p_f) { return (float)Math.Tan(p_f); }
        public static float Sqrt(float p_f) { return (float)Math.Sqrt(p_f); }
        public static float Pow(float p_f, float p_p) { return (float)Math.Pow(p_f, p_p); }
        public static float Floor(float p_f) { return (float)Math.Floor(p_f); }
        public static int FloorToInt(float p_f) { return (int)Math.Floor(p_f); }
        public static int CeilToInt(float p_f) { return (int)Math.Ceiling(p_f); }
        public static float Min(float p_a, float p_b) { return p_a < p_b ? p_a : p_b; }
        public static int Min(int p_a, int p_b) { return p_a < p_b ? p_a : p_b; }
        public static float Max(float p_a, float p_b) { return p_a > p_b ? p_a : p_b; }
        public static float Clamp(float p_v, float p_min, float p_max) { return p_v < p_min ? p_min : p_v > p_max ? p_max : p_v; }
        public static float Clamp01(float p_v) { return Clamp(p_v, 0f, 1f); }
        public static float Lerp(float p_a, float p_b, float p_t) { return p_a + (p_b - p_a) * Clamp01(p_t); }
        /// <summary>
        /// The result is not clamped to the range 0 to length afterwards, as Unity's Repeat does.
        /// </summary>
        public static float Repeat(float p_t, float p_length) { return p_t - Floor(p_t / p_length) * p_length; }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed 0 gives the same sequence on every run, unlike Unity, which seeds its
        /// generator differently each start.
        /// </summary>
        internal static System.Random s_random = new System.Random(0);

        /// <summary>
        /// NextDouble never returns 1, so 1 is excluded here, where Unity's value can be 1.
        /// </summary>
        public static float value { get { return (float)s_random.NextDouble(); } }
        public static float Range(float p_min, float p_max) { return p_min + (p_max - p_min) * value; }
        public static int Range(int p_min, int p_max) { return p_max <= p_min ? p_min : s_random.Next(p_min, p_max); }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "UI", 5 }, { "Player", 8 }, { "Tower", 9 }, { "Enemy", 10 }, { "Base", 11 }, { "EasterEgg", 12 }
        };

        public int value;

        public static int NameToLayer(string p_name)
        {
            int layer;
            // Names come only from this fixed table rather than from project settings; a name not
            // in it gives -1, as in Unity.
            return s_layers.TryGetValue(p_name, out layer) ? layer : -1;
        }
    }
}
