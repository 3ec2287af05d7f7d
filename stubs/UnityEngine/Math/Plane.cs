// Stand-in for UnityEngine's math types (Plane): the value, as the game's network code names it.
namespace UnityEngine;

public struct Plane
{
    public Vector3 normal;
    public float distance;

    public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
}
