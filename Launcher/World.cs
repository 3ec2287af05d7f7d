// The player in the world: the movement, water, ladder and interaction parts of the player prefab, and the world's objects in the map scenes.
using UnityEngine;
using static Launcher.Blanks;

namespace Launcher
{
    public static class World
    {
        public static void Player(GameObject player) { }
        public static void Hub(MapInstance map) { }
        public static void Field(MapInstance map) { }
    }
}
