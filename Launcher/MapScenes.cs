// The map scenes, registered by path as the build settings list them, in their plainest form: a MapInstance
// with its ground, tagged spawn points and the portals between the maps.
using UnityEngine;
using Mirror;
using static Launcher.Blanks;

namespace Launcher
{
    /// <summary>
    /// Registers two map scenes, a safe hub and an outer field, each through a callback that
    /// EngineHost.RegisterScene receives with an index and the scene path, then has World.Register
    /// add the dungeon scene. Each callback makes a MapInstance root with ground through Map,
    /// places tagged spawn points and portals, lets World and Combat add their parts, and calls
    /// Fill on the root last. A portal carries a target scene path and a spawn tag, so each tag
    /// must match a Spawn tag in the scene it points to: the hub's portal to the field uses
    /// "fromHub", which the field spawns, and the field's portal back uses "fromField", which the
    /// hub spawns.
    /// </summary>
    public static class MapScenes
    {
        /// <summary>
        /// Each path serves both as the scene's registered path and as the target a portal names,
        /// so one constant keeps the two in step.
        /// </summary>
        public const string Hub = "Assets/Scenes/map_hub.unity";
        public const string Field = "Assets/Scenes/map_field.unity";

        public static void Register()
        {
            EngineHost.RegisterScene(2, Hub, () =>
            {
                MapInstance map = Map("Sanctum", ZoneType.Safe);
                map._isHubMap = true;
                map._unloadMapIfEmpty = false;
                // The visuals component sits in a non-public field, so Get reads it by name and
                // returns an object, which the cast turns back into MapInstanceVisuals.
                var visuals = (MapInstanceVisuals)Get(map, "_mapVisuals");
                visuals._allowDayNightCycle = true;
                visuals._dayNightCycleIntervalBuffer = 12f;
                Spawn(map, "startPoint", new Vector3(0f, 1f, 0f));
                Spawn(map, "fromField", new Vector3(0f, 1f, 20f));
                Portal(map, new Vector3(0f, 1f, 25f), Field, "fromHub");
                // Unlike a portal, a teleporter moves the player within the same map, from its
                // trigger box to a point 12 units further along z.
                Teleporter(map, new Vector3(10f, 1f, 0f), new Vector3(10f, 1f, 12f));
                World.Hub(map);
                Combat.Hub(map);
                Fill(map.gameObject);
            });
            EngineHost.RegisterScene(3, Field, () =>
            {
                MapInstance map = Map("Outer Field", ZoneType.Field);
                Spawn(map, "fromHub", new Vector3(0f, 1f, 0f));
                Portal(map, new Vector3(0f, 1f, -5f), Hub, "fromField");
                World.Field(map);
                Combat.Field(map);
                Fill(map.gameObject);
            });
            // The dungeon's registration is folded in here, so a single Register call registers
            // all three map scenes.
            World.Register();
        }

        /// <summary>
        /// Everything World.Box places later is parented under _environmentGroup, so that group
        /// must exist before any world builder runs.
        /// </summary>
        internal static MapInstance Map(string name, ZoneType zone)
        {
            GameObject root = Make("_mapInstance", null, typeof(NetworkIdentity), typeof(MapInstance));
            var map = root.GetComponent<MapInstance>();
            map._mapName = name;
            map._zoneType = zone;
            map._environmentGroup = Make("_environment", root.transform);
            GameObject ground = Make("_ground", map._environmentGroup.transform, typeof(BoxCollider), typeof(GroundType));
            ground.layer = LayerMask.NameToLayer("Ground");
            ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            // The ground box is 1 unit tall, so centring it at y = -0.5 puts its top face at y =
            // 0, and the spawn points at y = 1 stand one unit above it.
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            return map;
        }

        internal static void Spawn(MapInstance map, string tag, Vector3 position)
        {
            var spawn = Make<SpawnPoint>("_spawnPoint_" + tag, map.transform);
            spawn._spawnPointTag = tag;
            spawn.transform.position = position;
        }

        /// <summary>
        /// The destination is a separate _teleportPoint object under the map root, not under the
        /// teleporter. It is created and stored through Set first, then read back through Get to
        /// move it to destination.
        /// </summary>
        static void Teleporter(MapInstance map, Vector3 position, Vector3 destination)
        {
            GameObject go = Make("_teleporter", map.transform, typeof(BoxCollider), typeof(AudioSource), typeof(Teleporter));
            go.transform.position = position;
            // The box is a trigger, so a player walks into it instead of colliding with it.
            go.GetComponent<BoxCollider>().isTrigger = true;
            Set(go.GetComponent<Teleporter>(), "_isEnabled", true);
            Set(go.GetComponent<Teleporter>(), "_teleportPoint", Make("_teleportPoint", map.transform).transform);
            ((Transform)Get(go.GetComponent<Teleporter>(), "_teleportPoint")).position = destination;
        }

        internal static void Portal(MapInstance map, Vector3 position, string scene, string spawnTag)
        {
            // Portals carry a NetworkIdentity and sit on the Interactable layer.
            GameObject go = Make("_portal", map.transform, typeof(NetworkIdentity), typeof(SphereCollider), typeof(Portal), typeof(AudioSource));
            go.layer = LayerMask.NameToLayer("Interactable");
            go.transform.position = position;
            go.GetComponent<SphereCollider>().isTrigger = true;
            // The ScenePortal pairs the target scene path with the spawn tag at which the player
            // arrives there.
            go.GetComponent<Portal>()._scenePortal = new ScenePortal { _subScene = scene, _spawnPointTag = spawnTag };
        }
    }
}
