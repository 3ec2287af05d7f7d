/*
 * Shield equipment asset: a combat element plus its own mesh and texture.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "shield_", menuName = "ScriptableObjects/Item/Shield", order = 5)]
public class ScriptableShield : ScriptableEquipment
{
    [Header("Shield Parameters")]
    public ScriptableCombatElement _elementType;

    [Header("Shield Visuals")]
    public Mesh _shieldMesh;
    public Texture _shieldTexture;
}
