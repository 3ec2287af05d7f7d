/*
 * Serializable description of a special variant of a creep type, kept in
 * ScriptableCreep._specialCreepOverrides. It carries its own stats, level and experience
 * adjustments, roll chance, combat element, skills, conditions, drops, and visual and audio
 * settings that mirror the base asset's fields.
 */
using UnityEngine;

[System.Serializable]
public class SpecialCreepOverride
{
    public string _specialCreepName;
    public StatStruct _specialCreepStatStruct;
    /// <summary>
    /// These ranges match those of the base asset's _damageForce and _basePainStateChance.
    /// </summary>
    [Range(0, 85.65f)]
    public float _specialCreepDamageForce = 0f;
    [Space]
    [Range(0, 256)]
    public int _specialCreepPainStateChance = 20;
    public bool _specialCreepImmuneToKnockback = false;

    [Header("Standard Params")]
    [Range(0, 10)]
    public int _specialCreepLevelAddition = 2;
    [Range(1, 5f)]
    public float _specialCreepExperienceMultiplier = 1.15f;

    [Range(0, 100)]
    public int _specialCreepOverrideChance = 0;
    [Tooltip("Only have one kind of this specialized creep spawned within a creep spawner pool.")]
    public bool _isAbstract = true;

    [Space]
    public ScriptableCombatElement _specialCreepCombatElement = null;
    public ScriptableSkill[] _specialCreepSkills = new ScriptableSkill[0];
    public ScriptableCondition[] _specialCreepConditions = new ScriptableCondition[0];

    [Header("Special Creep Item Drops")]
    public int _medianCurrencyDrop = 0;
    [Tooltip("The randomized range for the median Currency Drop.")]
    [Range(0, 35)]
    public int _currencyDropRange = 7;
    [Space]
    public ItemDrop[] _itemDrops = new ItemDrop[0];

    [Header("Visual / Audio")]
    public float _specialCreepVisualScale = 1.5f;
    public ColorAdjustShader_Profile _specialCreepColorAdjust = new ColorAdjustShader_Profile() { _hue = 1f, _brightness = 0f,  _contrast = 1f,  _saturation = 1f };
    public bool _useEliteCreepProjection = false;
    [Space]
    public Color _specialCreepBloodColor = Color.red;
    public Color _specialCreepBloodSubColor = new Color(1f, 0f, 1f, 0.45f);
    public Color _specialCreepGibColor = Color.red;
    public Color _specialCreepGibSubColor = new Color(1f, 0f, 1f, 0.45f);
    [Space]
    [Range(-3f, 3f)]
    public float _specialCreepDynamicAudioPitch = 1f;

    public SpecialCreepOverride()
    {

    }
}
