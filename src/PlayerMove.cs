/*
 * Drives a Mirror-networked player's CharacterController on the owning client. Each Update reads
 * camera-relative input, turns the body, and applies walking, dashing, jumping, gravity and slope
 * forces, then plays matching animations through PlayerVisual. The movement state lives in
 * _currentMovementAction and is changed through Set_MovementAction, which filters transitions and
 * crossfades animations. Ground detection in RayGroundCheck has side effects: landing from a jump,
 * jump-dash or fall resets controller parameters, so the many ground checks made each frame also
 * end airborne states. Server code adjusts the synced _movSpeed and reaches the client through
 * TargetRpc calls that lock movement, set bounce parameters or start jumps.
 */
using System.Collections;
using Mirror;
using UnityEngine;
/// <summary>
/// Movement state used to pick animations and to gate input; every change in this class goes
/// through Set_MovementAction, which rejects some transitions.
/// </summary>
public enum MovementAction : byte
{
    Idle,
    Moving,
    Jumping,
    Falling,
    Dashing,
    JumpDashing,
    Climbing,
    OnLedge
}

/// <summary>
/// Soft locks zero the input and block turning, jumping and dashing until the lock timer runs out
/// on the ground, and the bounce variant also relaunches the player on landing meanwhile; Hard_lock
/// makes Handle_LocalPlayerControl skip every control and gravity step.
/// </summary>
public enum MovementLockType : byte
{
    None,
    Soft_lock,
    Soft_lock_bounce,
    Hard_lock,
}

public class PlayerMove : NetworkBehaviour
{
    [HeaderAttribute("General Movement")]
    [SerializeField]
    private CharacterController _playerController = null;
    private Player _player;
    private PlayerClimbing _pClimb;
    private PlayerTargeting _pTargeting;
    private PlayerVisual _pVisual;
    private PlayerCombat _pCombat;
    private PlayerWater _pWater;
    /// <summary>
    /// Not a unit direction: Set_Direction stores this frame's displacement, already scaled by
    /// speed and Time.deltaTime, so it is passed straight to CharacterController.Move, and it is
    /// zero whenever a lock or chat blocks input.
    /// </summary>
    public Vector3 _worldSpaceInput;
    public MovementLockType _movementLockType = MovementLockType.None;
    public MovementAction _currentMovementAction = MovementAction.Idle;
    public bool _lockControl = false;
    /// <summary>
    /// Seconds left on the current soft lock; Update only counts it down while grounded, so time in
    /// the air does not shorten the lock.
    /// </summary>
    private float _movLockBuffer = 0f;
    private bool _isLookDirection = true;
    public bool _lockControlMidair = false;
    [SerializeField]
    private float normalSpeed = 25f;
    public float baseNormalSpeed;
    [SyncVar]
    public float _movSpeed;
    [SerializeField]
    private float slopeForce = 4f;
    /// <summary>
    /// Rev-up is added to _movSpeed while walking on the ground; it grows by 1.15 per second and is
    /// cleared when input stops or the player action is not Idle.
    /// </summary>
    public float _maxRevUpSpeed = 2.5f;
    public float _currentRevUpSpeed = 0f;
    private bool lockDirectionToggle = false;

    [HeaderAttribute("Gravity")]
    [SerializeField]
    private float gravityScale = 0.8f;
    private Vector3 _gravity;
    [SerializeField]
    private float _baseGravityMultiplier;
    /// <summary>
    /// Rate at which _airTime grows per second; reset to _baseGravityMultiplier on landing, and
    /// replaced by Init_Jump only when a positive multiplier is passed.
    /// </summary>
    private float gravMultiply;
    [SerializeField]
    private float groundDetection = 0.02f;
    [SerializeField]
    private float defaultGravScale = 0.65f;
    [SerializeField]
    private float defaultStepOffset = 1.65f;
    [SerializeField]
    private float defaultSlopeOffset = 90f;
    public float _underwaterGravityScaleMod = 0f;
    /// <summary>
    /// Not seconds: grows by gravMultiply per second while off the ground and scales the gravity
    /// step, so the fall step gets larger the longer the player stays airborne.
    /// </summary>
    public float _airTime = 0f;

    [HeaderAttribute("Jumping")]//JUMP
    [SerializeField]
    private float _jumpForce = 20f;
    /// <summary>
    /// Stored by Target_SetBounceParams and used by Update to relaunch the player while a
    /// Soft_lock_bounce is active.
    /// </summary>
    private float _bounceForce = 0f;
    private float _bounceForwardForce = 0f;
    private float _bounceGravMultiply = 0f;
    [SerializeField]
    private float _standardJumpForce = 20f;
    private float _jumpForwardForce;
    /// <summary>
    /// True for a short window after a jump starts (0.1 s, or 1 s in water after long air time),
    /// which stops Handle_JumpControl from starting another jump.
    /// </summary>
    private bool initJumpPress = false;
    /// <summary>
    /// True for 0.23 s after a jump starts; while it is set, RayGroundCheck reports airborne, so
    /// the takeoff frames cannot count as a landing and reset the jump.
    /// </summary>
    private bool _jumpToLandBuffer = false;
    public bool _isJumpInput = false;

    [HeaderAttribute("Dash Dodge")]
    [SerializeField]
    private float dashSpeed = 105.5f;
    [SerializeField]
    private float dashTime = 0.45f;
    [SerializeField]
    private float dashCoolDown = 0.65f;
    /// <summary>
    /// Set when a dash starts and cleared by DashEvent after dashTime plus dashCoolDown, which is
    /// 0.45 + 0.65 = 1.1 s with the defaults.
    /// </summary>
    private bool _dashCooldown = false;
    /// <summary>
    /// Last non-zero dash displacement, reused when dashing continues with no input.
    /// </summary>
    private Vector3 _dashDir;

    [HeaderAttribute("Slope Sliding")]
    [SerializeField]
    private float _slideVelocity = 15.65f;
    [SerializeField]
    private float _slopeDetectRadius = 1.25f;
    private Vector3 _hitPointNormal;
    /// <summary>
    /// True only for the local player, when grounded and not climbing, if the surface under a
    /// sphere cast is steeper against up than defaultSlopeOffset; it also stores that surface
    /// normal for HandleMovement, and through RayGroundCheck it can end an airborne state.
    /// </summary>
    private bool IsSlidingOnSlope
    {
        get
        {
            if (!isLocalPlayer)
            {
                return false;
            }
            if (_currentMovementAction == MovementAction.OnLedge || _currentMovementAction == MovementAction.Climbing)
            {
                return false;
            }

            PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
            RaycastHit _hitInfo;
            // RayGroundCheck runs first, so the sphere cast is skipped when airborne; the cast
            // covers both the Default and Ground layers, while RayGroundCheck only uses Ground.
            if (RayGroundCheck() && physicsScene.SphereCast(transform.position, _slopeDetectRadius, Vector3.down, out _hitInfo, 1.5f, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.UseGlobal))
            {
                _hitPointNormal = _hitInfo.normal;
                if(Vector3.Angle(this._hitPointNormal, Vector3.up) > defaultSlopeOffset)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Caches sibling components; PlayerWater is also searched for in children.
    /// </summary>
    private void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
        _pClimb = GetComponent<PlayerClimbing>();
        _pCombat = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pWater = GetComponentInChildren<PlayerWater>();
    }

    private void Start()
    {
        // Sets the controller defaults and enters Idle before the first Update.
        Reset_PlayerControllerParams();
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        // Starts the synced speed at the inspector value; clients receive it through the SyncVar.
        _movSpeed = normalSpeed;
    }

    private void Update()
    {
        // Runs before the isLocalPlayer check below, but performs its own ownership check.
        Handle_LocalPlayerControl();

        if (!isLocalPlayer)
        {
            // this is not the local player
            return;
        }

        // The lock timer runs only on the ground; for example, a 2 s soft lock applied mid-jump
        // lasts until 2 s after landing.
        if (_movLockBuffer > 0f && RayGroundCheck())
        {
            _movLockBuffer -= Time.deltaTime;
        }

        if (_player._currentGameCondition == GameCondition.In_Game)
        {
            if (RayGroundCheck())
            {
                if(_movementLockType == MovementLockType.Soft_lock || _movementLockType == MovementLockType.Soft_lock_bounce)
                {
                    // An expired soft lock is lifted before the bounce check, so no bounce fires
                    // on the frame the timer runs out.
                    if (_movLockBuffer <= 0f)
                    {
                        _movementLockType = MovementLockType.None;
                        _movLockBuffer = 0f;
                    }

                    // Reached on grounded frames of the lock, but Init_Jump sets the land buffer
                    // so RayGroundCheck reads false for the next 0.23 s, giving one bounce per
                    // landing.
                    if (_movementLockType == MovementLockType.Soft_lock_bounce)// special bounce type of movelock
                    {
                        Init_Jump(_bounceForce, _bounceForwardForce, _bounceGravMultiply);
                        _pVisual.Cmd_CrossFadeAnim("hurt_small", 0f, 1);
                    }
                }
            }
        }
    }

    [ClientCallback]
    private void Reset_PlayerControllerParams()
    {
        if (!NetworkClient.active) return;

        _playerController.slopeLimit = defaultSlopeOffset;
        _playerController.stepOffset = defaultStepOffset;
        // Undoes what Init_Jump changes: the zeroed slopeLimit and stepOffset, the jump forces and
        // any custom gravity multiplier.
        _jumpForce = _standardJumpForce;
        _jumpForwardForce = 0f;

        gravityScale = defaultGravScale;
        gravMultiply = _baseGravityMultiplier;
        _airTime = 0f;
        // Called on landing, on ceiling hits and at Start, so it always ends in Idle;
        // Set_MovementAction ignores this when the player is already Idle.
        Set_MovementAction(MovementAction.Idle);// default state
    }

    [ClientCallback]
    public void Set_MovementAction(MovementAction _mA)
    {
        if (!NetworkClient.active) return;

        // Setting the same state is a no-op, so calls made every frame do not restart the
        // animation.
        if(_mA == _currentMovementAction)
        {
            return;
        }

        // Because Falling is refused here from these three states, Gravity_AirTimeControl can only
        // switch to Falling from Idle, Moving or Dashing.
        if (_mA == MovementAction.Falling)// prevent these states from going into falling
        {
            if(_currentMovementAction == MovementAction.Jumping)// prevent falling animation issue during init jump
            {
                return;
            }
            if (_currentMovementAction == MovementAction.Climbing)
            {
                return;
            }
            if (_currentMovementAction == MovementAction.OnLedge)
            {
                return;
            }
        }


        // Ending an air dash crossfades only through the Cmd_ call, and returns before the
        // animation iteration buffer is reset and before the switch below.
        if(_mA == MovementAction.Jumping && _currentMovementAction == MovementAction.JumpDashing)// inair dashes always transition back to jump
        {
            _pVisual.Cmd_CrossFadeAnim("Fall", 0.12f, 0);
            _currentMovementAction = _mA;
            return;
        }

        _currentMovementAction = _mA;
        _pVisual._currentAnimIterationBuffer = 0f;

        // Each state plays its clip both locally and through the Cmd_ call; JumpDashing reuses the
        // Dash clip.
        switch (_currentMovementAction)
        {
            case MovementAction.Idle:
                _pVisual.Local_CrossFadeAnim("Idle", 0.05f, 0);
                _pVisual.Cmd_CrossFadeAnim("Idle", 0.05f, 0);
                break;
            case MovementAction.Moving:
                _pVisual.Local_CrossFadeAnim("Move", 0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Move", 0f, 0);
                break;
            case MovementAction.Jumping:
                _pVisual.Local_CrossFadeAnim("Jump", 0.05f, 0);
                _pVisual.Cmd_CrossFadeAnim("Jump", 0.05f, 0);
                break;
            case MovementAction.Dashing:
                _pVisual.Local_CrossFadeAnim("Dash", 0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Dash", 0f, 0);
                break;
            case MovementAction.JumpDashing:
                _pVisual.Local_CrossFadeAnim("Dash", 0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Dash", 0f, 0);
                break;
            case MovementAction.Falling:
                _pVisual.Local_CrossFadeAnim("Fall", 0.1f, 0);
                _pVisual.Cmd_CrossFadeAnim("Fall", 0.1f, 0);
                break;
            case MovementAction.Climbing:
                _pVisual.Local_CrossFadeAnim("Climb", 0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Climb", 0f, 0);
                break;
            case MovementAction.OnLedge:
                _pVisual.Local_CrossFadeAnim("LedgeHold", 0f, 0);
                _pVisual.Cmd_CrossFadeAnim("LedgeHold", 0f, 0);
                break;
        }
    }

    [TargetRpc]
    public void Target_LockMovement(MovementLockType _lockType, float _timer)
    {
        // Mirror runs this only on the owning client, where the lock is applied locally.
        Apply_MovementLockCondition(_lockType, _timer);
    }

    [TargetRpc]
    public void Target_LockLookRoationMidair()
    {
        // Blocks turning and walking in the air; RayGroundCheck clears it on the next grounded
        // check.
        this._lockControlMidair = true;
    }

    [ClientCallback]
    private void Reset_LookRotationLock()
    {
        if (!NetworkClient.active) return;

        _isLookDirection = true;
    }

    [ClientCallback]
    public void Apply_MovementLockCondition(MovementLockType _lockType, float _timer)
    {
        if (!NetworkClient.active) return;

        // A new lock replaces the old type and timer instead of adding to them.
        _movementLockType = _lockType;
        _movLockBuffer = _timer;
    }

    [ServerCallback]
    public void Reset_MoveSpeed()
    {
        if (!NetworkServer.active) return;

        _movSpeed = normalSpeed;
    }

    [ServerCallback]
    public void Change_MoveSpeed(float _value)
    {
        if (!NetworkServer.active) return;

        // Adds a signed delta and clamps at zero; for example, 25 + (-30) gives 0, and a later +10
        // then gives 10, not 5.
        _movSpeed = this._movSpeed + _value;
        if(_movSpeed < 0f)
        {

            _movSpeed = 0f;
        }
    }

    [ClientCallback]
    public void Lock_LookRotation(float _timer)
    {
        if (!NetworkClient.active) return;

        _isLookDirection = false;
        // Cancelling the pending reset lets the latest call decide when looking unlocks: a 1 s
        // lock followed half a second later by a 0.3 s lock unlocks at 0.8 s.
        if (IsInvoking("Reset_LookRotationLock"))
        {
            CancelInvoke("Reset_LookRotationLock");
        }
        Invoke("Reset_LookRotationLock", _timer);
    }

    [ClientCallback]
    private void Handle_LocalPlayerControl()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (!isLocalPlayer)
        {
            // this is not the local player
            return;
        }

        // Buffering status or a hard lock skips every step below, so none of this script's
        // movement or gravity runs that frame.
        if (_player._bufferingStatus)
        {
            return;
        }

        if (_movementLockType == MovementLockType.Hard_lock)
        {
            return;
        }

        // Order matters: the movement step computes this frame's _worldSpaceInput and state, which
        // the dash and jump steps then read.
        Handle_MovementControl();
        Handle_DashControl();
        Handle_JumpControl();
        Handle_Gravity();
        Handle_OutOfWorldChecks();
    }

    private void Handle_OutOfWorldChecks()
    {
        // Below y = -250 the player is placed back at (0, 150, 0); the controller is disabled
        // around the write so it does not overwrite the new position.
        if (transform.position.y <= -250f)
        {
            this._playerController.enabled = false;
            this.transform.position = new Vector3(0f, 150f, 0f);
            this._playerController.enabled = true;
        }
    }

    [ClientCallback]
    public void Handle_MovementControl()
    {
        if (!NetworkClient.active) return;

        Set_Direction();
        HandleTurnRotation();
        HandleMovement();
    }

    private void Set_Direction()
    {
        if (_player._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        float _horizInput = InputControlManager.current.horiz_input;
        float _vertInput = InputControlManager.current.vert_input;
        Vector3 _input = new Vector3(_horizInput, 0f, _vertInput);

        // Long air time cuts steering to 70%; with _movSpeed 25, no rev-up and 60 fps, the step is
        // about 0.42 units on the ground and 0.29 in the air.
        if (_airTime > 1f)
        {
            _input = (_movSpeed + _currentRevUpSpeed) * 0.7f * Time.deltaTime * _input.normalized;
        }
        else
        {
            _input = (_movSpeed + _currentRevUpSpeed) * Time.deltaTime * _input.normalized;
        }

        _worldSpaceInput = Get_CameraRelativeDirection(_input, Vector3.up);
        // Flattened so that camera pitch never adds vertical motion.
        _worldSpaceInput.y = 0f;

        // A lock, chat or control lock zeroes the input, but the state logic below still runs, so
        // a locked player on the ground drops to Idle.
        if (_movementLockType != MovementLockType.None)
        {
            _worldSpaceInput = Vector3.zero;
        }
        if (_player._inChat)
        {
            _worldSpaceInput = Vector3.zero;
        }
        if (_lockControl)
        {
            _worldSpaceInput = Vector3.zero;
        }

        // Airborne, dashing and climbing states keep their state and rev-up, though the input
        // computed above still applies.
        if (_currentMovementAction == MovementAction.Dashing)
        {
            return;
        }
        if (_currentMovementAction == MovementAction.JumpDashing)
        {
            return;
        }
        if (_currentMovementAction == MovementAction.Jumping)
        {
            return;
        }
        if (_currentMovementAction == MovementAction.Falling)
        {
            return;
        }
        if (_currentMovementAction == MovementAction.Climbing)
        {
            return;
        }
        if (_currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }

        if (_worldSpaceInput == Vector3.zero || _player._currentPlayerAction != PlayerAction.Idle)
        {
            _currentRevUpSpeed = 0f;
        }

        if (_worldSpaceInput != Vector3.zero)
        {
            Set_MovementAction(MovementAction.Moving);
            if (_currentRevUpSpeed < _maxRevUpSpeed)
            {
                // The cap is checked before adding, so the value can end up to one frame's
                // increment above _maxRevUpSpeed; from zero it takes about 2.2 s to reach 2.5.
                _currentRevUpSpeed += 1.15f * Time.deltaTime;
            }
        }
        else if (RayGroundCheck())
        {
            // Only a grounded player with no input goes Idle; RayGroundCheck may already have
            // reset the state to Idle on landing.
            Set_MovementAction(MovementAction.Idle);
        }
    }

    /// <summary>
    /// Maps stick input to world space: the vertical axis follows the camera forward flattened onto
    /// the plane normal to localUp, and the horizontal axis follows the camera right, so camera
    /// pitch does not change speed.
    /// </summary>
    internal static Vector3 Get_CameraRelativeDirection(Vector3 input, Vector3 localUp)
    {
        Transform _camTransform = CameraFunction._current._mainCamera.transform;
        // LookRotation with -localUp as forward and the camera forward as up, followed by a -90
        // degree turn about x, sends input z to the camera-forward axis and input x to its right.
        Quaternion _camRotation = Quaternion.LookRotation(-localUp, _camTransform.forward.normalized) * Quaternion.Euler(Vector3.right * -90f);
        return _camRotation * input;
    }

    private void HandleTurnRotation()
    {
        if (_currentMovementAction == MovementAction.Idle || _currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }

        if (_movementLockType != MovementLockType.None)
        {
            return;
        }
        if (_pTargeting._targetedEntity)
        {
            return;
        }
        if (!_isLookDirection)
        {
            return;
        }
        if (_lockControlMidair)
        {
            return;
        }
        if (_lockControl)
        {
            return;
        }

        // In hold mode the lock follows the key state each frame; in toggle mode each key press
        // flips it.
        if (!InputControlManager.current.isLockDirectionToggled)
        {
            lockDirectionToggle = Input.GetKey(InputControlManager.current.lockDirection);
        }
        else if (Input.GetKeyDown(InputControlManager.current.lockDirection))
        {
            lockDirectionToggle = !lockDirectionToggle;
        }

        // An unsheathed weapon forces camera-facing rotation, whatever the key state.
        if (_pCombat._currentSheathCondition == WeaponSheathCondition.Unsheathed)
        {
            lockDirectionToggle = true;
        }

        if (lockDirectionToggle)
        {
            // Eases toward the camera yaw; at 60 fps the factor is 36.5 / 60, about 0.61 of the
            // remaining angle per frame.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, CameraFunction._current._RotY, 0f), 36.5f * Time.deltaTime);
        }
        else if (_worldSpaceInput != Vector3.zero)
        {
            // Otherwise snaps at once to face the move direction; zero input keeps the current
            // facing.
            transform.rotation = Quaternion.LookRotation(_worldSpaceInput);
        }
    }

    private void HandleMovement()
    {
        if (_currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }

        bool _isDashing = _currentMovementAction == MovementAction.Dashing || _currentMovementAction == MovementAction.JumpDashing;
        // Walking input is ignored while dashing (Handle_DashControl moves the player instead),
        // while a control lock is set, or while the player condition is not Active.
        bool _canMove = !_isDashing && !_lockControlMidair && !_lockControl && _player._currentPlayerCondition == PlayerCondition.Active;
        if (_canMove)
        {
            _playerController.Move(_worldSpaceInput);
        }

        if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.JumpDashing)
        {
            // While Jumping or JumpDashing, the upward and forward jump pushes replace the ground
            // stick-down below.
            Handle_JumpMovement();
        }
        else
        {
            // A constant 12.75 units per second downward, plus an extra push on slopes, keeps the
            // controller on the ground when walking downhill; height 2 and slopeForce 4 add 4
            // units per second.
            _playerController.Move(12.75f * Time.deltaTime * Vector3.down);
            if (OnSlope())
            {
                _playerController.Move(Vector3.down * _playerController.height / 2f * slopeForce * Time.deltaTime);
            }
        }

        if (IsSlidingOnSlope)
        {
            // Negating the y of the normal gives a vector whose horizontal part points downhill
            // and whose vertical part points down, scaled to _slideVelocity per second.
            _playerController.Move(_slideVelocity * Time.deltaTime * new Vector3(_hitPointNormal.x, -_hitPointNormal.y, _hitPointNormal.z));
        }
    }

    private void Handle_JumpMovement()
    {
        // Both pushes stay constant per second for the whole jump; the gravity step from
        // Handle_Gravity, which grows with _airTime, is applied on top of them.
        _playerController.Move(_jumpForce * Time.deltaTime * Vector3.up);
        _playerController.Move(_jumpForwardForce * Time.deltaTime * transform.forward);

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        // A ceiling counts as hit either from the controller's last Move or from a 0.65-long ray
        // cast from 2.5 above the origin; either one ends the jump at once.
        bool _hitCeiling = (_playerController.collisionFlags & CollisionFlags.Above) != 0
            || physicsScene.Raycast(transform.position + new Vector3(0f, 2.5f, 0f), Vector3.up, 0.65f, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.UseGlobal);
        if (_hitCeiling)
        {
            // The reset sets the state to Idle and zeroes the jump forces, so the upward push
            // stops from the next frame on.
            Reset_PlayerControllerParams();
        }
    }

    private bool OnSlope()
    {
        if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling || _currentMovementAction == MovementAction.JumpDashing)//do not check for slope while not groudned
        {
            return false;
        }
        if(_currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
        {
            return false;
        }

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        RaycastHit _hitInfo;
        // The ray reaches height / 2 × 12.5 below the origin, which is 12.5 units for a height-2
        // controller; any normal that is not exactly up counts as a slope.
        if (physicsScene.Raycast(transform.position, Vector3.down, out _hitInfo, _playerController.height / 2f * 12.5f, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.UseGlobal))
        {
            Vector3 _slopeAngle = _hitInfo.normal;
            if(_slopeAngle != Vector3.up)
            {
                return true;
            }
        }
        return false;
    }

    public bool RayGroundCheck()
    {
        // During the takeoff window the player counts as airborne even while still touching the
        // ground.
        if(_jumpToLandBuffer)
        {
            return false;
        }

        LayerMask _targetMask = LayerMask.GetMask("Ground");

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        RaycastHit _hitInfo;
        // Either a short sphere cast of radius 0.25 on the Ground layer or the controller's own
        // grounded flag counts as ground.
        if (physicsScene.SphereCast(transform.position, 0.25f, Vector3.down, out _hitInfo, groundDetection, _targetMask, QueryTriggerInteraction.UseGlobal) || _playerController.isGrounded)
        {
            // Landing is handled here: any airborne state resets to the defaults and Idle, so
            // every caller of this check can end a jump.
            if(_currentMovementAction == MovementAction.Jumping)
            {
                Reset_PlayerControllerParams();
            }
            if(_currentMovementAction == MovementAction.JumpDashing)
            {
                Reset_PlayerControllerParams();
            }
            if (_currentMovementAction == MovementAction.Falling)
            {
                Reset_PlayerControllerParams();
            }
            if(_lockControlMidair)
            {
                _lockControlMidair = false;
            }

            // Landing also clears the jump-input flag.
            _isJumpInput = false;
            return true;
        }
        return false;
    }

    [ClientCallback]
    public void Handle_Gravity()
    {
        if (!NetworkClient.active) return;

        if(_currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
        {
            _airTime = 0f;
            return;
        }

        // Gravity and its underwater modifier are applied as a per-frame displacement scaled by
        // _airTime, so the step grows linearly with time off the ground instead of coming from a
        // stored velocity.
        _gravity = GameManager._globalGravity * (gravityScale + _underwaterGravityScaleMod) * Vector3.up;

        if (!RayGroundCheck())
        {
            _playerController.Move(_airTime * Time.deltaTime * _gravity);
        }

        // Runs after the move, so _airTime grows for the next frame.
        Gravity_AirTimeControl();
    }

    private void Gravity_AirTimeControl()
    {
        if (_airTime <= 0f)
        {
            _airTime = 0f;
        }

        if (!RayGroundCheck())
        {
            _airTime += gravMultiply * Time.deltaTime;
        }
        else
        {
            _airTime = 0f;
        }

        // Falling starts once _airTime passes 1.5; at a rate of 1.5 that is one second off the
        // ground. Air dashes are left alone.
        if (_airTime > 1.5f && _currentMovementAction != MovementAction.JumpDashing)
        {
            Set_MovementAction(MovementAction.Falling);
        }
    }

    [ClientCallback]
    public void Handle_JumpControl()
    {
        if (!NetworkClient.active) return;

        // In water, the ground and already-Jumping checks are skipped, which allows repeated jumps
        // while swimming.
        if (!_pWater._isInWater)
        {
            if (!RayGroundCheck() || _currentMovementAction == MovementAction.Jumping)
            {
                return;
            }
        }

        if(_player._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        if (_movementLockType != MovementLockType.None)
        {
            return;
        }

        if (_lockControlMidair || _lockControl)
        {
            return;
        }
        if(_jumpToLandBuffer)
        {
            return;
        }

        if (IsSlidingOnSlope)
        {
            return;
        }

        if (_player._inChat)
        {
            return;
        }

        // Blocks a new jump until JumpPress clears the flag.
        if(initJumpPress)
        {
            return;
        }

        if (Input.GetKeyDown(InputControlManager.current.jump))
        {
            Input_Jump();
        }
    }

    private void Input_Jump()
    {
        float _force = _standardJumpForce;

        // In water without _canSwimUp, a further jump is refused while the player is still
        // Jumping.
        if (_pWater._isInWater && !_pWater._canSwimUp && _currentMovementAction == MovementAction.Jumping)
        {
            return;
        }

        // A swim jump after long air time gets 2.45 extra force and its own animation.
        if (_pWater._isInWater && _airTime > 1.5f && (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling))
        {
            _force += 2.45f;
            _pVisual.Cmd_CrossFadeAnim("SwimJump", 0.05f, 0);
        }

        if (_worldSpaceInput == Vector3.zero)
        {
            // Standing jumps go straight up, while moving jumps add a 1.65 forward push along the
            // facing; a gravity multiplier of zero keeps the current gravMultiply.
            Init_Jump(_force, 0f, 0f);
        }
        else
        {
            Init_Jump(_force, 1.65f, 0f);
        }
        _isJumpInput = true;
    }

    [TargetRpc]
    public void Target_InitJump(float _force, float _forwardForce, float _gravityMultiply)//use targets for player_initated jump events
    {
        // Lets the server start a jump on the owning client with its own force, forward push and
        // gravity multiplier.
        Init_Jump(_force, _forwardForce, _gravityMultiply);
    }

    [TargetRpc]
    public void Target_SetBounceParams(float _force, float _forwardForce, float _gravityMultiply)
    {
        _bounceForce = _force;
        _bounceForwardForce = _forwardForce;
        _bounceGravMultiply = _gravityMultiply;
    }

    [ClientCallback]
    public void Init_Jump(float _force, float _forwardForce, float _gravityMultiply)
    {
        if (!NetworkClient.active) return;

        // Takeoff window: 0.1 s normally, 1 s when jumping in water after long air time.
        float buffTime = 0.1f;
        if(_pWater._isInWater)
        {
            if(_airTime > 1.5f)
            {
                buffTime = 1f;
            }
        }

        if(_gravityMultiply > 0f)
        {
            this.gravMultiply = _gravityMultiply;
        }

        // Air time restarts at zero, so gravity starts small again on every jump.
        _airTime = 0f;
        _jumpToLandBuffer = true;
        initJumpPress = true;
        // A pending timer is not restarted, so a second jump inside the window does not extend it.
        if(!IsInvoking("JumpPress"))
        {
            Invoke("JumpPress", buffTime);
        }
        if(!IsInvoking("JumpToLandBuffer"))
        {
            Invoke("JumpToLandBuffer", 0.23f);
        }

        _jumpForce = _force;
        _jumpForwardForce = _forwardForce;
        // Zeroed so the controller does not climb steps or slopes during the ascent;
        // Reset_PlayerControllerParams restores them.
        _playerController.slopeLimit = 0f;
        _playerController.stepOffset = 0f;
        Set_MovementAction(MovementAction.Jumping);
    }

    [ClientCallback]
    private void JumpPress()
    {
        if (!NetworkClient.active) return;

        initJumpPress = false;
    }

    [ClientCallback]
    private void JumpToLandBuffer()
    {
        if (!NetworkClient.active) return;

        _jumpToLandBuffer = false;
    }

    [ClientCallback]
    public void Handle_DashControl()
    {
        if (!NetworkClient.active) return;

        // A dash is refused in chat or UI, under any lock, when the player is not Active, while
        // climbing, on a ledge or while blocking.
        if(_player._inChat || _player._inUI)
        {
            return;
        }

        if (_movementLockType != MovementLockType.None)
        {
            return;
        }

        if (_player._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        if (_currentMovementAction == MovementAction.Climbing)
        {
            return;
        }
        if (_currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }
        if(_pCombat._isBlocking == true)
        {
            return;
        }

        if (_player._bufferingStatus && _currentMovementAction == MovementAction.Dashing)
        {
            Set_MovementAction(MovementAction.Idle);
            return;
        }

        // While dashing, the step is this frame's input displacement times dashSpeed; with speed
        // 25 at 60 fps that is about 0.42 × 105.5, roughly 44 units per frame.
        if (_currentMovementAction == MovementAction.Dashing || _currentMovementAction == MovementAction.JumpDashing)
        {
            if(_worldSpaceInput != Vector3.zero)//if input is 0 then dash in last dash direction
            {
                _playerController.Move(_worldSpaceInput * dashSpeed);
                _dashDir = _worldSpaceInput;
            }
            else
            {
                _playerController.Move(_dashDir * dashSpeed);
            }
        }

        if (Input.GetKeyDown(InputControlManager.current.dash))
        {
            // Stamina must be above zero; otherwise an error prompt is shown and no dash starts.
            if(GetComponent<StatusEntity>()._currentStamina <= 0)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
                return;
            }

            if (_worldSpaceInput == Vector3.zero)//prevent spamming dash on the spot
            {
                return;
            }

            if (_dashCooldown)
            {
                return;
            }
            
            // Combat is interrupted before the state change, and the cooldown flag is set right
            // away, so repeated presses are rejected.
            _pCombat.Cmd_InterruptCombat(true);

            _dashCooldown = true;
            // An air dash keeps the jump movement running with a 9.95 forward push, because
            // HandleMovement treats JumpDashing like Jumping.
            if(_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling)//inair transition
            {
                this.Set_MovementAction(MovementAction.JumpDashing);
                this._jumpForwardForce = 9.95f;
            }
            else
            {
                this.Set_MovementAction(MovementAction.Dashing);
            }
            StopCoroutine(DashEvent());
            StartCoroutine(DashEvent());
        }
    }

    [ClientCallback]
    private IEnumerator DashEvent()
    {
        if (!NetworkClient.active) yield break;

        // After dashTime the dash ends: a ground dash returns to Idle and an air dash to Jumping,
        // while a dash already ended by another transition is left as it is.
        yield return new WaitForSeconds(dashTime);
        
        if(this._currentMovementAction == MovementAction.Dashing)
        {
            Set_MovementAction(MovementAction.Idle);
        }

        if(this._currentMovementAction == MovementAction.JumpDashing)
        {
            Set_MovementAction(MovementAction.Jumping);
        }
        
        yield return new WaitForSeconds(dashCoolDown);
        _dashCooldown = false;
    }
}
