/*
 * Tracks whether the player is in water through trigger callbacks on the "Water" layer, and
 * changes movement, visuals and sound on entry and exit. OnTriggerStay sets the in-water flag and,
 * for the local player, a negative rev-up speed. Update counts down a load buffer that blocks the
 * water triggers until it reaches zero, and while the player is in water it eases the underwater
 * gravity modifier downward.
 */
using UnityEngine;
using Mirror;

public class PlayerWater : MonoBehaviour
{
    [Header("Player Water")]
    [SerializeField] private float _currentLoadBuffer = 0.65f;

    public bool _isInWater = false;

    public bool _canSwimUp = false;
    private float _allowSwimUpBuffer = 0.0f;

    // Components
    private Player _player;
    private PlayerMove _pMove;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;

    private void Awake()
    {
        _player = GetComponentInParent<Player>();
        _pMove = GetComponentInParent<PlayerMove>();
        _pVisual = GetComponentInParent<PlayerVisual>();
        _pSound = GetComponentInParent<PlayerSound>();
    }

    private void Update()
    {
        Handle_UnderwaterGravity();
        Handle_LoadBuffer();
    }

    private void Handle_UnderwaterGravity()
    {
        if (_isInWater == false) 
        {
            _canSwimUp = false;
            _allowSwimUpBuffer = 0.0f;

            return; 
        }

        // The buffer rises by 0.12 per second, so swimming up is allowed after about 0.42 s in
        // water (0.05 / 0.12).
        _canSwimUp = (_allowSwimUpBuffer >= 0.05f);

        if (_allowSwimUpBuffer < 0.05f) _allowSwimUpBuffer += 0.12f * Time.deltaTime;

        // Falls by 0.12 per second until it passes -0.075, which takes about 0.63 s when starting
        // from zero.
        if (_pMove._underwaterGravityScaleMod > -0.075f) _pMove._underwaterGravityScaleMod -= 0.12f * Time.deltaTime;
    }

    private void Handle_LoadBuffer()
    {
        if (_player._bufferingStatus == true) return;
        if (_currentLoadBuffer > 0.0f) _currentLoadBuffer -= Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water")) return;
        if (_player._bufferingStatus == true) return;
        if (_currentLoadBuffer > 0.0f) return;
        if (_isInWater == true) return; // we already know we're in the water...

        _pVisual._waterEnterEffect.Play();
        _pVisual._waterExitEffect.Stop();

        // Reversed by the matching +0.55 in OnTriggerExit.
        _pVisual._movementAnimSpeedMod -= 0.55f;

        _pSound._aSrcGeneral.PlayOneShot(_pSound._waterEnter, 0.45f);
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water")) return;
        if (_currentLoadBuffer > 0.0f) return;
        if (_player._bufferingStatus == true) return;

        if (_pMove.isLocalPlayer)
        {
            _pMove._currentRevUpSpeed = -3.5f;
        }

        // OnTriggerEnter never sets this flag, so OnTriggerExit only acts after at least one stay
        // callback.
        _isInWater = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water")) return;
        if (_player._bufferingStatus == true) return;
        if (_currentLoadBuffer > 0.0f) return;
        if (_isInWater == false) return; // we've already called OnTriggerExit...

        _pVisual._waterExitEffect.Play();
        _pVisual._movementAnimSpeedMod += 0.55f;

        _pSound._aSrcGeneral.PlayOneShot(_pSound._waterExit, 0.45f);

        // A negative value here comes from OnTriggerStay's -3.5.
        if (_pMove.isLocalPlayer && _pMove._currentRevUpSpeed < 0.0f) 
        {
            _pMove._underwaterGravityScaleMod = 0.0f;

            // prevent double jump shenanigans
            _pMove._currentRevUpSpeed = 0.0f;
            _pMove._airTime = 0.0f;
        }

        _isInWater = false;
    }
}
