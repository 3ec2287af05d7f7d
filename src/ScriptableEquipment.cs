/*
 * Abstract base for wearable and wieldable items, holding requirements, stat blocks and equip
 * conditions. Awake raises the equipment flag, and OnValidate keeps the level requirement at one
 * or higher.
 */
using UnityEngine;

public abstract class ScriptableEquipment : ScriptableItem
{
    public EquipAttributeRequirement[] _attributeRequirements;

    void Awake()
    {
        _isEquipmentItem = true;
    }

    void OnValidate()
    {
        // An editor value of 0 or -3 is reset to 1, so equipment never asks for level zero or
        // below.
        if (!(_levelRequirement > 0))
        {
            _levelRequirement = 1;
        }
    }

    [Header("Scriptable Equipment")]
    public int _levelRequirement = 1;
    public ScriptablePlayerBaseClass _baseClassRequirement = null;
    public ScriptablePlayerSubClass _subClassRequirement = null;

    [Header("Equip Stat Application")]
    public StatStruct _statArray;
    public StatStruct _statArrayRange;

    [Header("Equipment Conditions")]
    public ScriptableCondition[] _equipConditions;
}
