/*
 * Armor data: Awake raises the _isArmor flag, and the texture and colour profile are what dropped
 * chestpieces and leggings render with.
 */
using UnityEngine;

public class ScriptableArmor : ScriptableEquipment
{
    void Awake()
    {
        _isArmor = true;
    }

    [Header("Armor Visuals")]
    public Texture _armorTexture = null;
    /// <summary>
    /// Starts at hue 0, saturation 1, brightness 0, contrast 1.
    /// </summary>
    public ColorAdjustShader_Profile _colorAdjustParams = new ColorAdjustShader_Profile()
    {
        _hue = 0f,
        _saturation = 1f,
        _brightness = 0f,
        _contrast = 1f
    };

    public bool _canDyeArmor = true;
}
