// Stand-ins for the third-party assets the game names (DynamicBone, MeleeWeaponTrail, WaterCamera, MilkShake,
// CustomPrimitiveColliders.ConeCollider, Smooth Sync's mirror state): the members the game uses, plain state.
using Mirror;
using UnityEngine;

// Jiggle physics on bones: only switched on and off here.
public class DynamicBone : MonoBehaviour { }

// A weapon's swing trail: its colours.
public class MeleeWeaponTrail : MonoBehaviour
{
    public Color[] _colors;
}

// The underwater screen effect on the camera.
public class WaterCamera : MonoBehaviour
{
    public bool effectActive;
}

namespace MilkShake
{
    public class ShakePreset : ScriptableObject { }

    // Camera shake: nothing is drawn, so a shake changes nothing.
    public class Shaker : MonoBehaviour
    {
        public void Shake(ShakePreset shakeData) { }
    }
}

namespace CustomPrimitiveColliders
{
    // Builds a cone mesh for the MeshCollider on its object; here the collider's box is the cone's: radius across,
    // length along the object's forward axis from its origin.
    [RequireComponent(typeof(MeshCollider))]
    public class ConeCollider : MonoBehaviour
    {
        public void ReCreate(float radius, float length, bool flag)
        {
            MeshCollider mesh = GetComponent<MeshCollider>();
            mesh.center = new Vector3(0f, 0f, length * 0.5f);
            mesh.size = new Vector3(radius * 2f, radius * 2f, length);
        }
    }
}

namespace Smooth
{
    // Smooth Sync's network state of a synced object; the game only registers its reader and writer.
    public class NetworkStateMirror { }

    public static class SyncProjectilesMessageFunctions
    {
        // The state carries nothing here: nothing is written, and reading gives an empty state.
        public static void Serialize(NetworkWriter writer, NetworkStateMirror msg) { }
        public static NetworkStateMirror Deserialize(NetworkReader reader) => new NetworkStateMirror();
    }
}
