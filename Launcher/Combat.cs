// Combat and creeps: the creep prefab and its models, the projectiles and hit effects, the combat parts of the player prefab, and the creep spawners and breakables in the map scenes.
using UnityEngine;
using static Launcher.Blanks;

namespace Launcher
{
    public static class Combat
    {
        public static GameObject Creep() => EngineHost.BuildPrefab(() =>
        {
            var go = new GameObject("_creep", typeof(Mirror.NetworkIdentity), typeof(Rigidbody), typeof(StatusEntity), typeof(global::Creep), typeof(PathfindController));
            Fill(go);
            return go;
        });
        public static void Player(GameObject player) { }
        public static void Hub(MapInstance map) { }
        public static void Field(MapInstance map) { }
    }
}
