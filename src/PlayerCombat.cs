/*
 * Runs a networked player's combat with Mirror: weapon sheathing, quick-swapping between main and
 * alt weapon, blocking, and melee, ranged and charged magic attacks. Every frame, on every
 * instance, Update refreshes server-side timers and the equipped weapon, then reads input only on
 * the active local player. Input handlers act locally at once for responsiveness, then ask the
 * server through Commands to change synced state (sheath condition, alt weapon, blocking, player
 * action). SyncVar hooks and ClientRpcs replay the visual results on all clients. The server owns
 * the attack-action countdown that returns the player to Idle, and the client owns combo, charge
 * and cooldown timers.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerCombat : NetworkBehaviour {

    private Player _player;
    private PlayerMove _pMove;
    private PlayerInventory _pInventory;
    private PlayerEquipment _pEquipment;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;
    private PlayerStats _pStats;
    
    private bool _cursorOnUI = false;
    /// <summary>
    /// Client-side lockout timer. While it is above zero, _commandBuffer is true and sheathing and
    /// quick-swapping are refused.
    /// </summary>
    private float _currentCommandTimer;
    private bool _commandBuffer;

    //Player Combat Params=================================
    [Header("Weapon Sheathing")]
    [SyncVar(hook = nameof(OnWeaponSheatheChange))] public WeaponSheathCondition _currentSheathCondition = WeaponSheathCondition.Sheathed;
    /// <summary>
    /// Value loaded into _currentCommandTimer after a sheathe or swap. Because it drains at 0.1 per
    /// second, the default 0.65 keeps the lockout on for about 6.5 seconds.
    /// </summary>
    [SerializeField] private float _commandBufferTimer = 0.65f;
    [Header("Player Combat Params")]
    public SwingState _currentSwingState = SwingState.Swing_One;
    public ScriptableWeaponType _currentScriptableWeaponType = null;
    public ScriptableWeaponType _unarmedScriptableWeaponType = null;
    [SerializeField] private Transform _airAttackCastPos = null;
    /// <summary>
    /// Cleared only for magic weapons, so a held charge level is not reset to Swing_One by the
    /// combo timer.
    /// </summary>
    private bool _allowComboResetBuffer = true;
    private float _attackSwingCooldown = 0.8f;
    /// <summary>
    /// Refilled into _currentComboResetBuffer on each melee attack and drained at 1.25 per second,
    /// so the default 1.35 gives about 1.08 seconds to chain the next swing before the combo
    /// returns to Swing_One.
    /// </summary>
    private float _maxComboResetBuffer = 1.35f;
    private float _currentComboResetBuffer = 0f;
    /// <summary>
    /// Holds the earliest Time.time at which the next attack may start, not the time of the last
    /// click.
    /// </summary>
    private float _lastClickedTime = 0f;
    /// <summary>
    /// Server-only countdown. While above zero, the Attacking or Blocking action is held. When it
    /// reaches zero, Server_Params returns the player to Idle.
    /// </summary>
    private float _currentAttackConditionBuffer;
    public bool _isAirAttacked = false;
    /// <summary>
    /// Set by a jump attack so Handle_MeleeAirAttacking knows a landing or wall impact still has to
    /// be resolved.
    /// </summary>
    private bool _airAttackInput = false;

    [Header("Equipped Weaponry")]
    public ScriptableWeapon _equippedWeapon = null;
    public ScriptableShield _equippedShield = null;
    [SyncVar] public bool _isUsingAltWeapon = false;
    /// <summary>
    /// Switched by Apply_EquippedWeaponry and Remove_EquippedWeaponry. Melee handling treats being
    /// unarmed as melee even though _equippedWeapon is null.
    /// </summary>
    private bool _isUnarmed = true;
    /// <summary>
    /// Refreshed every frame by scanning the equipment slots by tag. The weapon and shield logic
    /// reads _scriptableEquip from these without further null checks.
    /// </summary>
    [HideInInspector] public EquipData _foundWeaponEquip = null;
    [HideInInspector] public EquipData _foundAltWeaponEquip = null;
    [HideInInspector] public EquipData _foundShieldEquip = null;

    [Header("Melee Weapon Params")]
    public Collider _meleeHitBox = null;
    public Collider _meleeJumpHitBox = null;
    [SerializeField] private DamageCollider _meleeDamageCollider = null;
    [SerializeField] private DamageCollider _meleeJumpDamageCollider = null;

    [Header("Ranged Weapon Params")]
    public Transform _rangeWeaponBulletPos = null;
    /// <summary>
    /// One slot per swing state, indexed by the same integer as _weaponProjectiles. A filled slot
    /// means that state fires a parented particle system instead of a pooled projectile.
    /// </summary>
    [SerializeField] private ParticleSystem[] _rangeProjectileParticles = null;

    [Header("Magic Weapon Params")]
    public bool _isChargingWeapon = false;
    private float _currentMagicChargeBuffer = 0f;

    [Header("Blocking Params")]
    [SyncVar(hook = nameof(OnBlockingChange))] public bool _isBlocking = false;
    /// <summary>
    /// The local player's own record of whether it last asked to block. Commands are sent only when
    /// this flips, so holding the button does not spam the server.
    /// </summary>
    private bool _localBlocking = false;
    /// <summary>
    /// Minimum gap of 0.35 seconds between block toggles. It is also set by the server when a block
    /// is cancelled, so a held button does not re-block immediately.
    /// </summary>
    private float _blockControlBuffer = 0f;
    /// <summary>
    /// Server-side accumulator that paces stamina drain while blocking.
    /// </summary>
    private float _staminaReductionRate = 0f;

    //Hook Functions for Params=================================
    private void OnBlockingChange(bool _oldBool, bool _newBool)
    {
        // Runs on every client when the synced blocking flag changes. The block pose goes on
        // animation layer 3 and the block orb is scaled to 6.5 or to zero.
        if (_newBool)
        {
            _pVisual.Local_CrossFadeAnim("Block_NoShield", 0f, 3);
            _pVisual._blockOrbEffect.setScale = new Vector3(6.5f, 6.5f, 6.5f);
            _pVisual._preventRotationLerp = false;
            _pVisual.Cmd_ResetSpinPlayerModel();
        }
        else
        {
            _pVisual.Local_CrossFadeAnim("Empty", 0f, 3);
            _pVisual._blockOrbEffect.setScale = Vector3.zero;
        }
    }

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pMove = GetComponent<PlayerMove>();
        _pInventory = GetComponent<PlayerInventory>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pStats = GetComponent<PlayerStats>();

        // Both hitboxes start disabled and only turn on during an attack. Interrupts switch them
        // off again.
        _meleeHitBox.enabled = false;
        _meleeJumpHitBox.enabled = false;
    }

    private void Update()
    {
        // These two run on every instance, including remote players and a dead or inactive player,
        // so server timers and weapon visuals stay current for everyone.
        Server_Params();
        Handle_EquippedWeaponry();

        // Input handling stops here unless this is the active, locally owned player. The order
        // matters: buffers tick before controls read _commandBuffer.
        if (_player._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        if (!isLocalPlayer)
        {
            return;
        }

        Client_HandleLocalBuffers();
        Handle_WeaponSheatheControl();
        Handle_QuickSwapWeaponControl();
        Handle_CombatControl();
    }

    //Server Functions=================================
    [ServerCallback]
    private void Server_Params()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // A buffering player is forced out of blocking on the server.
        if (_player._bufferingStatus)
        {
            Network_isBlocking = false;
        }

        if (_isBlocking)
        {
            // The accumulator is capped at 0.6 and cleared each time it passes 0.3. The result is
            // one stamina point lost roughly every 0.3 seconds, about 3.3 per second.
            if (_staminaReductionRate < 0.6f)
            {
                _staminaReductionRate += Time.deltaTime;
            }

            if (_staminaReductionRate >= 0.3f)
            {
                StatusEntity _statusEntity = GetComponent<StatusEntity>();
                _statusEntity.Network_currentStamina = _statusEntity._currentStamina - 1;
                _staminaReductionRate = 0f;
            }

            // When stamina runs out, blocking ends here, and the owning client is told to clear
            // its local flag and wait out the toggle buffer.
            if (GetComponent<StatusEntity>()._currentStamina <= 0)
            {
                Network_isBlocking = false;
                Target_CancelBlock();
            }

            // Refreshed every blocking frame, so the Blocking action only lapses 0.15 seconds
            // after the block ends.
            _currentAttackConditionBuffer = 0.15f;
            _player.Network_currentPlayerAction = PlayerAction.Blocking;
        }
        else
        {
            _staminaReductionRate = 0f;
        }

        //Counts down, operated on server
        if (_currentAttackConditionBuffer > 0f)
        {
            _currentAttackConditionBuffer -= Time.deltaTime;
        }
        else if (_player._currentPlayerAction == PlayerAction.Attacking || _player._currentPlayerAction == PlayerAction.Blocking)
        {
            if (!_isAirAttacked)
            {
                _player.Network_currentPlayerAction = PlayerAction.Idle;
                _currentAttackConditionBuffer = 0f;
            }
        }
    }

    //Client Functions=================================
    [ClientCallback]
    private void Client_HandleLocalBuffers()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        // Taken before the decrement, so the flag reflects the timer at the start of this frame.
        _commandBuffer = _currentCommandTimer > 0f;
        if (_currentCommandTimer > 0f)
        {
            _currentCommandTimer -= 1f * 0.1f * Time.deltaTime;
        }

        //--------------------------- This ones for melee attack
        if (_allowComboResetBuffer)
        {
            if (_currentComboResetBuffer > 0f)
            {
                _currentComboResetBuffer -= 1f * 1.25f * Time.deltaTime;
            }

            // When the combo window has expired, the next melee swing starts the chain from
            // Swing_One again.
            if (_currentComboResetBuffer <= 0f)
            {
                _currentComboResetBuffer = 0f;
                _currentSwingState = SwingState.Swing_One;
            }
        }
    }

    private void Handle_EquippedWeaponry()
    {
        // If several slots carry the same tag, the last one in the array is the one kept.
        for (int i = 0; i < _pEquipment._equips.Length; i++)
        {
            if (_pEquipment._equips[i]._equipTag == "Weapon")
            {
                _foundWeaponEquip = _pEquipment._equips[i];
            }

            if (_pEquipment._equips[i]._equipTag == "Alt Weapon")
            {
                _foundAltWeaponEquip = _pEquipment._equips[i];
            }

            if (_pEquipment._equips[i]._equipTag == "Shield")
            {
                _foundShieldEquip = _pEquipment._equips[i];
            }
        }

        //Set weapon
        bool _hasWeapon = false;
        // The alt weapon flag, synced from the server, picks which slot decides between equipping
        // and unequipping. This re-applies the weapon every frame, not only on change.
        if (_isUsingAltWeapon)
        {
            _hasWeapon = _foundAltWeaponEquip._scriptableEquip != null;
        }
        else
        {
            _hasWeapon = _foundWeaponEquip._scriptableEquip != null;
        }

        if (_hasWeapon)
        {
            Apply_EquippedWeaponry();
        }
        else
        {
            Remove_EquippedWeaponry();
        }

        //Set shield
        bool _hasShield = _foundShieldEquip._scriptableEquip != null;
        if (_hasShield)
        {
            _equippedShield = (ScriptableShield)_foundShieldEquip._scriptableEquip;
        }
        else
        {
            _equippedShield = null;
        }
    }
    
    /// <summary>
    /// Q toggles between the main and alt weapon when the player is idle, not in the command
    /// lockout, not movement-locked and alive. Otherwise it shows a short prompt saying why.
    /// </summary>
    [ClientCallback]
    private void Handle_QuickSwapWeaponControl()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (_player._bufferingStatus)
        {
            return;
        }

        if (_player._inChat)
        {
            return;
        }

        if (_isChargingWeapon)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            if (_player._currentPlayerAction != PlayerAction.Idle)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Busy");
            }
            else if (_commandBuffer)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Busy");
            }
            else if (_pMove._movementLockType != MovementLockType.None)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Stunned");
            }
            else if (_player._currentPlayerCondition == PlayerCondition.Dead)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
            }
            else
            {
                // The swap is requested from the server, while the combo reset, sound and lockout
                // happen locally right away.
                Cmd_QuickSwapWeapon();
                _currentSwingState = SwingState.Swing_One;
                _pSound._aSrcPlayerUI.PlayOneShot(_pSound._weaponQuickSwitchSfx, 0.45f);
                _currentCommandTimer = _commandBufferTimer;
            }
        }
    }

    [Command]
    private void Cmd_QuickSwapWeapon()
    {
        // Flips the synced alt flag. Stats are then recalculated on the server so they match the
        // weapon now in use.
        if (_isUsingAltWeapon)
        {
            Network_isUsingAltWeapon = false;
        }
        else
        {
            Network_isUsingAltWeapon = true;
        }

        _pStats.Apply_StatCalculations();
    }

    [Command]
    public void Cmd_SheatheWeapon(WeaponSheathCondition _sheatheType)
    {
        // The value comes from a client, so anything outside the enum's defined values is ignored.
        if (!System.Enum.IsDefined(typeof(WeaponSheathCondition), _sheatheType))
        {
            return;
        }

        //Chain happens in the Sheathe variable hook method
        Network_currentSheathCondition = _sheatheType;
    }

    public void OnWeaponSheatheChange(WeaponSheathCondition _oldValue, WeaponSheathCondition _newValue)
    {
        // Hooks can fire before the race model exists, for example on a freshly spawned player.
        // The coroutine therefore defers the animation work.
        StartCoroutine(Queue_WeaponSheatheCondition());
    }

    private IEnumerator Queue_WeaponSheatheCondition()
    {
        // Always waits at least one frame and then keeps waiting until a race model is present. It
        // then reads the sheath condition as it stands at that moment, not the hook's arguments.
        do yield return null; while (!_pVisual._playerRaceModel);

        //Set to pissed if unsheathed
        if (_currentSheathCondition == WeaponSheathCondition.Unsheathed)
        {
            // The clip goes on animation layer 2. A missing handle is replaced by an empty name.
            _pVisual.Local_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeSheatheClipHandle ?? "", 0f, 2);

            //Race Specific
            if (_pVisual._playerRaceModel)
            {
                _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 0.95f);
            }
        }

        if (_currentSheathCondition == WeaponSheathCondition.Sheathed)
        {
            _pVisual.Local_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeUnsheatheClipHandle ?? "", 0f, 2);
            _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[6], 0.45f);
        }
    }

    [ClientCallback]
    private void Handle_WeaponSheatheControl()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        // Sheathing changes only start from an idle, unlocked, non-charging player outside chat
        // and outside the command lockout.
        if (_player._currentPlayerAction != PlayerAction.Idle)
        {
            return;
        }

        if (_pMove._movementLockType != MovementLockType.None)
        {
            return;
        }

        if (_player._bufferingStatus)
        {
            return;
        }

        if (_isChargingWeapon)
        {
            return;
        }

        if (_player._inChat)
        {
            return;
        }

        if (_commandBuffer)
        {
            return;
        }

        //Check to unsheathe
        if (_currentSheathCondition == WeaponSheathCondition.Sheathed)
        {
            // Keeps the combo at its start while sheathed, so the first swing after drawing the
            // weapon is always Swing_One.
            _currentSwingState = SwingState.Swing_One;
            // By C# precedence this reads as three options: the attack key while not in UI, or a Z
            // press, or right mouse held while not in UI with stamina above zero.
            if (Input.GetKey(InputControlManager.current.attack) && !_player._inUI || Input.GetKeyDown(KeyCode.Z) || Input.GetKey(KeyCode.Mouse1) && !_player._inUI && GetComponent<StatusEntity>()._currentStamina > 0)
            {
                //This includes a boolean for determining if player is mounting an object or at the edge of one
                if (_pMove._currentMovementAction == MovementAction.Climbing)
                {
                    return;
                }
                if (_pMove._currentMovementAction == MovementAction.OnLedge)
                {
                    return;
                }

                // The client only asks for the change. The synced value and its hook drive the
                // animation, and the lockout starts locally at once.
                Cmd_SheatheWeapon(WeaponSheathCondition.Unsheathed);
                _currentCommandTimer = _commandBufferTimer;
                return;
            }
        }

        //Check to sheathe
        if (_currentSheathCondition == WeaponSheathCondition.Unsheathed)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                Cmd_SheatheWeapon(WeaponSheathCondition.Sheathed);
                _currentCommandTimer = _commandBufferTimer;
            }
        }
    }

    /// <summary>
    /// Server-side reset of an attack in progress: it optionally clears layer 3 and disables both
    /// hitboxes. It then has every client do the same and clear any magic charge. Sending Swing_One
    /// to the charge display clears the charge effect without playing a charge sound.
    /// </summary>
    [ServerCallback]
    public void Server_InterruptCombat(bool _resetAnimation)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (_resetAnimation)
        {
            _pVisual.Local_CrossFadeAnim("Empty", 0f, 3);
        }

        _meleeHitBox.enabled = false;
        _meleeJumpHitBox.enabled = false;
        _isAirAttacked = false;

        Rpc_WeaponChargeDisplay(SwingState.Swing_One);
        Rpc_InterruptCombat(_resetAnimation);
    }

    [ClientRpc]
    private void Rpc_InterruptCombat(bool _resetAnimation)
    {
        // Also clears the client-owned combo state and magic charge, which the server does not
        // track.
        _currentSwingState = SwingState.Swing_One;
        if (_resetAnimation)
        {
            _pVisual.Local_CrossFadeAnim("Empty", 0f, 3);
        }

        _meleeHitBox.enabled = false;
        _meleeJumpHitBox.enabled = false;
        _isAirAttacked = false;
        _currentMagicChargeBuffer = 0f;
        _isChargingWeapon = false;
    }

    [Command]
    public void Cmd_InterruptCombat(bool _resetAnimation)
    {
        Server_InterruptCombat(_resetAnimation);
    }

    [ClientCallback]
    private void Handle_CombatControl()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (_player._bufferingStatus)
        {
            return;
        }

        // Every attack and block handler below this point needs the weapon drawn and a player that
        // is not casting, interacting, climbing, on a ledge or movement-locked.
        if (_currentSheathCondition != WeaponSheathCondition.Unsheathed)
        {
            return;
        }

        if (_player._currentPlayerAction == PlayerAction.Casting)
        {
            return;
        }

        if (_player._currentPlayerAction == PlayerAction.Interacting)
        {
            return;
        }

        //Check if in air or mounting otherwise
        if (_pMove._currentMovementAction == MovementAction.Climbing)
        {
            return;
        }

        if (_pMove._currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }

        if (_pMove._movementLockType != MovementLockType.None)
        {
            return;
        }

        if (_player._currentPlayerAction == PlayerAction.Attacking)
        {
            // While an attack is active, the weapon type's movement-speed reduction is applied
            // every frame.
            _pMove._currentRevUpSpeed = _currentScriptableWeaponType._movSpeedDecrease;
        }

        //Check to block
        Handle_Blocking();

        // Blocking takes priority: no attack handler runs while the synced block flag is set.
        if (_isBlocking)
        {
            return;
        }

        // All three are called. Each returns early unless the equipped weapon's combat type
        // matches, and unarmed counts as melee.
        Handle_MeleeAttacking();
        Handle_RangedAttacking();
        Handle_MagicAttacking();
    }

    [ClientCallback]
    private void Handle_MeleeAirAttacking()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (!_isAirAttacked)
        {
            return;
        }

        //Buffers the attack on land
        if (!_airAttackInput)
        {
            return;
        }

        LayerMask _groundLayer = LayerMask.GetMask("Ground");
        // A sphere of radius 1.45 is cast 3.25 units forward on the Ground layer. A hit means the
        // jump attack struck a wall, so the player is knocked back and upward, kept locked in
        // midair, and the attack is interrupted without clearing the layer.
        if (gameObject.scene.GetPhysicsScene().SphereCast(_airAttackCastPos.position, 1.45f, transform.forward, out RaycastHit _parallelHit, 3.25f, _groundLayer))
        {
            _pVisual.Cmd_CrossFadeAnim("JumpAtk_HitWall", 0.01f, 3);
            _pVisual.Cmd_CrossFadeAnim("Fall", 0.01f, 0);
            _pVisual.Cmd_ResetSpinPlayerModel();

            _pMove.Init_Jump(25.5f, -20.5f, 45.5f);
            Cmd_InitAttackAction();

            _pMove._lockControlMidair = true;
            _isAirAttacked = false;
            _airAttackInput = false;

            Cmd_InterruptCombat(false);
        }
        else if (_pMove.RayGroundCheck())
        {
            _pMove.Apply_MovementLockCondition(MovementLockType.Soft_lock, 0.4f);
            _pVisual.Cmd_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeJumpLandClipHandle ?? "", 0f, 3);
            _pVisual.Cmd_ResetSpinPlayerModel();
            Cmd_InitAttackAction();

            _isAirAttacked = false;
            _airAttackInput = false;
        }
    }

    [Command]
    private void Cmd_ApplyBlockCondition(bool _isTrue)
    {
        // Starting a block first cancels any attack in progress on the server.
        if (_isTrue)
        {
            Server_InterruptCombat(false);
        }

        Network_isBlocking = _isTrue;
    }

    [TargetRpc]
    public void Target_CancelBlock()
    {
        _localBlocking = false;
        _blockControlBuffer = 0.35f;
    }

    //Combat Utilities=======================================================
    [Command]
    private void Cmd_WeaponChargeDisplay(SwingState _value)
    {
        // The value comes from a client, so undefined swing states are dropped.
        if (!System.Enum.IsDefined(typeof(SwingState), _value))
        {
            return;
        }

        PlayerModelAnimManager _playerModelAnimManager = GetComponentInChildren<PlayerModelAnimManager>();
        if (!_playerModelAnimManager)
        {
            return;
        }

        // Shown on the server's own copy, then mirrored to all clients.
        _playerModelAnimManager.Init_ChargeEffect(_value);
        Rpc_WeaponChargeDisplay(_value);
    }

    [ClientRpc]
    private void Rpc_WeaponChargeDisplay(SwingState _value)
    {
        PlayerModelAnimManager _playerModelAnimManager = GetComponentInChildren<PlayerModelAnimManager>();
        if (!_playerModelAnimManager)
        {
            return;
        }

        _playerModelAnimManager.Init_ChargeEffect(_value);
        // Only the two higher charge levels play a sound: a weak charge at Swing_Two and a full
        // charge at Swing_Three. Swing_One just resets the effect.
        switch (_value)
        {
            case SwingState.Swing_Two:
                _pSound._aSrcGeneral.PlayOneShot(_equippedWeapon.weaponType._chargeWeakSfx, 0.45f);
                break;
            case SwingState.Swing_Three:
                _pSound._aSrcGeneral.PlayOneShot(_equippedWeapon.weaponType._chargeSfx, 0.45f);
                break;
        }
    }

    //===================================================================================

    private void Apply_EquippedWeaponry()
    {
        // Kept so projectile particles are rebuilt only when the weapon actually changes, not on
        // every per-frame re-apply.
        ScriptableWeapon _lastWeapon = _equippedWeapon;
        if (_isUsingAltWeapon)
        {
            _equippedWeapon = (ScriptableWeapon)_foundAltWeaponEquip._scriptableEquip;
        }
        else
        {
            _equippedWeapon = (ScriptableWeapon)_foundWeaponEquip._scriptableEquip;
        }

        if (GetComponent<PlayerVisual>()._raceModelED)
        {
            GetComponent<PlayerVisual>()._raceModelED.Apply_WeaponDisplay(_equippedWeapon);
        }

        // Cooldown, combo window, weapon type and hitbox scale all come from the weapon type, so
        // switching weapons changes attack timing as well as visuals.
        _attackSwingCooldown = _equippedWeapon.weaponType._attackSwingCooldown;
        _maxComboResetBuffer = _equippedWeapon.weaponType._maxComboResetBuffer;
        _currentScriptableWeaponType = _equippedWeapon.weaponType;
        _meleeHitBox.transform.localScale = _currentScriptableWeaponType._hitboxScale;

        //Begin projectiles for Range and Magic weapons
        bool _canShootProjectile = _equippedWeapon.weaponType._combatType == WeaponCombatType.Ranged || _equippedWeapon.weaponType._combatType == WeaponCombatType.Magic;
        // Only ranged and magic weapons get parented particle projectiles. A melee weapon leaves
        // the array as it is.
        if (_canShootProjectile)
        {
            for (int i = 0; i < _rangeProjectileParticles.Length; i++)
            {
                //The weapon before's particles go with it
                if (_rangeProjectileParticles[i] != null && _equippedWeapon != _lastWeapon)
                {
                    Destroy(_rangeProjectileParticles[i].gameObject);
                    _rangeProjectileParticles[i] = null;
                }

                if (_rangeProjectileParticles[i] == null)
                {
                    // A slot is filled only if the weapon defines a prefab at that index and the
                    // prefab has a ParticleSystem. Other slots stay null, and those states fall
                    // back to pooled projectiles when fired.
                    if (i < _equippedWeapon._weaponProjectiles.Length && _equippedWeapon._weaponProjectiles[i] && _equippedWeapon._weaponProjectiles[i].GetComponent<ParticleSystem>())
                    {
                        GameObject _rProjObj = Instantiate(_equippedWeapon._weaponProjectiles[i]);
                        _rProjObj.transform.SetParent(_rangeWeaponBulletPos);
                        _rProjObj.transform.localPosition = Vector3.zero;
                        _rProjObj.transform.localRotation = Quaternion.identity;
                        _rangeProjectileParticles[i] = _rProjObj.GetComponent<ParticleSystem>();

                        // Tags the particle's damage collider with this player as its owner.
                        _rProjObj.GetComponent<DamageCollider>()._parentObject = this.gameObject;
                    }
                }
            }
        }
        //End

        _meleeDamageCollider._dmgType = (DamageType)_equippedWeapon.weaponType._combatType;
        _meleeJumpDamageCollider._dmgType = (DamageType)_equippedWeapon.weaponType._combatType;

        _meleeDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;
        _meleeJumpDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;

        // A weapon without its own element falls back to the game's default combat element. The
        // melee and jump colliders are handled the same way.
        if (_equippedWeapon._combatElement)
        {
            _meleeDamageCollider._combatElement = _equippedWeapon._combatElement;
        }
        else
        {
            _meleeDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        }

        if (_equippedWeapon._combatElement)
        {
            _meleeJumpDamageCollider._combatElement = _equippedWeapon._combatElement;
        }
        else
        {
            _meleeJumpDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        }

        // The jump hitbox may deal damage repeatedly while overlapping, at the rate the weapon
        // type gives.
        _meleeJumpDamageCollider._isPersistantDamage = _equippedWeapon.weaponType._jumpAtkPersistantDamage;
        _meleeJumpDamageCollider._outputBuffer = _equippedWeapon.weaponType._persistantDamageRate;

        _isUnarmed = false;
    }

    private void Remove_EquippedWeaponry()
    {
        //Delete range attacks
        for (int i = 0; i < _rangeProjectileParticles.Length; i++)
        {
            if (_rangeProjectileParticles[i] != null)
            {
                Destroy(_rangeProjectileParticles[i].gameObject);
                _rangeProjectileParticles[i] = null;
            }
        }

        if (GetComponent<PlayerVisual>()._raceModelED)
        {
            _pVisual._raceModelED.Remove_WeaponDisplay();
        }

        _meleeDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        _meleeJumpDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;

        // Unarmed play uses its own weapon type asset for timings and clip names. Code that reads
        // _currentScriptableWeaponType therefore still works with no weapon.
        _currentScriptableWeaponType = _unarmedScriptableWeaponType;
        _pVisual.Local_CrossFadeAnim("Hold_None", 0f, 2);

        _attackSwingCooldown = _currentScriptableWeaponType._attackSwingCooldown;
        _maxComboResetBuffer = _currentScriptableWeaponType._maxComboResetBuffer;
        // Unarmed hits use a fixed hitbox scale of 3.5 on each axis instead of a weapon type's
        // scale.
        _meleeHitBox.transform.localScale = new Vector3(3.5f, 3.5f, 3.5f);

        _equippedWeapon = null;
        _isUnarmed = true;
    }

    private void Handle_Blocking()
    {
        if (_player._inChat)
        {
            return;
        }

        if (_player._inUI)
        {
            return;
        }

        //Cannot block if sprinting
        if (_pMove._currentMovementAction == MovementAction.Dashing)
        {
            return;
        }

        if (_player._isHurt)
        {
            return;
        }

        int _currStam = GetComponent<StatusEntity>()._currentStamina;
        // The toggle buffer only counts down while this method runs, which means while the weapon
        // is drawn and the player is free to act.
        if (_blockControlBuffer > 0f)
        {
            _blockControlBuffer -= Time.deltaTime;
        }

        // Holding right mouse starts a block once stamina is above zero and the toggle buffer has
        // expired. Releasing it ends the block. Example: press, then release after 0.1 seconds.
        // The release is ignored until 0.35 seconds have passed, because the else branch does not
        // check the buffer but _localBlocking only flips once.
        if (Input.GetKey(KeyCode.Mouse1))
        {
            if (_currStam <= 0)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
                return;
            }

            if (_blockControlBuffer > 0f)
            {
                return;
            }

            if (!_localBlocking)
            {
                Cmd_ApplyBlockCondition(true);
                _blockControlBuffer = 0.35f;
                _localBlocking = true;
            }
        }
        else
        {
            if (_localBlocking)
            {
                Cmd_ApplyBlockCondition(false);
                _blockControlBuffer = 0.35f;
                _localBlocking = false;
            }
        }
    }

    private void Handle_MeleeAttacking()
    {
        // Unarmed is checked first, so _equippedWeapon is never dereferenced while it is null.
        bool _isMeleeWeapon = _isUnarmed || _equippedWeapon.weaponType._combatType == WeaponCombatType.Melee;
        if (!_isMeleeWeapon)
        {
            return;
        }

        _allowComboResetBuffer = true;

        // Auto-attack weapon types swing for as long as the key is held. Others need a fresh press
        // for each swing, with both limited by the swing cooldown.
        if (_currentScriptableWeaponType._canAutoAttack)
        {
            if (Input.GetKey(InputControlManager.current.attack))
            {
                Init_MeleeAttack();
            }
        }
        else
        {
            if (Input.GetKeyDown(InputControlManager.current.attack))
            {
                Init_MeleeAttack();
            }
        }

        // Checked after the swing input so a jump attack started this frame is tracked from the
        // next frame on.
        Handle_MeleeAirAttacking();
    }

    private void Handle_RangedAttacking()
    {
        if (!_equippedWeapon)
        {
            return;
        }

        bool _isRangedWeapon = _equippedWeapon.weaponType._combatType == WeaponCombatType.Ranged;
        if (!_isRangedWeapon)
        {
            return;
        }

        _allowComboResetBuffer = true;

        // Ranged weapons always fire on a held key. The swing cooldown inside Init_RangedAttack
        // limits the rate.
        if (Input.GetKey(InputControlManager.current.attack))
        {
            Init_RangedAttack();
        }
    }

    private void Handle_MagicAttacking()
    {
        if (!_equippedWeapon)
        {
            return;
        }

        bool _isMagicWeapon = _equippedWeapon.weaponType._combatType == WeaponCombatType.Magic;
        if (!_isMagicWeapon)
        {
            return;
        }

        _allowComboResetBuffer = false;

        Handle_MagicAttack();
    }

    /// <summary>
    /// A magic attack is a hold-to-charge then release-to-fire cycle. Each _chargeInterval spent
    /// holding raises the swing state by one, up to Swing_Three. Releasing fires the clip for the
    /// level reached. Example: with an interval of 0.5, holding for 1.1 seconds reaches
    /// Swing_Three, because the state goes up at 0.5 and again at 1.0.
    /// </summary>
    [ClientCallback]
    private void Handle_MagicAttack()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        //Close UI while charging
        if (_isChargingWeapon && _player._inUI)
        {
            Release_MagicWeaponCharge();
        }

        //Cannot attack in UI or chat
        if (_player._inChat || _player._inUI)
        {
            return;
        }

        //return if too early
        if (Time.time < _lastClickedTime)
        {
            return;
        }

        if (Input.GetKey(InputControlManager.current.attack))
        {
            //Set charge effect levels to true if not in attack cycle, client command
            if (_currentSwingState != SwingState.Swing_Three)
            {
                _currentMagicChargeBuffer += Time.deltaTime;
                if (_currentMagicChargeBuffer >= _equippedWeapon._chargeInterval)
                {
                    _currentMagicChargeBuffer = 0f;
                    _currentSwingState++;

                    Cmd_WeaponChargeDisplay(_currentSwingState);
                }
            }
            else
            {
                _currentMagicChargeBuffer = 0f;
            }

            // The first frame of a hold starts the charge animation and restarts the level at
            // Swing_One. Any increase earlier in that same frame is overwritten.
            if (!_isChargingWeapon)
            {
                _pVisual.Cmd_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeChargeHandle ?? "", _currentScriptableWeaponType._smoothBetweenClips, 3);
                _currentSwingState = SwingState.Swing_One;
                _isChargingWeapon = true;
            }
        }
        else if (_isChargingWeapon)
        {
            Release_MagicWeaponCharge();
        }
    }

    [ClientCallback]
    private void Release_MagicWeaponCharge()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        // Sets the cooldown before the next charge can begin.
        _lastClickedTime = Time.time + _attackSwingCooldown;
        _currentMagicChargeBuffer = 0f;

        // The attack clip is named by the type's attack handle followed by the swing state's
        // numeric value plus one. The charge level reached therefore picks which attack animation
        // plays.
        _pVisual.Cmd_CrossFadeAnim($"{_currentScriptableWeaponType._weaponTypeAttackClipHandle}{(int)(_currentSwingState + 1)}", _currentScriptableWeaponType._smoothBetweenClips, 3);
        // Clears the charge effect on all clients.
        Cmd_WeaponChargeDisplay(SwingState.Swing_One);

        Cmd_InitAttackAction();
        _isChargingWeapon = false;
    }

    [ClientCallback]
    private void Init_RangedAttack()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        //Cannot attack in UI or chat
        if (_player._inChat || _player._inUI)
        {
            return;
        }

        //return if too early
        if (Time.time < _lastClickedTime)
        {
            return;
        }

        // Ranged shots use the current swing state without advancing it, so the same attack clip
        // repeats.
        _lastClickedTime = Time.time + _attackSwingCooldown;

        _pVisual.Cmd_CrossFadeAnim($"{_currentScriptableWeaponType._weaponTypeAttackClipHandle}{(int)(_currentSwingState + 1)}", _currentScriptableWeaponType._smoothBetweenClips, 3);
        Cmd_InitAttackAction();
    }

    /// <summary>
    /// Fires the shot for a given swing-state index. A particle system prepared for that index is
    /// played. Otherwise a projectile is taken from the pool by prefab name, placed at the bullet
    /// position and tagged with this player.
    /// </summary>
    public void Init_ShootProjectile(int _swingState)
    {
        //Checks to see if bullet is a particle or a projectile
        if (_rangeProjectileParticles[_swingState] != null)
        {
            _rangeProjectileParticles[_swingState].Play();
        }
        else
        {
            if (_swingState >= _equippedWeapon._weaponProjectiles.Length || _equippedWeapon._weaponProjectiles[_swingState] == null)
            {
                Debug.LogWarning("No weapon projectile object found on the scriptable weapon. Check it to make sure it does.");
                return;
            }

            GameObject _thisProjectile = PoolManager._current.RequestObject(_equippedWeapon._weaponProjectiles[_swingState].name, 0f);
            _thisProjectile.transform.SetPositionAndRotation(_rangeWeaponBulletPos.position, _rangeWeaponBulletPos.rotation);
            // The projectile is parented to the player only long enough to give its damage
            // collider the owner information, then detached so it moves freely.
            _thisProjectile.transform.SetParent(gameObject.transform);

            DamageCollider _dmgCol = _thisProjectile.GetComponentInChildren<DamageCollider>();
            _dmgCol._parentObject = this.gameObject;
            _dmgCol.Get_ParentObjectInfo(this.gameObject);

            _thisProjectile.transform.SetParent(null);

            // Element, force and recoil are applied only on the server.
            if (isServer)
            {
                //Set element
                if (_equippedWeapon._combatElement)
                {
                    _dmgCol._combatElement = _equippedWeapon._combatElement;
                }

                // Reads the force for this index, so _weaponForces needs an entry for each swing
                // state that fires.
                _dmgCol._damageForce = _equippedWeapon._weaponForces[_swingState];

                //This is the process of setting the x amount of forces to the projectiles.
                if (_swingState == 1)
                {
                    _pMove.Target_InitJump(20f, -35f, 43.5f);
                    _pMove.Target_LockLookRoationMidair();
                }

                if (_swingState == 2)
                {
                    _pMove.Target_InitJump(28f, -45f, 43.5f);
                    _pMove.Target_LockLookRoationMidair();
                }
            }
        }
    }

    [ClientCallback]
    private void Init_MeleeAttack()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        //Cannot attack in UI or chat
        if (_player._inChat || _player._inUI)
        {
            return;
        }

        //return if too early
        if (Time.time < _lastClickedTime)
        {
            return;
        }

        //Return if already airborne since we don't need the previous combo state to calculate a jump attack after it
        if (_isAirAttacked)
        {
            return;
        }

        LayerMask _groundLayer = LayerMask.GetMask("Ground");
        // A sphere of radius 0.65 is cast 3.25 units downward to see whether ground is close
        // beneath the player.
        bool _castHit = gameObject.scene.GetPhysicsScene().SphereCast(transform.position, 0.65f, Vector3.down, out RaycastHit _downHit, 3.25f, _groundLayer);
        // The attack becomes a jump attack in two cases, both needing no midair lock. The first is
        // more than 4.65 of air time with no ground within the downward cast. The second is more
        // than 0.65 of air time with jump input held. Otherwise it is a normal combo swing.
        bool _isAirAttack = _pMove._airTime > 4.65f & !_pMove._lockControlMidair && !_castHit || _pMove._airTime > 0.65f && _pMove._isJumpInput && !_pMove._lockControlMidair;
        if (_isAirAttack)
        {
            Jump_MeleeAttack();
        }
        else
        {
            Swing_MeleeAttack();
        }

        // Every melee attack, jump or ground, renews the server-side Attacking action, the swing
        // cooldown and the combo window.
        Cmd_InitAttackAction();
        _lastClickedTime = Time.time + _attackSwingCooldown;
        _currentComboResetBuffer = _maxComboResetBuffer;
    }

    //Melee Functions-----------------------------------------------------------------
    private void Jump_MeleeAttack()
    {
        if (_pMove._lockControlMidair)
        {
            return;
        }

        // Locks steering and marks the player as locked midair, then launches them with the weapon
        // type's jump-attack forces.
        _pMove._movementLockType = MovementLockType.Soft_lock;
        _pMove._lockControlMidair = true;
        _pMove.Init_Jump(_currentScriptableWeaponType._JumpAttackJumpForce, _currentScriptableWeaponType._JumpAttackFowardForce, _currentScriptableWeaponType._JumpAttackJumpGravityMultiply);

        _pVisual.Cmd_CrossFadeAnim("Jump", 0f, 0);
        _pVisual.Cmd_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeJumpAttackClipHandle ?? "", 0f, 3);

        // Jump attacks reset the ground combo, so after landing the next swing is Swing_One.
        _currentSwingState = SwingState.Swing_One;
        _airAttackInput = true;
    }

    private void Swing_MeleeAttack()
    {
        // Plays the clip for the current state and then advances it. Example: at Swing_Three the
        // third clip plays, the state moves past Swing_Three, and it wraps to Swing_One.
        _pVisual.Cmd_CrossFadeAnim($"{_currentScriptableWeaponType._weaponTypeAttackClipHandle}{(int)(_currentSwingState + 1)}", _currentScriptableWeaponType._smoothBetweenClips, 3);
        _currentSwingState++;

        if (_currentSwingState > SwingState.Swing_Three)
        {
            _currentSwingState = SwingState.Swing_One;
        }
    }

    /// <summary>
    /// Runs on the server, where the action and its countdown live. The weapon type's buffer, or
    /// 0.5 seconds when unarmed, sets how long the Attacking action lasts before Server_Params
    /// returns the player to Idle.
    /// </summary>
    [Command]
    private void Cmd_InitAttackAction()
    {
        _player.Network_currentPlayerAction = PlayerAction.Attacking;

        if (_equippedWeapon)
        {
            _currentAttackConditionBuffer = _equippedWeapon.weaponType._attackActionBuffer;
        }
        else
        {
            _currentAttackConditionBuffer = 0.5f;
        }
    }

    /// <summary>
    /// Setter wrappers for the three synced fields. Each assigns the field through Mirror's SyncVar
    /// setter with its own dirty bit (1, 2 or 4) so the change is sent to clients. The sheath and
    /// blocking setters pass their hooks.
    /// </summary>
    public WeaponSheathCondition Network_currentSheathCondition { get => _currentSheathCondition; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentSheathCondition, 1uL, OnWeaponSheatheChange); }
    public bool Network_isUsingAltWeapon { get => _isUsingAltWeapon; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _isUsingAltWeapon, 2uL, null); }
    public bool Network_isBlocking { get => _isBlocking; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _isBlocking, 4uL, OnBlockingChange); }
}
