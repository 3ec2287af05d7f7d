/*
 * Drives a single orbiting camera rig, kept in the static _current. It follows the local player
 * and turns with look input while the cursor is locked. Update enables both cameras and runs
 * Handle_CameraControl only while the player is in game. With no player it disables both cameras;
 * outside the game it resets the orbit angles and frees the cursor. LateUpdate then eases the
 * rig's position toward the player plus positionAdjust. _RotX and _RotY accumulate pitch and yaw
 * across frames, and CameraReset overwrites them.
 */
using UnityEngine;
using Mirror;

public class CameraFunction : MonoBehaviour
{
    public static CameraFunction _current { get; private set; }

    [Header("Cameras")]
    public Camera _mainCamera = null;
    public Camera _UICamera = null;

    [Header("Control Values")]
    public float step = 0f;
    public float _clampAngleUp = 80f;
    public float _clampAngleDown = 50f;
    public float inputSensitivity = 0f;
    float finalInputX = 0f;
    float finalInputZ = 0f;
    public float _RotX = 0f;
    public float _RotY = 0f;
    public bool unlockedCamera = false;

    [Header("Transform Key")]
    [SerializeField] Transform _CameraFollowObj = null;
    public Vector3 positionAdjust = Vector3.zero;

    public MilkShake.Shaker MyShaker;
    public MilkShake.ShakePreset ShakePreset;

    Quaternion localRotation;

    void Awake()
    {
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            // A second rig destroys itself and returns before reading angles, leaving the first
            // one as _current.
            Destroy(gameObject);
            return;
        }

        // Seeding the accumulators from the starting rotation keeps the first input from snapping
        // the rig back to zero.
        Vector3 _rot = transform.localRotation.eulerAngles;
        _RotY = _rot.y;
        _RotX = _rot.x;
    }

    void Update()
    {
        if (!_CameraFollowObj)
        {
            // With nothing to follow, the rotation is held at identity.
            transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        if (!Player._mainPlayer)
        {
            _mainCamera.enabled = false;
            _UICamera.enabled = false;
        }
        else
        {
            // The follow target is taken from the local player every frame, so a different player
            // object is picked up on the next frame.
            _CameraFollowObj = Player._mainPlayer.transform;
            if (Player._mainPlayer._currentGameCondition == GameCondition.In_Game)
            {
                _mainCamera.enabled = true;
                _UICamera.enabled = true;
                Handle_CameraControl();
            }
            else
            {
                CameraReset();
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
    }

    void Handle_CameraControl()
    {
        //Cursor toggle
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(InputControlManager.current.statMenu))
        {
            // Each press of any of these keys flips between a free, visible cursor with camera
            // turning paused and a locked, hidden one.
            if(!unlockedCamera)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                unlockedCamera = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                unlockedCamera = false;
            }
        }

        // While an entity is targeted, the camera counts as unlocked and input rotation is
        // skipped; only the tab menu decides whether the cursor shows.
        if (Player._mainPlayer.GetComponent<PlayerTargeting>()._targetedEntity)
        {
            unlockedCamera = true;
            if(TabMenu._current._isOpen)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
        else
        {
            if(TabMenu._current._isOpen)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                unlockedCamera = true;
            }
            else if(Input.GetKey(InputControlManager.current.statMenu))
            {
                // Holding the stat-menu key while the tab menu is closed relocks the cursor and
                // resumes camera turning.
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                unlockedCamera = false;
            }
            if(unlockedCamera)
            {
                return;
            }

            // Reached only while the camera is not unlocked, so during free look the cursor is
            // relocked every frame.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;


            //Alter input values
            finalInputX = InputControlManager.current.altHoriz_input;
            finalInputZ = InputControlManager.current.altVert_input;

            //Calculte
            _RotX += finalInputZ * inputSensitivity;
            _RotY += finalInputX * inputSensitivity;

            //Rotation Clamping
            _RotX = Mathf.Clamp(_RotX, -_clampAngleDown, _clampAngleUp);

            // Pitch has just been clamped, to between -50 and 80 degrees with the defaults, while
            // yaw grows without bound.
            Vector3 _eulerAngles = new Vector3(_RotX, _RotY, 0f);

            localRotation = Quaternion.Euler(_eulerAngles);

            if (_CameraFollowObj)
            {
                // The factor 50.5 times deltaTime reaches about 1 at 50 fps (0.02 s gives 1.01,
                // which Lerp caps at 1), so the rig turns almost at once at common frame rates.
                transform.rotation = Quaternion.Lerp(transform.rotation, localRotation, Time.deltaTime * 50.5f);
            }
        }
    }

    public void CameraReset()
    {
        // Aligns yaw with the followed object's heading and levels pitch, so the view faces the
        // way the player faces when play resumes.
        _RotY = _CameraFollowObj.transform.eulerAngles.y;
        _RotX = 0;
    }

    #region Follow Transform
    void LateUpdate()
    {
        FollowTargetObj();
    }

    void FollowTargetObj()
    {
        if (!_CameraFollowObj) return;

        // step sets how fast the rig catches up; with step at 0, the rig does not move.
        transform.position = Vector3.Lerp(transform.position, _CameraFollowObj.position + positionAdjust, step * Time.deltaTime);
    }
    #endregion
}
