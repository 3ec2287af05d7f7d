/*
 * Carries editor-set data only and has no methods, so every value here takes effect through the
 * combat, animation and display code that reads it.
 */
using UnityEngine;

// A kind of weapon: how it attacks (combat type, timings, hitbox, jump attack), its animation handles, where it is held and its sounds.
[CreateAssetMenu(fileName = "weaponType_", menuName = "ScriptableObjects/Item/Weapon Type", order = 6)]
public class ScriptableWeaponType : ScriptableObject
{
    [Header("Weapon Type")]
    public string _weaponTypeName = "New Weapon Type";
    /// <summary>
    /// By default a weapon type is melee with medium damage weight.
    /// </summary>
    public WeaponCombatType _combatType = WeaponCombatType.Melee;
    public DamageWeight _damageWeight = DamageWeight.Medium;

    [Header("Attack Parameters")]
    public float _attackSwingCooldown = 0.8f;
    public float _maxComboResetBuffer = 1.35f;
    public float _attackActionBuffer = 0.15f;
    public bool _canAutoAttack = false;
    /// <summary>
    /// 0 by default, which leaves movement speed unchanged.
    /// </summary>
    public float _movSpeedDecrease = 0f;
    public Vector3 _hitboxScale = Vector3.one;
    public float _hitboxTime = 0.15f;
    public float _smoothBetweenClips = 0.1f;

    [Header("Jump Attack")]
    public float _JumpAttackJumpForce = 0f;
    public float _JumpAttackFowardForce = 0f;
    public float _JumpAttackJumpGravityMultiply = 0f;
    public bool _jumpAtkPersistantDamage = false;
    /// <summary>
    /// Goes with _jumpAtkPersistantDamage, 0.5 by default.
    /// </summary>
    public float _persistantDamageRate = 0.5f;

    [Header("Animation Handles")]
    public string _weaponTypeAttackClipHandle = string.Empty;
    public string _weaponTypeChargeHandle = string.Empty;
    public string _weaponTypeJumpAttackClipHandle = string.Empty;
    public string _weaponTypeJumpLandClipHandle = string.Empty;
    public string _weaponTypeSheatheClipHandle = string.Empty;
    public string _weaponTypeUnsheatheClipHandle = string.Empty;

    [Header("Weapon Display")]
    public bool _rightHandWeapon = true;
    public int _rightHandWeaponindex = 0;
    public int _leftHandWeaponIndex = 0;
    public bool _heldOnHip = false;
    public int _hipWeaponIndex = 0;
    public int _backWeaponIndex = 0;

    [Header("Weapon Audio")]
    public AudioClip _swingSfx = null;
    public AudioClip _unsheatheSfx = null;
    public AudioClip _chargeSfx = null;
    public AudioClip _chargeWeakSfx = null;
}
