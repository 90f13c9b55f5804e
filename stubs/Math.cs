// Stand-in for the Unity engine, not the engine: the vector, rotation and number maths that the
// game's scripts call, written from their use.
using System;

namespace UnityEngine
{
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

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : new Vector3();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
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

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // The shortest rotation that turns from onto to; identity when either is a zero vector.
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            float lengths = from.magnitude * to.magnitude;
            if (lengths < 1e-6f)
            {
                return identity;
            }
            float dot = Vector3.Dot(from, to);
            Vector3 axis = Vector3.Cross(from, to);
            if (dot < -0.999999f * lengths)
            {
                // opposite vectors: half a turn about any axis square to from
                axis = Vector3.Cross(from, new Vector3(1f, 0f, 0f));
                if (axis.sqrMagnitude < 1e-6f * lengths)
                {
                    axis = Vector3.Cross(from, new Vector3(0f, 0f, 1f));
                }
                return Normalize(new Quaternion(axis.x, axis.y, axis.z, 0f));
            }
            return Normalize(new Quaternion(axis.x, axis.y, axis.z, lengths + dot));
        }

        internal static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            float half = degrees * MathF.PI / 360f;
            Vector3 v = axis * (MathF.Sin(half) / axis.magnitude);
            return new Quaternion(v.x, v.y, v.z, MathF.Cos(half));
        }

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        static Quaternion Normalize(Quaternion q)
        {
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // v + 2w(q x v) + 2 q x (q x v), q being the vector part
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
        public static float Round(float f) => MathF.Round(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        // A critically damped spring from current toward target, solved exactly over one
        // Time.deltaTime; the angles are taken the short way round.
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float offset = ((current - target) % 360f + 540f) % 360f - 180f;
            float omega = 2f / MathF.Max(smoothTime, 1e-4f);
            float t = Time.deltaTime;
            float decay = MathF.Exp(-omega * t);
            float drift = currentVelocity + omega * offset;
            currentVelocity = (currentVelocity - omega * drift * t) * decay;
            // Unity's SmoothDamp, which its SmoothDampAngle calls, approximates this exponential
            // with a polynomial and returns the target with zero velocity when a step would pass
            // it; this stub has no such check, so an approach with enough velocity can overshoot.
            return current - offset + (offset + drift * t) * decay;
        }
    }
}
