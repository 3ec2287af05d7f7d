/*
 * Leggings armor asset. _textureUpperLegOnly hides the lower leggings mesh on dropped leggings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "leggings_", menuName = "ScriptableObjects/Item/Armor/Leggings", order = 2)]
public class ScriptableLeggings : ScriptableArmor
{
    [Header("Leggings Params")]
    [Range(0, 99)] public int _bootCuffIndex = 0;
    public bool _textureUpperLegOnly = false;
    public bool _textureFeet = true;
}
