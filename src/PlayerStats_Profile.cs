/*
 * Serializable container for a player's level, class IDs, experience, unspent points, base stats
 * and attributes.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStats_Profile
{
    public int _currentLevel = 0;
    public string _baseClassID;
    public string _subClassID;
    public int _currentExp = 0;
    public int _skillPoints = 0;
    public int _attributePoints = 0;
    public StatStruct _baseStatStruct;
    public AttributeStruct[] _attributes = null;
}
