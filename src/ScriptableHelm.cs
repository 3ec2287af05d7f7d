/*
 * Helm armor asset that adds only an index value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "helm_", menuName = "ScriptableObjects/Item/Armor/Helm", order = 0)]
public class ScriptableHelm : ScriptableArmor
{
    [Header("Helm Params")]
    public int _helmIndex = 0;
}
