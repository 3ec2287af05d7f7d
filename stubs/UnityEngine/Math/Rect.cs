// Stand-in for UnityEngine's math types (Rect): the value, as the game's network code names it.
namespace UnityEngine;

public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}
