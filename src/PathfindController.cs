using Mirror;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Server-driven navmesh follower. It picks a destination, pushes toward each path corner in turn,
/// and jumps at off-mesh links and ledges. Clients keep the body kinematic.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PathfindController : NetworkBehaviour
{
    public Rigidbody _rb;
    [Header("Movement Params")]
    public float _baseMovSpeed;
    public float _currentMovSpeed;
    public float _turnSpeed = 25.5f;
    public bool _disablePathing = false;

    [Header("Gravity")]
    public float gravityScale = 0.8f;
    [SerializeField] private float _groundDetection = 1.5f;
    [HideInInspector] public float airTime = 0f;
    public bool _disableGravity = false;
    Vector3 gravity = Vector3.zero;

    [Header("Jumping")]
    [SerializeField] private float _jumpForce = 20f;
    bool _isJumping = false;
    bool _initJump = false;
    bool _canJump = true;


    [Header("Pathfinding")]
    public Transform _target;
    public Transform[] _pathFindNodes = new Transform[0];
    public float _timeBetweenNodes = 7.5f;
    public bool _canPatrolNodes = true;
    int _currentNodeIndex = 0;
    float _currentNodeTimer = 0f;
    public Collider _pushCollider = null;
    public bool _blocked = false;

    [Header("Target Stopping Distance")]
    public float _targetStoppingDistance = 6.5f;
    public bool _isStoppedAndNearTarget = false;
    float _distanceToTarget = 0f;

    [HideInInspector] public Vector3 _setPos = Vector3.zero;
    [SerializeField] Transform _rayCaster_jumpCheck = null;
    [SerializeField] Transform _rayCaster_ledgeCheck = null;

    // The following variable determines how close the ik needs to be to a corner to go to the next one.
    [Tooltip("Determines how close the pathfinder is to a corner to go to the next one.")]
    [SerializeField] float _distanceToNextCorner = 3.5f;
    public Vector3[] _foundCorners;
    int _setDestinationQuery;
    float _elapsedPathReset = 0f;
    NavMeshPath _navMeshPath;
    NavMeshHit _meshHit;
    Vector3 _dirDestination;
    Vector3 _setDestination;
    Vector3 _movDir;

    // The following are defaulted off mesh link related details.
    Transform _offMeshTransform = null;

    [Header("Ledge Check")]
    [SerializeField] float _ledgeCheck_yPosition = 2f;
    public float _ledgeJumpForce = 32.5f;
    public float _ledgeJumpForwardForce = 12.5f;

    void Start()
    {
        // Only the server simulates physics. Because clients are kinematic,
        // Handle_CalculatePathing clears their path state and returns early.
        _rb.isKinematic = isServer ? false : true;
        if (isServer)
        {
            // The path object is created only on the server, and every pathing method that uses it
            // is server-only.
            _navMeshPath = new NavMeshPath();
            _elapsedPathReset = 0f;
            _currentMovSpeed = 0f;
        }
    }

    void Update()
    {
        Handle_PatrolNodes();
        Handle_CalculatePathing();
    }
    void FixedUpdate() 
    {
        Handle_FollowPathing();
        Handle_Gravity();
    }

    /// <summary>
    /// True when ground lies within _groundDetection below. It is always false on clients and while
    /// _initJump is set (the first 0.35 s of a jump), so take-off is not pulled back down. A ground
    /// hit clears the off-mesh facing only once jumping is allowed again.
    /// </summary>
    public bool RayGroundCheck()
    {
        if (_initJump || !isServer)
            return false;

        // Only the Default and Ground layers count as ground.
        LayerMask _mask = LayerMask.GetMask("Default", "Ground");
        var _physScene = this.gameObject.scene.GetPhysicsScene();
        if (_physScene.Raycast(transform.position, Vector3.down, _groundDetection, _mask))
        {

            if (_canJump)
                _offMeshTransform = null;
            return true;
        }

        return false;
    }

    [ServerCallback]
    void Handle_PatrolNodes()
    {
        // Nothing here runs on a pure client.
        if (!NetworkServer.active) return;
        if (!_canPatrolNodes || _pathFindNodes.Length == 0)
            return;

        _currentNodeTimer += Time.deltaTime;
        if (_currentNodeTimer < _timeBetweenNodes)
            return;

        _currentNodeTimer = 0f;
        // Wraps around: with 3 nodes the order is 1, 2, 0, 1, ... The first switch goes to index
        // 1, not 0.
        _currentNodeIndex = (_currentNodeIndex + 1) % _pathFindNodes.Length;
        _target = _pathFindNodes[_currentNodeIndex];
    }

    [ServerCallback]
    void Handle_CalculatePathing()
    {
        if (!NetworkServer.active) return;
        var _physicsScene = this.gameObject.scene.GetPhysicsScene();

        // While disabled or kinematic, path state is zeroed, so movement resumes from a fresh
        // path.
        if (_disablePathing || _rb.isKinematic)
        {
            _setDestination = Vector3.zero;
            _movDir = Vector3.zero;
            _setDestinationQuery = 0;
            _distanceToTarget = 0f;
            _isStoppedAndNearTarget = false;
            return;
        }
        _elapsedPathReset += Time.deltaTime;
        if (_elapsedPathReset > 1f)
        {
            _elapsedPathReset -= 1f * Time.deltaTime;

            // Make sure target and owner is still in the same scene.
            if (_target && _target.gameObject.scene != this.gameObject.scene)
            {
                // A target in another scene is dropped, and the agent falls back to _setPos.
                _target = null;
            }

            // Calculates pathing based on if there is a target on the ik.
            if (_target)
            {
                // Make sure we are locked a valid navmesh position.
                if (NavMesh.SamplePosition(_target.position, out _meshHit, 5f, NavMesh.AllAreas))
                    _setDestination = _meshHit.position;
                else
                {
                    // The target is more than 5 units off the navmesh, so drop straight down to
                    // ground and sample from there. If that also fails, the previous
                    // _setDestination is kept.
                    RaycastHit _rayCastHit;
                    LayerMask mask = LayerMask.GetMask("Default", "Ground");
                    if (_physicsScene.Raycast(_target.position, Vector3.down, out _rayCastHit, float.PositiveInfinity, mask))
                    {
                        if (NavMesh.SamplePosition(_rayCastHit.point, out _meshHit, 5f, NavMesh.AllAreas))
                        {
                            _setDestination = _meshHit.position;
                        }
                    }
                }

            }

            // If not, this will be the destination, and will remain the destination until the ik finds a new one.
            else _setDestination = _setPos;

            // A new path is requested only while grounded, so an airborne agent keeps its old
            // corners.
            if (RayGroundCheck())
            {
                // The destination must be within 5 units of the navmesh. The path itself is still
                // requested to the unsnapped _setDestination.
                if (NavMesh.SamplePosition(_setDestination, out _meshHit, 5f, NavMesh.AllAreas))
                {
                    bool _pathValidity = NavMesh.CalculatePath(transform.position, _setDestination, NavMesh.AllAreas, _navMeshPath);
                    if (_pathValidity)
                    {
                        // If the ik has corner nodes and a destination, they will have valid pathing.
                        if (_navMeshPath.corners.Length > 0)
                        {
                            // Starts at index 1 because corner 0 is the agent's own start
                            // position.
                            _setDestinationQuery = 1;
                            _foundCorners = _navMeshPath.corners;
                        }
                    }
                }
            }
        }
    }

    [ServerCallback]
    void Handle_FollowPathing()
    {
        if (!NetworkServer.active) return;
        var _physicsScene = this.gameObject.scene.GetPhysicsScene();

        // Do not move if we have no valid corner nodes.
        if (_foundCorners.Length == 0)
            return;

        if (_rb.isKinematic)
            return;

        if (_disablePathing)
            return;

        if (_isJumping)
            return;
            // Check if we are close enough to the current applied corner location.

            _setDestinationQuery = Mathf.Clamp(_setDestinationQuery, 0, _foundCorners.Length);
        // A single corner is just the start point, so there is nothing to walk toward.
        if (_foundCorners.Length <= 1)
            return;

        // This is the distance to the current corner, not to the final destination.
        float _distance = Vector3.Distance(transform.position, _foundCorners[_setDestinationQuery]);

        if (_target)
        {
            _distanceToTarget = Vector3.Distance(transform.position, _target.position);
        }
        else
        {
            _distanceToTarget = 0f;
            _isStoppedAndNearTarget = false;
        }

        // The following applies the direction of which to face the destination when at ranged distance when no target is given.
        if (_target && _distanceToTarget <= 25.5f)
            _dirDestination = (_target.position - transform.position);
        else _dirDestination = (_foundCorners[_setDestinationQuery] - transform.position);

        // Flattened so the look rotation stays upright.
        _dirDestination.y = 0f;

        // Far from the corner, speed eases toward _baseMovSpeed. Near it, the index advances, but
        // never past the last corner.
        if (_distance >= _distanceToNextCorner)
        {
            if (_setDestinationQuery <= _foundCorners.Length - 1)
            {
                if (_currentMovSpeed < _baseMovSpeed)
                    _currentMovSpeed = Mathf.Lerp(_currentMovSpeed, _baseMovSpeed, 1.5f * Time.deltaTime);
            }
        }

        else
        {
            if (_setDestinationQuery < _foundCorners.Length - 1)
                _setDestinationQuery++;
            if (_setDestinationQuery >= _foundCorners.Length)
                _currentMovSpeed = 0f;
        }

        RaycastHit hitJump;
        // Looks for an OffMeshLink collider up to 12.65 units below the jump probe. The jump
        // happens only if the current corner itself touches a link collider (within 0.035).
        if (_physicsScene.Raycast(_rayCaster_jumpCheck.position, Vector3.down, out hitJump, 12.65f, LayerMask.GetMask("OffMeshLink")))
        {
            OffMeshLink offMeshLink = hitJump.collider.GetComponentInParent<OffMeshLink>();
            if (offMeshLink != null)
            {
                Collider[] offMeshColl = Physics.OverlapSphere(_foundCorners[_setDestinationQuery], 0.035f, LayerMask.GetMask("OffMeshLink"));
                if (offMeshColl.Length > 0)
                {
                    // The ik will jump if they detect a mesh link.
                    if (_canJump && !_offMeshTransform)
                    {
                        // A fixed 15.5 up and forward impulse, independent of _jumpForce.
                        Init_Jump(15.5f, 15.5f);

                        // The ik will face the direction of the off mesh link they landed on until they detect a ground area again. (prevents ik from facing downward)
                        _offMeshTransform = hitJump.collider.gameObject.transform;
                    }
                }
            }
        }

        // Gradually lerp the ik's rotation towards the applied corner location.
        if (_target || _distance >= _distanceToNextCorner)
        {
            // The following makes the ik look where it will land in case of being placed on another off mesh link while in the air.
            if (_offMeshTransform != null)
            {
                transform.rotation = Quaternion.Euler(_offMeshTransform.eulerAngles);
            }

            // The following applies a directionary rotation towards where the ik should face.
            else transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_dirDestination), _turnSpeed * Time.deltaTime);
        }

        // Without a target, nothing more is applied inside the corner radius. Speed is not reset
        // here.
        if (!_target && _distance <= _distanceToNextCorner)
            return;

        // Check if the ik has a target and only apply stopping distance if its less than the distance to the target.
        _isStoppedAndNearTarget = _target && _distanceToTarget <= _targetStoppingDistance;

        if (_isStoppedAndNearTarget)
            return;

        RaycastHit _hitObject;
        bool _castHit = Physics.SphereCast(_rayCaster_jumpCheck.position, 3.5f, Vector3.up, out _hitObject, float.PositiveInfinity, LayerMask.GetMask("PlayerObject"));
        // Any PlayerObject-layer collider in a 3.5-radius sweep straight up stops the push and
        // sets _blocked.
        _blocked = _castHit;
        if (_castHit) 
            return;

        _movDir = _foundCorners[_setDestinationQuery] - transform.position;
        _movDir.y = 0f;
        // The force is horizontal with magnitude _currentMovSpeed whatever the distance. A speed
        // of 4 gives a force of 4 toward the corner.
        _movDir = _movDir.normalized * _currentMovSpeed;
        _rb.AddForce(_movDir, ForceMode.Force);

        if (_rayCaster_ledgeCheck != null)
        {
            // The probe's local height is reset to _ledgeCheck_yPosition before every cast.
            _rayCaster_ledgeCheck.localPosition = new Vector3(_rayCaster_ledgeCheck.localPosition.x, _ledgeCheck_yPosition, _rayCaster_ledgeCheck.localPosition.z);

            // Check for ledges.
            RaycastHit hitForward;
            // Ground within 1.25 units below the probe (radius 0.45) triggers a ledge jump.
            // Init_Jump's timers keep it from repeating every frame.
            if (_physicsScene.SphereCast(_rayCaster_ledgeCheck.position, 0.45f, Vector3.down, out hitForward, 1.25f, LayerMask.GetMask("Ground")))
            {
                Init_Jump(_ledgeJumpForce, _ledgeJumpForwardForce);
            }
        }
    }

    [ServerCallback]
    void Handle_Gravity()
    {
        if (!NetworkServer.active) return;
        if (_disableGravity)
        {
            airTime = 0f;
            return;
        }

        // The direction and sign come from _globalGravity; gravityScale only scales it.
        gravity = GameManager._globalGravity * gravityScale * Vector3.up;

        // In the air, gravity is multiplied by airTime, so it ramps up from zero; after 0.5 s
        // airborne the factor is about 1.6. On ground, a constant 25.5 downward acceleration keeps
        // the body pinned.
        if (!RayGroundCheck())
            _rb.AddForce(gravity * airTime, ForceMode.Acceleration);
        else _rb.AddForce(Vector3.down * 25.5f, ForceMode.Acceleration);
        HandleAirTime();
    }

    [ServerCallback]
    void Refresh_InitJump()
    {
        if (!NetworkServer.active) return;
        _initJump = false;
    }

    [ServerCallback]
    void Refresh_JumpAction()
    {
        if (!NetworkServer.active) return;
        _canJump = true;
    }

    [ServerCallback]
    public void Init_Jump(float _force, float _forwardForce)
    {
        if (!NetworkServer.active) return;
        if (!_canJump)
            return;
        // Both flags must be clear. _initJump resets after 0.35 s and _canJump after 0.65 s, so
        // jumps are at least 0.65 s apart.
        if (!_isJumping && !_initJump)
        {
            _initJump = true;
            _canJump = false;
            airTime = 0f;
            // The impulse is relative: _force along local up and _forwardForce along local
            // forward.
            _rb.AddRelativeForce(0, _force, _forwardForce, ForceMode.Impulse);
            Invoke(nameof(Refresh_JumpAction), 0.65f);
            Invoke(nameof(Refresh_InitJump), 0.35f);
        }
    }

    /// <summary>
    /// airTime rises by 3.25 per second while airborne and snaps to 0 on ground.
    /// </summary>
    void HandleAirTime()
    {
        if (airTime <= 0f)
        {
            airTime = 0f;
        }
        if (!RayGroundCheck())
            airTime += 3.25f * Time.deltaTime;
        else airTime = 0f;
    }

    [ServerCallback]
    public void Disable_Pathfinding(float _timer)
    {
        if (!NetworkServer.active) return;
        _disablePathing = true;

        // Restarting the timer means the latest call wins. Calling with 2 and then 0.5 re-enables
        // pathing after 0.5 s.
        if (IsInvoking(nameof(ReEnable_Pathfinding)))
            CancelInvoke(nameof(ReEnable_Pathfinding));

        Invoke(nameof(ReEnable_Pathfinding), _timer);
    }

    [ServerCallback]
    void ReEnable_Pathfinding()
    {
        if (!NetworkServer.active) return;
        _disablePathing = false;
    }
}
