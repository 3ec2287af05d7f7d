// Stand-in for UnityEngine's math types (Vector2Int): the value, as the game's network code names it.
namespace UnityEngine;

public struct Vector2Int
{
    public int x, y;

    public Vector2Int(int x, int y) { this.x = x; this.y = y; }
}
