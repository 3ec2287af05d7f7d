/*
 * Moves the local player to a target point when they enter the trigger while it is enabled.
 * Enabling or disabling toggles the glyphs, particles and sound, and also sets a buffer flag. A
 * 1.25 second timer clears that flag before the trigger can fire again, which also happens after
 * each teleport.
 */
using UnityEngine;

public class Teleporter : MonoBehaviour
{
    [Header("Local Teleporter Entity")]
    [SerializeField] Transform _teleportPoint = null;
    [SerializeField] ParticleSystem _teleporterEffect = null;
    [SerializeField] GameObject _teleporterGlyphs = null;
    [SerializeField] bool _allowCreeps = false;
    [SerializeField] bool _isEnabled = false;
    bool _teleportBuffer = false;
    AudioSource _aSrc = null;

    void Awake()
    {
        _aSrc = GetComponentInChildren<AudioSource>();
    }

    /// <summary>
    /// Applies the inspector's _isEnabled choice, and both paths set the buffer, so nothing
    /// teleports during the first 1.25 seconds.
    /// </summary>
    void Start()
    {
        if (!_isEnabled)
        {
            Disable_Teleporter();
            return;
        }

        Enable_Teleporter();
    }

    [ContextMenu("Enable Teleporter")]
    public void Enable_Teleporter()
    {
        _teleporterGlyphs.SetActive(true);
        _teleporterEffect.Play();
        _aSrc.Play();
        _isEnabled = true;
        _teleportBuffer = true;

        MeshRenderer[] _meshRenderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            _meshRenderers[i].enabled = true;
        }

        Invoke("Reset_TeleportBuffer", 1.25f);
    }

    [ContextMenu("Disable Teleporter")]
    public void Disable_Teleporter()
    {
        _teleporterGlyphs.SetActive(false);
        _teleporterEffect.Stop();
        _aSrc.Stop();
        _isEnabled = false;
        _teleportBuffer = true;
        Invoke("Reset_TeleportBuffer", 1.25f);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!_isEnabled) { return; }

        if (_teleportBuffer) { return; }

        // Only the client that owns this player moves it, and only when the player is not
        // buffering and is in the Active condition.
        if (other.gameObject.GetComponent<Player>())
        {
            Player _player = other.gameObject.GetComponent<Player>();
            if (!_player.isLocalPlayer) { return; }

            if (_player._bufferingStatus) { return; }

            if (_player._currentPlayerCondition != PlayerCondition.Active) { return; }

            _player.GetComponent<PlayerVisual>().RenderPlayerModel(true);

            // The CharacterController is switched off around the move so that its own position
            // handling does not override the direct transform change.
            _player.GetComponent<CharacterController>().enabled = false;
            _player.transform.SetPositionAndRotation(_teleportPoint.position, _teleportPoint.rotation);
            _player.GetComponent<CharacterController>().enabled = true;

            // Blocks this teleporter for 1.25 seconds after each teleport.
            _teleportBuffer = true;
            Invoke("Reset_TeleportBuffer", 1.25f);
        }

    }


    void Reset_TeleportBuffer() => _teleportBuffer = false;

}
