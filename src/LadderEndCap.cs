/*
 * Ends a ladder climb for the local player on reaching an end cap while climbing toward it; the
 * top cap launches them with a configurable force, the bottom cap with fixed values.
 */
using UnityEngine;

public class LadderEndCap : MonoBehaviour
{
    [Header("Ladder End Cap")]
    public bool _bottomEndcap = false;
    [SerializeField] private float _topEndCapJumpForce = 45.5f;

    /// <summary>
    /// Deactivates itself at load, so it acts only once activated again.
    /// </summary>
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerStay(Collider other)
    {
        if (!Player._mainPlayer) { return; }

        if (other.gameObject.GetComponent<Player>())
        {
            Player _player = other.gameObject.GetComponent<Player>();
            PlayerClimbing _climbing = other.gameObject.GetComponent<PlayerClimbing>();

            if(_player != Player._mainPlayer) { return; }
            if (!_climbing._isClimbing) { return; }
            // A bottom cap acts only while going down, a top cap only while going up.
            if (_bottomEndcap && !_climbing._isGoingDown) { return; }
            if (!_bottomEndcap && _climbing._isGoingDown) { return; }

            if (!_bottomEndcap)
            {
                _climbing.Init_JumpOffLadder(_topEndCapJumpForce, 0f);
            }
            else
            {
                _climbing.Init_JumpOffLadder(15.5f, -3.5f);
            }
        }
    }
}
