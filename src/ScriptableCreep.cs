/*
 * Asset defining a creep type: identity, stats, pathfinding, audio, aggro, combat, drops, physics,
 * visuals and UI. CreepSpawner assigns it to each creep it spawns and copies _creepName to the
 * networked base name. CreepLineOfSight reads its hostility, awareness radius and chance on every
 * server frame.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "creep_", menuName = "ScriptableObjects/Entity/Creep", order = 1)]
public class ScriptableCreep : ScriptableObject
{
    [Header("Creep Info")]
    public string _creepName;
    public GameObject _creepObject;
    public StatStruct _creepStatStruct;

    [Header("Movement / Pathfinding")]
    public PathfindingParams _pathfindParams;

    [Header("Audio")]
    public GeneralCreepAudio _generalCreepAudio;

    /// <summary>
    /// Only Hostile creeps use the aggro cone or awareness rolls, so the Neutral default leaves
    /// both off.
    /// </summary>
    public CreepHostilityCondition _creepHostilityCondition = CreepHostilityCondition.Neutral;

    /// <summary>
    /// Spawners can set _suppressSpecialCreepOverride on the creeps they create.
    /// </summary>
    public SpecialCreepOverride[] _specialCreepOverrides = new SpecialCreepOverride[0];

    [Header("Creep Stats")]
    [Range(1, 100)]
    public int _creepLevel = 1;
    // Hence a multiplier added so bosses have the option of getting more exp, of which you usually want for optional / critical boss fights in games.
    [Range(1, 5f)]
    [Tooltip("Generally leave this at 1 unless if creep is special to provide more experience (maybe bosses?)")]
    public float _experienceMultiplier = 1;

    [Header("Aggro / Threat")]
    [Range(0, 450f)]
    public float _awarenessRadius = 40.5f;
    /// <summary>
    /// Compared against a roll of 0 to 99 that passes when not above this value, so 1 gives 2 in
    /// 100 and 99 or more always passes.
    /// </summary>
    [Range(1, 100)]
    public int _awarenessChance = 1;
    public float _lineOfSightRadius = 25.65f;
    public float _lineOfSightLength = 45.65f;
    [Space]
    [Range(250f, 500f)]
    public float _deAggroThreshold = 250f;
    [Tooltip("The creep will return to it's parent spawner if the creep is too far away from it.")]
    public bool _canDeAggro = true;

    [Header("Combat")]
    public ScriptableCombatElement _combatElement = null;

    [Range(0, 256)]
    public int _basePainStateChance = 20;
    [Range(0, 85.65f)]
    public float _damageForce = 0f;
    public bool _faceTargetWhenHurt = true;
    public bool _immuneToKnockback = false;

    [Header("Item Drops")]
    public int _medianCurrencyDrop = 0;
    [Tooltip("The randomized range for the median Currency Drop.")]
    [Range(0, 35)]
    public int _currencyDropRange = 7;
    [Space]
    public ItemDrop[] _itemDrops = new ItemDrop[0];

    [Header("Rigidbody")]
    public bool _makeKinematicOnDeath = false;
    public bool _alwaysKinematic = false;

    [Header("Visual")]
    public float _creepVisualScale = 1;
    public float _creepHurtCloudScale = 1;
    [Space]
    public Color _creepBloodColor = Color.red;
    /// <summary>
    /// The sub colors default to magenta at 45% alpha.
    /// </summary>
    public Color _creepBloodSubColor = new Color(1f, 0f, 1f, 0.45f);
    public Color _creepGibColor = Color.red;
    public Color _creepGibSubColor = new Color(1f, 0f, 1f, 0.45f);

    [Header("UI")]
    public bool _showHealthBar = true;
    public float _healthBarYPosition = 2.5f;
    public Vector3 _healthBarSize = Vector3.one;
    public float _aggroiconYPosition = 6.5f;
}
