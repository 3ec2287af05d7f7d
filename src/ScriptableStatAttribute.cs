/*
 * Turns points in an attribute into stats. Calculate_AttributeStats adds _statGainPerPoint times
 * the point count to each field of the given StatStruct. The two public methods then send that
 * result either to the player's new stats or to the stats menu's projection.
 */
using UnityEngine;

// A stat attribute the player puts points into; each point adds _statGainPerPoint to the player's stats.
[CreateAssetMenu(fileName = "attribute_", menuName = "ScriptableObjects/Stats/Stat Attribute", order = 1)]
public class ScriptableStatAttribute : ScriptableObject
{
    [Header("Stat Attribute")]
    public string _attributeName = "New Attribute";
    public Sprite _attributeIcon = null;

    [Header("Stat Gain Per Point")]
    public StatStruct _statGainPerPoint;

    public void Apply_AttributeCalculation(PlayerStats _pStats, int _attributeValue, StatStruct _statStruct)
    {
        _pStats._newStatStruct = Calculate_AttributeStats(_attributeValue, _statStruct);
    }

    public void Project_AttributeCalculation(PlayerStats _pStats, int _attributeValue, StatStruct _statStruct)
    {
        // Writes only to the stats menu projection, so the menu shows the result without changing
        // the player's stats.
        TabMenu._current._statsCell._projectionStatStruct = Calculate_AttributeStats(_attributeValue, _statStruct);
    }

    StatStruct Calculate_AttributeStats(int _attributeValue, StatStruct _statStruct)
    {
        // Each field grows linearly. For example, a gain of 5 max health, a value of 3 and a base
        // of 100 give 115, while a value of 0 returns the input unchanged.
        _statStruct._maxHealth += _statGainPerPoint._maxHealth * _attributeValue;
        _statStruct._maxMana += _statGainPerPoint._maxMana * _attributeValue;
        _statStruct._maxStamina += _statGainPerPoint._maxStamina * _attributeValue;
        _statStruct._attack += _statGainPerPoint._attack * _attributeValue;
        _statStruct._magicAttack += _statGainPerPoint._magicAttack * _attributeValue;
        _statStruct._rangedAttack += _statGainPerPoint._rangedAttack * _attributeValue;
        _statStruct._criticalAttackBonus += _statGainPerPoint._criticalAttackBonus * _attributeValue;
        _statStruct._criticalMagicAttackBonus += _statGainPerPoint._criticalMagicAttackBonus * _attributeValue;
        _statStruct._criticalRangedAttackBonus += _statGainPerPoint._criticalRangedAttackBonus * _attributeValue;
        _statStruct._defense += _statGainPerPoint._defense * _attributeValue;
        _statStruct._evasionChance += _statGainPerPoint._evasionChance * _attributeValue;
        _statStruct._critChance += _statGainPerPoint._critChance * _attributeValue;
        return _statStruct;
    }
}
