/*
 * Keeps a race's editor-set data in one asset. Its texture arrays use the three serializable group
 * classes declared after it: skin sets by body part, eye textures by gaze and expression, and
 * mouth textures by expression.
 */
using UnityEngine;

// A playable race: its model, textures, material slots, voice, names, starting gear and racial skills.
[CreateAssetMenu(fileName = "race_", menuName = "ScriptableObjects/Player/Race", order = 0)]
public class ScriptablePlayerRace : ScriptableObject
{
    [Header("Race Info")]
    public string _raceName = "New Race";
    [TextArea] public string _raceDescription = string.Empty;
    public string[] _raceDefaultNames = new string[0];
    public GameObject _raceModel = null;

    [Header("Race Textures")]
    public SkinTextureGroup[] _skinTextureGroups = new SkinTextureGroup[0];
    public EyeTextureGroup[] _eyeTextures = new EyeTextureGroup[0];
    public MouthTextureGroup[] _mouthTextures = new MouthTextureGroup[0];

    /// <summary>
    /// Material slot indexes on the race model, defaulting to 0 through 3 in head, body, upper leg
    /// and lower leg order.
    /// </summary>
    [Header("Race Material Indexes")]
    public int _headMaterialIndex = 0;
    public int _bodyMaterialIndex = 1;
    public int _upperLegMaterialIndex = 2;
    public int _lowerLegMaterialIndex = 3;

    [Header("Race Audio")]
    public AudioClip[] _chatVoiceClips = new AudioClip[0];
    public float _footstepPitch = 1f;

    [Header("Starting Gear")]
    public ScriptableWeapon[] _startingWeapons = new ScriptableWeapon[0];
    public ScriptableChestpiece[] _startingChestpieces = new ScriptableChestpiece[0];
    public ScriptableLeggings[] _startingLeggings = new ScriptableLeggings[0];
    public ScriptableConsumable _startingConsumable = null;
    /// <summary>
    /// How many of the starting consumable are given, 1 by default.
    /// </summary>
    public int _startConsumableQuantity = 1;

    [Header("Racial Skills")]
    public ScriptableSkill[] _racialFreelancerSkills = new ScriptableSkill[0];
}

/// <summary>
/// Each entry holds one skin option's textures for head, body, legs, ears and tail.
/// </summary>
[System.Serializable]
public class SkinTextureGroup
{
    public Texture _headTexture;
    public Texture _bodyTexture;
    public Texture _legTexture;
    public Texture _earTexture;
    public Texture _tailTexture;
}

/// <summary>
/// One eye set: five textures for gaze direction and three for expressions.
/// </summary>
[System.Serializable]
public class EyeTextureGroup
{
    public Texture _center;
    public Texture _up;
    public Texture _down;
    public Texture _left;
    public Texture _right;
    public Texture _hurt;
    public Texture _happy;
    public Texture _pissed;
}

/// <summary>
/// One mouth set: closed and open, plus three expression textures.
/// </summary>
[System.Serializable]
public class MouthTextureGroup
{
    public Texture _closed;
    public Texture _open;
    public Texture _hurt;
    public Texture _happy;
    public Texture _pissed;
}
