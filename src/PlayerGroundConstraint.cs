/*
 * Keeps the local player riding moving platforms by driving a ParentConstraint whose source is a
 * virtual positioner transform. Each frame, while the player is airborne or moving, a downward ray
 * onto the Ground layer reparents that positioner to a MovingPlatform-tagged object below and
 * places it there. A short ray then turns the constraint on only while the player is grounded and
 * idle on such a platform. Other players' instances keep the constraint off, and
 * Init_ResetConstraint holds it off for a set time.
 */
using UnityEngine.Animations;
using UnityEngine;
using Mirror;

public class PlayerGroundConstraint : NetworkBehaviour
{
    #region Components
    private Player _mainPlayer;
    private PlayerMove _pMov;
    #endregion
    #region Constraints
    [Header("Constraints")]
    [SerializeField]
    private ParentConstraint _parentConstraint = null;
    [SerializeField]
    private Transform _constraintVirtualPosition = null;
    [SerializeField]
    private float _constraintOffset = 0.45f;
    [SerializeField]
    private float _constraintDetection = 1.35f;
    private ConstraintSource _constraintSource;
    private bool _disableConstraint = false;
    #endregion

    void Awake()
    {
        _mainPlayer = GetComponent<Player>();
        _pMov = GetComponent<PlayerMove>();
    }

    /// <summary>
    /// The positioner is added as a constraint source only on the owning client.
    /// </summary>
    public override void OnStartAuthority()
    {
        base.OnStartAuthority();

        _constraintSource.sourceTransform = _constraintVirtualPosition;
        _parentConstraint.AddSource(_constraintSource);
    }

    /// <summary>
    /// For example, Init_ResetConstraint(2) turns the constraint off and blocks reactivation for 2
    /// seconds; calls made during that wait are ignored and do not extend it.
    /// </summary>
    public void Init_ResetConstraint(float _timer)
    {
        if(IsInvoking(nameof(Reenable_ConstraintFunction))) return;

        Invoke(nameof(Reenable_ConstraintFunction), _timer);
        _parentConstraint.constraintActive = false;
        _disableConstraint = true;
    }
    private void Reenable_ConstraintFunction()
    {
        _disableConstraint = false;
    }

    void Update()
    {
        Handle_GroundConstraint();
    }
    private void Handle_GroundConstraint()
    {
        if(!isLocalPlayer)
        {
            _parentConstraint.constraintActive = false;
            return;
        }

        PhysicsScene _pScene = gameObject.scene.GetPhysicsScene();

        RaycastHit _hit;
        
        // If the positioner has been destroyed, for example along with a platform it was parented
        // to, a fresh unparented one replaces it.
        if(_constraintVirtualPosition == null)
        {
            GameObject _newPositioner = new GameObject("_newVirtualPositioner");
            _constraintVirtualPosition = _newPositioner.transform;
            _parentConstraint.constraintActive = false;
        }

        // While loading, the positioner is pinned to the player and the constraint stays off.
        if(_mainPlayer._currentGameCondition == GameCondition.Loading_Game)
        {
            _constraintVirtualPosition.SetParent(transform);
            _constraintVirtualPosition.localPosition = Vector3.zero;
            _parentConstraint.constraintActive = false;
            return;
        }

        // The positioner is moved only while airborne or moving, so while the player stands still
        // it stays attached to the platform and is carried along.
        if(_pMov.RayGroundCheck() == false || _pMov._worldSpaceInput != Vector3.zero)
        {
            if(_pScene.Raycast(transform.position, Vector3.down, out _hit, Mathf.Infinity, LayerMask.GetMask("Ground"), QueryTriggerInteraction.Ignore))
            {
                if(_hit.collider.transform != null)
                {
                    // Ground that is not a moving platform ends the frame here, leaving the
                    // positioner where it was and skipping the constraint check.
                    if(_hit.collider.transform.CompareTag("MovingPlatform") == false) return;

                    _constraintVirtualPosition.SetParent(_hit.collider.transform);
                    _constraintVirtualPosition.position = _hit.point + Vector3.up * _constraintOffset;
                }
            }
        }

        // Only ground within _constraintDetection units below the player (1.35 by default) can
        // turn the constraint on.
        if(_pScene.Raycast(transform.position, Vector3.down, out _hit, _constraintDetection, LayerMask.GetMask("Ground"), QueryTriggerInteraction.Ignore))
        {
            if(_hit.collider.gameObject.CompareTag("MovingPlatform") == false)
            {
                _parentConstraint.constraintActive = false;
                return;
            }
            else
            {
                _parentConstraint.translationAtRest = _constraintVirtualPosition.position;
                _parentConstraint.rotationAtRest = transform.eulerAngles;

                if(_disableConstraint) return;
                // Any movement input or leaving the ground releases the player at once.
                _parentConstraint.constraintActive = _pMov.RayGroundCheck() && _pMov._worldSpaceInput == Vector3.zero;
            }
        }
    }
}
