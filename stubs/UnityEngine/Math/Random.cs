// Stand-in for UnityEngine's math types (Random): engine-wide random numbers, as Unity's.
namespace UnityEngine;

public static class Random
{
    static System.Random Rng => System.Random.Shared;

    // max excluded; when min > max the result lies in (max, min]; min when they are equal
    public static int Range(int minInclusive, int maxExclusive) =>
        minInclusive < maxExclusive ? (int)(minInclusive + Rng.NextInt64((long)maxExclusive - minInclusive))
        : minInclusive > maxExclusive ? (int)(minInclusive - Rng.NextInt64((long)minInclusive - maxExclusive))
        : minInclusive;

    // both ends included
    public static float Range(float minInclusive, float maxInclusive) =>
        minInclusive + (maxInclusive - minInclusive) * (Rng.Next(0x1000001) / 16777216f);

    public static Vector3 insideUnitSphere
    {
        get
        {
            while (true)
            {
                Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                if (v.sqrMagnitude <= 1f) return v;
            }
        }
    }
}
