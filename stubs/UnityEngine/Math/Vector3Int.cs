// Stand-in for UnityEngine's math types (Vector3Int): the value, as the game's network code names it.
namespace UnityEngine;

public struct Vector3Int
{
    public int x, y, z;

    public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
}
