/*
 * Weapon equipment asset. Dropped weapons display weaponMesh, weaponTexture and
 * _textureColorAdjust, and the rest configures combat element, projectiles, weapon type, force
 * values, trail colours, projectile pool time and charge interval.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "weapon_", menuName = "ScriptableObjects/Item/Weapon", order = 4)]
public class ScriptableWeapon : ScriptableEquipment
{
    public ScriptableCombatElement _combatElement;

    [Header("Weapon Visuals")]
    public Mesh weaponMesh;
    public Texture weaponTexture;

    [Header("Projectile Parameters")]
    public GameObject[] _weaponProjectiles;

    [Header("Weapon Parameters")]
    public ScriptableWeaponType weaponType = null;
    /// <summary>
    /// Holds three values by default; the Range attribute limits each element in the Inspector.
    /// </summary>
    [Range(0, 85.65f)] public int[] _weaponForces = new int[3];
    /// <summary>
    /// Defaults to hue 1, unlike the armor profiles, which start at 0.
    /// </summary>
    public ColorAdjustShader_Profile _textureColorAdjust = new ColorAdjustShader_Profile()
    {
        _hue = 1f,
        _brightness = 0f,
        _contrast = 1f,
        _saturation = 1f
    };

    [Header("Weapon Trail")]
    public Color[] trailColors = new Color[] { Color.white, Color.red };
    public float _projectilePoolTime = 3f;

    [Header("Weapon Charge")]
    public float _chargeInterval = 1f;
}
