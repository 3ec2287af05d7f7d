/*
 * Each frame, sphere-casts straight down from just above this object onto the Default and Ground
 * layers and places a target transform on the surface found. On a hit the optional renderer is
 * shown, the target is turned so its forward points along the surface normal, and it is moved to
 * the hit point plus an offset; on a miss the renderer is hidden and the transform is left where
 * it was.
 */
using UnityEngine;

public class GroundSnapPosition : MonoBehaviour
{
    [SerializeField] private Transform _transformObject = null;
    [SerializeField] private Renderer _objectRend = null;

    [SerializeField] private float _groundDetectRadius = 1.25f;
    [SerializeField] private float _groundDetectLength = 10.5f;
    /// <summary>
    /// Lifts the cast origin so ground slightly above the pivot is still found; with defaults the
    /// probe reaches 9 units below the object, plus the 1.25 radius.
    /// </summary>
    [SerializeField] private float _groundDetectionAdjust = 1.5f;
    [SerializeField] private Vector3 _snapPositionAdjust = Vector3.zero;

    [SerializeField] private bool _snapToGround = true;
    [SerializeField] private bool _applyRotationAngle = true;

    [SerializeField] private bool _useLocalPosition = false;
    [SerializeField] private bool _useLocalRotation = false;

    private Vector3 _hitPointNormal;
    private void Update()
    {
        if (gameObject.scene.GetPhysicsScene().SphereCast(transform.position + new Vector3(0f, _groundDetectionAdjust, 0f), _groundDetectRadius, Vector3.down, out RaycastHit _hit, _groundDetectLength,
            LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.UseGlobal))
        {
            _hitPointNormal = _hit.normal;
            if (_objectRend)
            {
                _objectRend.enabled = true;
            }

            if (_applyRotationAngle)
            {
                if (_useLocalRotation)
                {
                    // The local rotation path has no zero-normal check, unlike the world path
                    // below.
                    _transformObject.localRotation = Quaternion.LookRotation(_hitPointNormal);
                }
                else if (_hitPointNormal != Vector3.zero)
                {
                    _transformObject.rotation = Quaternion.LookRotation(_hitPointNormal);
                }
            }

            if (_snapToGround)
            {
                if (_useLocalPosition)
                {
                    // Snaps in world space first, then applies the offset along the parent's local
                    // axes.
                    _transformObject.position = _hit.point;
                    _transformObject.localPosition += _snapPositionAdjust;
                }
                else
                {
                    _transformObject.position = _hit.point + _snapPositionAdjust;
                }
            }
        }
        else
        {
            if (_objectRend)
            {
                _objectRend.enabled = false;
            }
        }
    }
}
