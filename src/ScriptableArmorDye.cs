/*
 * Armor dye consumable carrying a hue, saturation, brightness and contrast profile whose defaults
 * match ScriptableArmor's colour profile.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "dyeConsumable_", menuName = "ScriptableObjects/Item/Consumables/Armor Dye", order = 1)]
public class ScriptableArmorDye : ScriptableConsumable
{
    [Header("Scriptable Armor Dye")]
    public ColorAdjustShader_Profile _dyeParams = new ColorAdjustShader_Profile()
    {
        _hue = 0f,
        _saturation = 1f,
        _brightness = 0f,
        _contrast = 1f
    };
}
