/*
 * Chestpiece armor asset. A dropped chestpiece shows its arms mesh when _textureArms is set and
 * its robe skirt when _robeSkirtIndex is above zero.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "chestPiece_", menuName = "ScriptableObjects/Item/Armor/Chestpiece", order = 1)]
public class ScriptableChestpiece : ScriptableArmor
{
    [Header("Chestpiece Params")]
    public bool _lockBoobs = false;
    public bool _disableJiggleBoobBones = false;

    [Header("Collar Display")]
    public Mesh _neckCollarMesh = null;

    [Header("Robe Skirt Display")]
    [Range(0, 99)] public int _robeSkirtIndex = 0;
    public bool _cullUpperLegs = true;

    [Header("Arms Display")]
    [Range(0, 99)] public int _armCuffIndex = 0;
    public bool _textureArms = true;

    [Header("Shoulderpad Display")]
    public ShoulderPadDisplayType _shoulderPadDisplayType = ShoulderPadDisplayType.None;
    public Mesh _shoulderpadMesh = null;
    public Texture _shoulderpadTexture = null;
    /// <summary>
    /// Stored as a byte. None is the default, and the other values name which shoulders take the
    /// pad.
    /// </summary>
    public enum ShoulderPadDisplayType : byte
    {
        None,
        Both,
        Left,
        Right
    }
}
