// Stand-in for Unity's maths types: Vector2, Vector3, Quaternion, Mathf, Color, Rect and Random.
// Unity's conventions are kept (y up, forward is +z, a positive turn about y goes from +z to +x);
// System.Numerics does the quaternion work.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Vector2, Vector3, Color and Rect are plain field structs with component-wise arithmetic.
    /// Each Quaternion operation converts to System.Numerics.Quaternion, calls the matching method
    /// there and converts back. Transform in Object.cs builds world positions and rotations from
    /// these types.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Unscale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        internal N.Vector3 ToNumerics()
        {
            return new N.Vector3(x, y, z);
        }

        internal static Vector3 FromNumerics(N.Vector3 v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public override string ToString()
        {
            return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        Quaternion(N.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        N.Quaternion Numerics
        {
            get { return new N.Quaternion(x, y, z, w); }
        }

        public static Quaternion identity
        {
            get { return new Quaternion(N.Quaternion.Identity); }
        }

        // Unity's order: about z, then x, then y.
        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(euler.y * Mathf.Deg2Rad, euler.x * Mathf.Deg2Rad, euler.z * Mathf.Deg2Rad));
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            return new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.ToNumerics()), angle * Mathf.Deg2Rad));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(N.Quaternion.Normalize(N.Quaternion.Slerp(a.Numerics, b.Numerics, Mathf.Clamp01(t))));
        }

        // The rotation that turns +z to the direction, keeping y up; identity for a zero vector.
        public static Quaternion LookRotation(Vector3 forward)
        {
            float length = forward.magnitude;
            if (length < 1e-6f)
            {
                return identity;
            }
            float yaw = (float)Math.Atan2(forward.x, forward.z);
            float pitch = -(float)Math.Asin(Math.Clamp(forward.y / length, -1f, 1f));
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(yaw, pitch, 0));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(N.Quaternion.Inverse(q.Numerics));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.Numerics * b.Numerics);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            return Vector3.FromNumerics(N.Vector3.Transform(v.ToNumerics(), q.Numerics));
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // Both ends can come out.
        public static float Range(float min, float max)
        {
            return min + (max - min) * random.Next(0, (1 << 24) + 1) / (float)(1 << 24);
        }

        // The upper end is left out.
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }
}
