/*
 * Cape armor asset: an index plus dynamic-bone toggle and damping and elasticity values, all
 * inspector-configured.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "cape_", menuName = "ScriptableObjects/Item/Armor/Cape", order = 3)]
public class ScriptableCape : ScriptableArmor
{
    [Header("Cape Params")]
    public int _capeIndex = 0;
    public bool _useDynamicBone = true;
    public float _physicsDampen = 0f;
    public float _physicsElasticity = 0f;
}
