/*
 * Each frame, casts a ray from the main camera through the mouse cursor and moves an indicator
 * object to where it hits, tinting it with a confirm or deny colour and publishing the result in
 * _isConfirm. Awake registers the latest instance as the static _current and hides the renderer
 * until a hit is found. Update does nothing until both the main player and the game manager exist.
 * It reads the layer mask, colours, distance limit and slope limits from _IP.
 */
using UnityEngine;

public class MouseWorldPosition : MonoBehaviour
{
    public static MouseWorldPosition _current { get; private set; }

    public SkillIndicator_Parameters _IP;

    [Header("Indicator Mouse World Positioner")]
    [SerializeField] private Transform _displayObj = null;
    [SerializeField] private Renderer _objRend = null;
    public bool _isConfirm = false;
    float _distanceFromPlayer = 0f;


    void Awake()
    {
        _current = this;
        _objRend.enabled = false;
    }

    RaycastHit hitData;
    Ray ray;
    Vector3 worldPosition;
    Vector3 _normal;

    void Update()
    {
        if (!Player._mainPlayer)
            return;

        if (!GameManager._current)
            return;

        // While the main player is buffering, the positioner is parented to the player's
        // transform; otherwise it is detached into world space.
        if (Player._mainPlayer._bufferingStatus)
            transform.SetParent(Player._mainPlayer.transform);
        else transform.SetParent(null);

       
        var _physicsScene = gameObject.scene.GetPhysicsScene();
        ray = CameraFunction._current._mainCamera.ScreenPointToRay(Input.mousePosition);
        if (_physicsScene.Raycast(ray.origin, ray.direction, out hitData, 1000, _IP.layerMask))
        {
            _objRend.enabled = true;
            worldPosition = hitData.point + new Vector3(0, 0.5f, 0f);
            _normal = hitData.normal;
            _objRend.material.SetColor("_TintColor", _IP._confirmColor);
            _isConfirm = true;

            if (_IP._measureDistanceFromPlayer)
            {
                _distanceFromPlayer = Vector3.Distance(worldPosition, Player._mainPlayer.transform.position);
                // Beyond _distanceToDeny the spot is denied; for example, with a limit of 20, a
                // point 25 units from the player turns the indicator to the deny colour.
                if (_distanceFromPlayer >= _IP._distanceToDeny)
                {
                    _objRend.material.SetColor("_TintColor", _IP._denyColor);
                    _isConfirm = false;
                }
            }

            // Clamp values in reference to how many degrees you want the slope spell to be decided as valid, can be tweaked in the SkillIndicator_Parameters object.
            if (hitData.normal.z <= -_IP._clampAngleAxis.z || hitData.normal.x <= -_IP._clampAngleAxis.x)
            {
                _objRend.material.SetColor("_TintColor", _IP._denyColor);
                _isConfirm = false;
            }

            // Together with the previous check, a hit is accepted only when the normal's x and z
            // both lie strictly between the negative and positive clamp values; with a clamp of
            // 0.5, a normal x of 0.6 is denied.
            if (hitData.normal.z >= _IP._clampAngleAxis.z || hitData.normal.x >= _IP._clampAngleAxis.x)
            {
                _objRend.material.SetColor("_TintColor", _IP._denyColor);
                _isConfirm = false;
            }

            // With snapping on, the indicator's forward axis is turned to face along the surface
            // normal; otherwise only its position changes.
            if (_IP._snapAngle) _displayObj.SetPositionAndRotation(worldPosition, Quaternion.LookRotation(_normal));
            if (!_IP._snapAngle) _displayObj.position = worldPosition;
        }

        else _objRend.enabled = false;
    }
}
