// A player's ladder climbing state; jumping off ends the climb.
using Mirror;
using UnityEngine;

public class PlayerClimbing : NetworkBehaviour
{
    PlayerMove _pMove;

    public bool _isClimbing = false;
    public bool _isGoingDown = false;

    void Awake()
    {
        _pMove = GetComponent<PlayerMove>();
    }

    public void Init_JumpOffLadder(float _force, float _forwardForce)
    {
        _isClimbing = false;
        _isGoingDown = false;
        _pMove.Init_Jump(_force, _forwardForce, 0f);
    }
}
