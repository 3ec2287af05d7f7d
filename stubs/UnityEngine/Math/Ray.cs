// Stand-in for UnityEngine's math types (Ray): an origin and a unit direction.
namespace UnityEngine;

public struct Ray
{
    public Vector3 origin;
    Vector3 dir;

    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

    public Vector3 direction { get => dir; set => dir = value.normalized; }

    public Vector3 GetPoint(float distance) => origin + dir * distance;
}
