/*
 * Ring armor asset with no fields beyond ScriptableArmor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ring_", menuName = "ScriptableObjects/Item/Armor/Ring", order = 4)]
public class ScriptableRing : ScriptableArmor
{
}
