// Stand-in for UnityEngine's math types (Quaternion): plain, real math, Unity's conventions
// (left-handed, Y up, angles in degrees, Euler order: z, then x, then y).
using System;
using System.Globalization;

namespace UnityEngine;

/// <summary>
/// This stub defines no == or != operator and no indexer, unlike Unity's Quaternion, whose ==
/// compares the two rotations by their dot product.
/// </summary>
public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }

    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

    public Quaternion normalized
    {
        get
        {
            float m = (float)Math.Sqrt(Dot(this, this));
            return m < Mathf.Epsilon ? identity : new Quaternion(x / m, y / m, z / m, w / m);
        }
    }

    public static Quaternion Inverse(Quaternion q)
    {
        float n = Dot(q, q);
        return n < Mathf.Epsilon ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized;
        if (axis == Vector3.zero) return identity;
        double h = angle * Math.PI / 360.0;
        float s = (float)Math.Sin(h);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
    }

    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public Vector3 eulerAngles
    {
        get
        {
            Quaternion q = normalized;
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double sinX = 2 * (qw * qx - qy * qz);
            if (Math.Abs(sinX) > 0.999999)
                return new Vector3(Deg(Math.Sign(sinX) * Math.PI / 2),
                    Deg(Math.Atan2(2 * (qw * qy - qx * qz), 1 - 2 * (qy * qy + qz * qz))), 0f);
            return new Vector3(Deg(Math.Asin(sinX)),
                Deg(Math.Atan2(2 * (qx * qz + qw * qy), 1 - 2 * (qx * qx + qy * qy))),
                Deg(Math.Atan2(2 * (qx * qy + qw * qz), 1 - 2 * (qx * qx + qz * qz))));
        }
        set => this = Euler(value);
    }

    static float Deg(double rad)
    {
        float d = (float)(rad * 180.0 / Math.PI % 360.0);
        if (d <= 0f) d += 360f;
        return d >= 360f ? 0f : d;
    }

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        Vector3 f = forward.normalized;
        // A zero forward vector gives identity here without the message Unity logs about a zero
        // viewing vector.
        if (f == Vector3.zero) return identity;
        Vector3 r = Vector3.Cross(upwards, f).normalized;
        if (r == Vector3.zero)
        {
            // forward parallel to up: the smallest turn from Vector3.forward
            Vector3 axis = Vector3.Cross(Vector3.forward, f);
            if (axis.sqrMagnitude < 1e-12f) return f.z > 0f ? identity : AngleAxis(180f, Vector3.up);
            return AngleAxis(Vector3.Angle(Vector3.forward, f), axis);
        }
        Vector3 u = Vector3.Cross(f, r);
        // rotation matrix with columns r, u, f
        float trace = r.x + u.y + f.z;
        if (trace > 0f)
        {
            float s = (float)Math.Sqrt(trace + 1f) * 2f;
            return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
        }
        if (r.x > u.y && r.x > f.z)
        {
            float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
            return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
        }
        if (u.y > f.z)
        {
            float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
            return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
        }
        float t = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
        return new Quaternion((f.x + r.z) / t, (f.y + u.z) / t, 0.25f * t, (r.y - u.x) / t);
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp(t, 0f, 1f);
        if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
        return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t,
            a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp(t, 0f, 1f));

    static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
    {
        float d = Dot(a, b);
        if (d < 0f) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
        float wa = 1f - t, wb = t;
        if (d < 0.9995f)
        {
            double theta = Math.Acos(d), s = Math.Sin(theta);
            wa = (float)(Math.Sin((1 - t) * theta) / s);
            wb = (float)(Math.Sin(t * theta) / s);
        }
        return new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w).normalized;
    }

    public static float Angle(Quaternion a, Quaternion b)
    {
        float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
        return d > 1f - 1e-6f ? 0f : (float)(Math.Acos(d) * 360.0 / Math.PI);
    }

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = Angle(from, to);
        return angle == 0f ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
    }

    public override string ToString() =>
        string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}
