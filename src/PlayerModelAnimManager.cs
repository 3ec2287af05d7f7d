/*
 * Exposes small public entry points that turn attack and movement cues on the player model into
 * gameplay changes and presentation: melee hitbox timing, model spins and tilts, i-frames, weapon
 * force, charge particles, stamina, dash and knockback effects, sounds, footsteps and face
 * expressions. It works through the hidden Player, PlayerCombat, PlayerVisual and PlayerSound
 * references, which other code must assign, plus race model components found among the parents in
 * Awake. Hitbox state is shared with PlayerCombat: enabling the melee hitbox schedules
 * Reset_Hitboxes, which clears both hitboxes, the air-attack flag and the tilt flag. Most effect
 * methods do nothing when a local main player exists in a different scene.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerModelAnimManager : MonoBehaviour
{
    #region References

    [HideInInspector]
    public Player _player;

    [HideInInspector]
    public PlayerCombat _pCombat;

    [HideInInspector]
    public PlayerVisual _pVisual;

    [HideInInspector]
    public PlayerSound _pSound;

    private PlayerRaceModel _raceModel;
    private RaceModelEquipDisplay _raceModelED;

    [Header("Magic Weapon Charge Effect")]
    public ParticleSystem[] _scepterChargeEffects = new ParticleSystem[2];
    /// <summary>
    /// Becomes true once Set_ZRotation has run, so later calls before the next reset leave the tilt
    /// alone. Only Init_ResetAllHitboxes clears it.
    /// </summary>
    private bool _isRandomRotated = false;

    #endregion

    /// <summary>
    /// Set_TailMovementCondition, PlayFootstep and the eye and mouth methods all read these parent
    /// components, so they must exist above this object.
    /// </summary>
    private void Awake() {
        _raceModel = GetComponentInParent<PlayerRaceModel>();
        _raceModelED = GetComponentInParent<RaceModelEquipDisplay>();
    }

    public void Set_TailMovementCondition() {
        // Unity's overloaded == also treats a destroyed GameObject as null, so a destroyed tail
        // parent stops the crossfade.
        if (_raceModel._tailDisplays[_raceModel._SetTailIndex].transform.parent.gameObject == null) {
            return;
        }

        // CrossFade's duration is normalized, so 0.5 blends over half the "Move" state's length on
        // layer 0.
        _raceModel._tailDisplays[_raceModel._SetTailIndex].GetComponentInParent<Animator>().CrossFade("Move", 0.5f, 0);
    }

    // All functions to init attack action and effects
    public void Init_RangedWeaponAttack(int _swingState) { _pCombat.Init_ShootProjectile(_swingState); }

    public void Init_HitboxCollider() {
        _pCombat._meleeHitBox.enabled = true;

        // Stopping by name before restarting makes a repeated call restart the timer. Otherwise an
        // earlier timer could close the new hitbox early.
        StopCoroutine("Reset_Hitboxes");
        StartCoroutine("Reset_Hitboxes");
    }

    /// <summary>
    /// No timer is started here. The jump hitbox stays on until Init_ResetAllHitboxes runs. The
    /// sound plays only when the hitbox goes from off to on, but the eye condition and air-attack
    /// flag are set on every call.
    /// </summary>
    public void Init_JumpHitboxCollider() {
        if (!_pCombat._meleeJumpHitBox.enabled) {
            _pCombat._meleeJumpHitBox.enabled = true;
            if (_pSound._aSrcGeneral.enabled) {
                _pSound._aSrcGeneral.PlayOneShot(_pSound._airAttackInitSound, 0.45f);
            }
        }

        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 2.75f);
        _pCombat._isAirAttacked = true;
    }

    /// <summary>
    /// _hitboxTime is read when the wait begins, so a weapon change during the wait does not alter
    /// the delay.
    /// </summary>
    IEnumerator Reset_Hitboxes() {
        yield return new WaitForSeconds(_pCombat._currentScriptableWeaponType._hitboxTime);
        Init_ResetAllHitboxes();
    }

    public void Init_ResetAllHitboxes() {
        _pCombat._meleeHitBox.enabled = false;
        _pCombat._meleeJumpHitBox.enabled = false;
        _pCombat._isAirAttacked = false;

        // Clearing this lets the next attack's Set_ZRotation pick a fresh random sign.
        _isRandomRotated = false;
    }

    public void Init_VerticalSpin(float _value) {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(_value, 0, 0));
        // The rotation lock stays set until Reset_Spin clears it.
        _pVisual._preventRotationLerp = true;
    }

    public void Init_HoriztonalSpin(float _value) {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(0, _value, 0));
        _pVisual._preventRotationLerp = true;
    }

    public void Init_IFrameTime(float _value) { _player.Set_IFrame(_value); }

    public void Set_ZRotation(float _value) {
        if (!_isRandomRotated) {
            // The integer Random.Range excludes its maximum, so _x is 1 or 2 with equal odds. For
            // example, a value of 30 becomes either 30 or -30 degrees about Z.
            int _x = Random.Range(1, 3);

            if (_x == 2)
                _value *= -1;

            _pVisual._raceModelRotater.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _value));
            _pVisual._preventRotationLerp = true;
        }

        _isRandomRotated = true;
    }

    public void Reset_Spin() {
        _pVisual._preventRotationLerp = false;

        // The lock is cleared on every peer, but only the server sends the RPC that resets the
        // model's spin.
        if (_pVisual.isServer) {
            _pVisual.Rpc_ResetSpinPlayerModel();
        }
    }

    public void Set_WeaponForce(int _index) {
        // _index picks an entry from the equipped weapon's _weaponForces and copies it onto the
        // melee hitbox's DamageCollider, so it must be within that array.
        _pCombat._meleeHitBox.GetComponent<DamageCollider>()._damageForce = _pCombat._equippedWeapon._weaponForces[_index];
    }

    public void Init_ChargeEffect(SwingState _value) {
        // Swing_One stops both particle systems, Swing_Two starts the first and Swing_Three the
        // second. Other states change nothing.
        switch (_value) {
            case SwingState.Swing_One:
                _scepterChargeEffects[0].Stop();
                _scepterChargeEffects[1].Stop();
                break;
            case SwingState.Swing_Two:
                _scepterChargeEffects[0].Play();
                break;
            case SwingState.Swing_Three:
                _scepterChargeEffects[1].Play();
                break;
        }
    }

    public void PlayDashEffect() {
        //If is server, decrease stamina
        if (_player.isServer) {
            //Decrease stamina by how much dash costs
            StatusEntity _statusEntity = _player.GetComponent<StatusEntity>();
            // The chained assignment writes the same result to Network_currentStamina and _tIndex,
            // which is then passed to Change_Stamina. For example, 50 stamina with a cost of 20
            // gives 30.
            int _tIndex = _statusEntity.Network_currentStamina = _statusEntity._currentStamina - GameManager._current._statLogics._dashStaminaCost;
            _player.GetComponent<StatusEntity>().Change_Stamina(_tIndex);
        }

        // Without a main player this filter is skipped and the effect plays.
        if (Player._mainPlayer) {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                return;
        }

        // Stamina has already been deducted on the server before this check, so a dash in water
        // still costs stamina, just without the visual.
        if (_player.GetComponentInChildren<PlayerWater>()._isInWater)
            return;

        _pVisual._dashEffect.gameObject.SetActive(true);
    }

    public void PlayKnockbackCloudEffect() {
        if (Player._mainPlayer) {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                return;
        }

        _pVisual._knockbackCloudEffect.Play();
    }

    /// <summary>
    /// The guards run in order: no player, buffering, disabled audio source, then the scene filter.
    /// _index selects a clip from _generalSounds.
    /// </summary>
    public void PlaySound(int _index) {
        if (!_player)
            return;

        if (_player._bufferingStatus)
            return;

        if (!_pSound._aSrcGeneral.enabled) {
            return;
        }

        if (Player._mainPlayer) {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                return;
        }

        _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[_index], 0.65f);
    }

    public void PlayWeaponSwingSound() {
        if (!_player)
            return;

        if (_player._bufferingStatus)
            return;

        if (!_pSound._aSrcGeneral.enabled) {
            return;
        }

        if (Player._mainPlayer) {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                return;
        }

        var _weaponType = _pCombat._currentScriptableWeaponType;

        // A missing swing clip logs a warning instead of playing.
        if (_weaponType._swingSfx) {
            _pSound._aSrcGeneral.PlayOneShot(_weaponType._swingSfx, 0.45f);
        }
        else
            Debug.LogWarning("Cannot find weapon swing sound in weapon type. Check that.");
    }

    public void PlayWeaponTakeOutSound() {
        if (!_player)
            return;

        if (_player._bufferingStatus)
            return;

        if (!_pSound._aSrcGeneral.enabled) {
            return;
        }

        if (Player._mainPlayer) {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                return;
        }

        var _weaponType = _pCombat._currentScriptableWeaponType;

        if (_weaponType._unsheatheSfx) {
            _pSound._aSrcGeneral.PlayOneShot(_weaponType._unsheatheSfx, 0.45f);
        }
        else
            Debug.LogWarning("Cannot find weapon take out sound in weapon type. Check that.");
    }

    public void PlayFootstep() {
        if (!_player)
            return;

        if (_player._bufferingStatus)
            return;

        if (Player._mainPlayer) {
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                return;
        }

        PhysicsScene _scene = gameObject.scene.GetPhysicsScene();
        PlayerMove _move = GetComponentInParent<PlayerMove>();

        // No footstep plays while movement is locked or the ground ray finds nothing.
        if (_move._movementLockType != MovementLockType.None) {
            return;
        }

        if (!_move.RayGroundCheck())
            return;

        // The sphere cast starts 3.5 units above the model and sweeps downward with a 0.3 radius
        // and no distance limit against the Ground and Water layers.
        Vector3 _pos = transform.position;
        _pos.y = transform.position.y + 3.5f;

        _scene.SphereCast(_pos, 0.3f, Vector3.down, out RaycastHit _rayhit,
              Mathf.Infinity, LayerMask.GetMask("Ground", "Water"));

        // Pitch is set before the hit check: the race's base pitch plus about ±0.095 jitter, so a
        // base of 1.0 lands between roughly 0.905 and 1.095.
        _pSound._aSrcFootstep.pitch = _raceModel._scriptablePlayerRace._footstepPitch + Random.Range(-0.09469819f, 0.0945692f);
        if (!_rayhit.collider)
            return;

        // Water wins over any surface. A GroundType's groundMaterial value indexes both the
        // footstep clip and the effect, and surfaces without one fall back to Dirt.
        if (_player.GetComponentInChildren<PlayerWater>()._isInWater) {
            _pSound._aSrcFootstep.PlayOneShot(_pSound._waterWalkStep, 1f);
        }
        else if (_rayhit.collider.gameObject.GetComponent<GroundType>()) {
            GroundType _gType = _rayhit.collider.gameObject.GetComponent<GroundType>();
            if (!_pSound._aSrcFootstep.enabled) {
                return;
            }
            _pSound._aSrcFootstep.PlayOneShot(_pSound._footstepSounds[(int)_gType.groundMaterial], 1f);
            _pVisual.Play_FootstepEffect((int)_gType.groundMaterial);
        }
        else {
            _pSound._aSrcFootstep.PlayOneShot(_pSound._footstepSounds[(int)GroundMaterial.Dirt], 1f);
            _pVisual.Play_FootstepEffect((int)GroundMaterial.Dirt);

        }
    }

    public void Init_EyeCondition(int _index) {
        if (_raceModel._eyeConditionIsInfinite)
            return;

        // The integer is cast straight to EyeCondition and shown for 1.25 seconds. Nothing happens
        // while an infinite eye condition is active.
        _raceModel.Set_EyeCondition((EyeCondition)_index, 1.25f);
    }
    public void Init_MouthCondition(int _index) {
        if (_raceModel._mouthConditionIsInfinite)
            return;

        // This mirrors Init_EyeCondition for the mouth, using the same 1.25 second duration.
        _raceModel.Set_MouthCondition((MouthCondition)_index, 1.25f);
    }
}
