// Stand-in for UnityEngine's math types (Vector4): the value, as the game's network code names it.
namespace UnityEngine;

public struct Vector4
{
    public float x, y, z, w;

    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}
