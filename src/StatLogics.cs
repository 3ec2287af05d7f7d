/*
 * Only a data asset: it declares tunable numbers with their defaults and has no methods, so each
 * value takes effect only through the code that reads it.
 */
using UnityEngine;

// The game's stat rules: level and experience curve, points each level, base stats, combat dampens, currency, inventory and defaults.
[CreateAssetMenu(fileName = "statLogics", menuName = "ScriptableObjects/Stats/Stat Logics", order = 0)]
public class StatLogics : ScriptableObject
{
    [Header("Levels & Experience")]
    public int _maxMainLevel = 32;
    public int _mainLevel_BaseExperience = 100;
    public float _mainLevel_GrowthModifier = 1.12f;
    public ExperienceGainTable _expGainTable = new ExperienceGainTable();

    [Header("Points Each Level")]
    public int _attributePointsEachLevel = 2;
    public int _skillPointsEachLevel = 1;
    /// <summary>
    /// Starts as an empty array rather than null, as do _freelancerGeneralSkills and _armorDyes, so
    /// a new asset yields zero entries until they are filled in the Inspector.
    /// </summary>
    public ScriptableStatAttribute[] _statAttributes = new ScriptableStatAttribute[0];

    [Header("Base Stats")]
    public string _emptyClassName = "Novice";
    public int _baseMaxHealth = 100;
    public int _baseMaxMana = 50;
    public int _baseMaxStamina = 100;
    public int _dashStaminaCost = 20;

    [Header("Combat")]
    public float _damageDefenseConflictDampen = 1f;
    public float _evasionStatDampen = 5f;
    /// <summary>
    /// Null until one is assigned on the asset, as is _defaultArmorDye, so code that reads either
    /// must allow for an unset value.
    /// </summary>
    public ScriptableCombatElement _defaultCombatElement = null;

    [Header("Skills")]
    public float _skillGlobalCooldown = 0.25f;
    public ScriptableSkill[] _freelancerGeneralSkills = new ScriptableSkill[0];

    [Header("Currency & Inventory")]
    public string _currencyName = "Crowns";
    public int _maxCurrency = 999999;
    public MaxInventorySlotStruct _maxInventorySlotStruct = new MaxInventorySlotStruct { _maxEquipmentSlots = 48, _maxConsumableItemSlots = 48, _maxTradeItemSlots = 48 };

    [Header("Armor Dyes")]
    public ScriptableArmorDye _defaultArmorDye = null;
    public ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[0];
}
