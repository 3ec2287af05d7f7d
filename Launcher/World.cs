// The player in the world: the movement, water, ladder and interaction parts of the player prefab, the camera rig's
// values, and the world's objects in the map scenes (water, a ladder, interact triggers, a dungeon key and its door, a
// lexicon stone, a portal to the dungeon); the dungeon map scene.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Mirror;
using static Launcher.Blanks;

namespace Launcher
{
    /// <summary>
    /// Adds the world's parts in four places: on the player prefab, the movement values, a trigger
    /// collider and the lexicon window; on the main scene's camera rig, its values; in the hub and
    /// field scenes, their objects; and the registration of the dungeon scene. The hub builder
    /// wires InteractTrigger events. A key pickup feeds a door that requires the key, and two lever
    /// triggers each call Add_Counter on a counter trigger whose event hides the gate. Box, Ladder,
    /// Trigger and Lexicon are the shared builders, and Event adds a listener to a trigger's
    /// non-public UnityEvent.
    /// </summary>
    public static class World
    {
        /// <summary>
        /// This one path is both the dungeon's registered path and the target of the hub's portal.
        /// </summary>
        public const string Dungeon = "Assets/Scenes/map_dungeon.unity";

        public static void Player(GameObject player)
        {
            var move = player.GetComponent<PlayerMove>();
            Set(move, "_baseGravityMultiplier", 2.5f);
            Set(move, "dashSpeed", 2.5f); // the field's 105.5 times a step's walk would dash 1200 units
            // The capsule is a trigger on its own layer, apart from the CharacterController on the
            // root.
            GameObject trigger = Make("_playerTriggerCollider", player.transform, typeof(CapsuleCollider));
            trigger.layer = LayerMask.NameToLayer("Player_TriggerCollider");
            trigger.GetComponent<CapsuleCollider>().isTrigger = true;

            var lexicon = player.GetComponent<PlayerLexicon>();
            GameObject window = Make("_lexiconWindow", player.transform);
            Set(lexicon, "_lexiconWindowObject", window);
            Set(lexicon, "_lexiconTextField", Make<Text>("_lexiconText", window.transform));
            Set(lexicon, "_lexiconIcoObject", Make<LerpScale>("_lexiconIcon", player.transform).gameObject);
        }

        // The camera rig's values in the main scene: follow speed, mouse/pad sensitivity, height and the dolly direction.
        public static void Camera(CameraFunction rig)
        {
            rig.step = 10f;
            rig.inputSensitivity = 3f;
            rig.positionAdjust = new Vector3(0f, 1.5f, 0f);
            // The direction is normalized: (0, 0.3, -1) has a length of about 1.044, which gives
            // roughly (0, 0.287, -0.958).
            Set(rig._mainCamera.GetComponent<CameraCollision>(), "dollyDir", new Vector3(0f, 0.3f, -1f).normalized);
        }

        public static void Hub(MapInstance map)
        {
            // The water box is centred at y 6 and 14 tall, so it spans y -1 to 13. It is a
            // trigger, and its GroundType is marked as water.
            Box(map, "_water", new Vector3(-20f, 6f, 0f), new Vector3(10f, 14f, 10f), true).AddComponent<GroundType>().groundMaterial = GroundMaterial.Water;
            // With its foot at z 21.5 and a depth of 1, the ladder spans z 21 to 22, where the
            // platform below begins.
            Ladder(map, new Vector3(-40f, 0f, 21.5f), 7f);
            // The 6-unit cube centred at (−40, 3, 25) spans y 0 to 6 and z 22 to 28, so the 7-high
            // ladder's top cap at y 7.5 sits above the platform's top.
            Box(map, "_ladderPlatform", new Vector3(-40f, 3f, 25f), new Vector3(6f, 6f, 6f), false).AddComponent<GroundType>();

            GameObject door = Make("_door", map.transform);
            // The DungeonKey is added to the trigger's own object, so GetComponent finds that same
            // trigger to hook Init_PickupKey.
            var key = Trigger(map, "_dungeonKey", new Vector3(20f, 1f, 10f)).gameObject.AddComponent<DungeonKey>();
            Event(key.GetComponent<InteractTrigger>(), key.Init_PickupKey);
            InteractTrigger lockedDoor = Trigger(map, "_lockedDoor", new Vector3(20f, 1f, 20f));
            // The door object is hidden only through this trigger, which requires the dungeon key.
            lockedDoor._requireDungeonKey = true;
            Event(lockedDoor, () => door.SetActive(false));

            GameObject gate = Make("_gate", map.transform);
            // The counter has no collider or position. In this code, only the two levers'
            // Add_Counter listeners advance it.
            var counter = Make("_gateCounter", map.transform, typeof(NetworkIdentity), typeof(InteractTrigger)).GetComponent<InteractTrigger>();
            Set(counter, "_oneTimeOnly", true);
            // A maximum of 2, together with _triggerAtMaxCounterOnly, matches the two levers wired
            // below.
            Set(counter, "_maxCounter", 2);
            Set(counter, "_triggerAtMaxCounterOnly", true);
            Set(counter, "_timeBeforeEventInvoke", 1f);
            Event(counter, () => gate.SetActive(false));
            Event(Trigger(map, "_leverLeft", new Vector3(26f, 1f, 15f)), counter.Add_Counter);
            Event(Trigger(map, "_leverRight", new Vector3(34f, 1f, 15f)), counter.Add_Counter);

            Lexicon(map, new Vector3(-20f, 1f, -25f), "The Sanctum: a haven where no harm befalls the weary.");
            // The dungeon defines the "fromHub" spawn tag, so players arrive there through this
            // portal.
            MapScenes.Portal(map, new Vector3(20f, 1f, 35f), Dungeon, "fromHub");
        }

        public static void Field(MapInstance map) => Lexicon(map, new Vector3(0f, 1f, 10f), "The Outer Field: wild creatures roam beyond the gate.");

        // The dungeon's map scene (plainest form): ground, a spawn point and a portal back to the hub.
        public static void Register() => EngineHost.RegisterScene(4, Dungeon, () =>
        {
            MapInstance map = MapScenes.Map("Crypt", ZoneType.Dungeon);
            MapScenes.Spawn(map, "fromHub", new Vector3(0f, 1f, 0f));
            // The way back lands at the hub's "startPoint", not at "fromField".
            MapScenes.Portal(map, new Vector3(0f, 1f, -10f), MapScenes.Hub, "startPoint");
            Fill(map.gameObject);
        });

        static GameObject Box(MapInstance map, string name, Vector3 position, Vector3 size, bool trigger)
        {
            GameObject go = Make(name, map._environmentGroup.transform, typeof(BoxCollider));
            go.transform.position = position;
            go.GetComponent<BoxCollider>().size = size;
            go.GetComponent<BoxCollider>().isTrigger = trigger;
            return go;
        }

        // A ladder facing +z from its foot, with an end cap at each end.
        static void Ladder(MapInstance map, Vector3 foot, float height)
        {
            // The box is centred half the height above the foot, so it runs from the foot up to
            // foot plus height. The hub's ladder, 7 high, spans y 0 to 7.
            GameObject ladder = Box(map, "_ladder", foot + Vector3.up * height / 2f, new Vector3(2f, height, 1f), true);
            ladder.tag = "Ladder";
            GameObject bottom = Make("_endCapBottom", ladder.transform, typeof(BoxCollider), typeof(LadderEndCap));
            bottom.transform.position = foot + Vector3.up * 0.5f;
            bottom.GetComponent<LadderEndCap>()._bottomEndcap = true;
            // The top cap sits half a unit above the ladder's top, as the bottom cap sits half a
            // unit above its foot.
            Make("_endCapTop", ladder.transform, typeof(BoxCollider), typeof(LadderEndCap)).transform.position = foot + Vector3.up * (height + 0.5f);
            // GetComponentsInChildren also returns the ladder's own collider, so the check skips
            // it. Only the two caps become 2×1×1 triggers.
            foreach (BoxCollider cap in ladder.GetComponentsInChildren<BoxCollider>()) if (cap.gameObject != ladder) { cap.isTrigger = true; cap.size = new Vector3(2f, 1f, 1f); }
        }

        // An interact trigger that the interact key runs once.
        static InteractTrigger Trigger(MapInstance map, string name, Vector3 position)
        {
            GameObject go = Make(name, map.transform, typeof(NetworkIdentity), typeof(SphereCollider), typeof(InteractTrigger));
            go.transform.position = position;
            var trigger = go.GetComponent<InteractTrigger>();
            // The trigger waits for the interaction key instead of firing on contact.
            trigger._requireInteractionKey = true;
            Set(trigger, "_oneTimeOnly", true);
            return trigger;
        }

        /// <summary>
        /// The UnityEvent sits in a non-public field, so it is read by name and cast before the
        /// listener is added.
        /// </summary>
        static void Event(InteractTrigger trigger, UnityAction call) => ((UnityEvent)Get(trigger, "_OnTriggerEvent")).AddListener(call);

        static void Lexicon(MapInstance map, Vector3 position, string text)
        {
            GameObject go = Make("_lexiconTrigger", map.transform, typeof(SphereCollider), typeof(LexiconTrigger));
            go.transform.position = position;
            // A radius of 2 sets how close the player must come before the lexicon text applies.
            go.GetComponent<SphereCollider>().radius = 2f;
            Set(go.GetComponent<LexiconTrigger>(), "_lexiconInfo", text);
        }
    }
}
