// A player's ladder climbing: holding forward at a ladder (a trigger tagged "Ladder") climbs it, the vertical input
// moves along it, and its end caps (LadderEndCap, shown while climbing) jump the player off at either end.
using Mirror;
using UnityEngine;

public class PlayerClimbing : NetworkBehaviour
{
    Player _player;
    PlayerMove _pMove;
    CharacterController _controller;

    /// <summary>
    /// Climb speed in units per second at full vertical input.
    /// </summary>
    [SerializeField] private float _climbSpeed = 6.5f;
    public bool _isClimbing = false;
    public bool _isGoingDown = false;
    private Transform _ladder;
    /// <summary>
    /// Set to 0.65 s when jumping off a ladder. While it is positive, OnTriggerStay ignores
    /// ladders, so a player still inside the trigger is not grabbed again at once.
    /// </summary>
    private float _regrabBuffer = 0f;

    void Awake()
    {
        _player = GetComponent<Player>();
        _pMove = GetComponent<PlayerMove>();
        _controller = GetComponent<CharacterController>();
    }

    void Update()
    {
        // Counts down on every copy, even when the player is not climbing.
        if (_regrabBuffer > 0f) _regrabBuffer -= Time.deltaTime;
        if (!isLocalPlayer || !_isClimbing) return;

        // The input is zeroed while chatting or when movement is locked, so the player holds still
        // on the ladder.
        float _vert = _player._inChat || _pMove._movementLockType != MovementLockType.None ? 0f : InputControlManager.current.vert_input;
        _isGoingDown = _vert < 0f;
        // Moves only along world up. For example, input 1 at 60 fps moves the player 6.5/60, about
        // 0.108 units, per frame.
        _controller.Move(_climbSpeed * _vert * Time.deltaTime * Vector3.up);
    }

    private void OnTriggerStay(Collider other)
    {
        if (!isLocalPlayer || _isClimbing || _regrabBuffer > 0f || !other.CompareTag("Ladder")) return;
        if (_player._bufferingStatus || _player._inChat || _player._currentPlayerCondition != PlayerCondition.Active) return;
        // Forward input must be above zero, so standing in the trigger without pushing forward
        // does not start a climb.
        if (_pMove._movementLockType != MovementLockType.None || InputControlManager.current.vert_input <= 0f) return;

        _isClimbing = true;
        _ladder = other.transform;
        // Turns the player to the ladder's yaw and drops any pitch or roll.
        transform.rotation = Quaternion.Euler(0f, _ladder.eulerAngles.y, 0f);
        Show_EndCaps(true);
        _pMove.Set_MovementAction(MovementAction.Climbing);
    }

    public void Init_JumpOffLadder(float _force, float _forwardForce)
    {
        _isClimbing = false;
        _isGoingDown = false;
        _regrabBuffer = 0.65f;
        Show_EndCaps(false);
        _pMove.Init_Jump(_force, _forwardForce, 0f);
    }

    void Show_EndCaps(bool _show)
    {
        // Skips the end caps until a ladder has been grabbed. _ladder is not cleared on jump-off,
        // so the caps of the last ladder are the ones hidden.
        if (!_ladder) return;
        foreach (LadderEndCap _cap in _ladder.GetComponentsInChildren<LadderEndCap>(true)) _cap.gameObject.SetActive(_show);
    }
}
