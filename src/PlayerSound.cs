/*
 * Keeps a networked player's audio sources audible only while the player shares a scene with the
 * main player. Start caches every AudioSource under the object, inactive ones included, and each
 * Update then switches them on or off for non-local players. The local player's sources are never
 * toggled. ReCache_AudioSources refreshes the cache, and _voicePitch is a Mirror sync var.
 */
using Mirror;
using System.Runtime.InteropServices;
using UnityEngine;

public class PlayerSound : NetworkBehaviour
{
    #region Public Vars: // -------------------------------------------------------------
    /// <summary>
    /// Filled in Start, and again whenever ReCache_AudioSources is called.
    /// </summary>
    AudioSource[] _cachedAudioSources = null;

    [Header("General Audio")]
    public AudioSource _aSrcGeneral = null;
    public AudioClip[] _generalSounds;
    public AudioClip _teleport = null;

    [Header("Footstep Audio")]
    public AudioSource _aSrcFootstep = null;
    public AudioClip[] _footstepSounds;
    public AudioClip _waterWalkStep = null;

    [Header("Water Enter/Exit Audio")]
    public AudioClip _waterEnter = null;
    public AudioClip _waterExit = null;

    [Header("Combat Audio")]
    public AudioClip _airAttackInitSound = null;
    public AudioClip _weaponQuickSwitchSfx = null;

    [Header("Targeting Audio")]
    public AudioSource _aSrcTargeting = null;
    public AudioClip _lockonSound = null;
    public AudioClip _lockoutSound = null;

    [Header("Character Voice Audio")]
    [SyncVar] public float _voicePitch = 1f;
    /// <summary>
    /// Writes through Mirror's sync var setter with dirty bit 1, so a change is marked for
    /// synchronization; the null means no change hook runs.
    /// </summary>
    public float Network_voicePitch { get => _voicePitch; [param: In] set => GeneratedSyncVarSetter(value, ref _voicePitch, 1uL, null); }

    [Header("Lexicon Audio")] 
    public AudioSource _aSrcLexicon = null;
    public AudioClip _lexiconBell = null;
    public AudioClip _lexiconOpen = null;
    public AudioClip _lexiconClose = null;

    [Header("Interaction Audio")]
    public AudioSource _aSrcItemPickup = null;
    public AudioSource _aSrcInteractBlip = null;
    public AudioClip _portalInteract = null;

    [Header("Dynamic UI")]
    public AudioSource _aSrcPlayerUI = null;
    #endregion
    #region Default Unity Callbacks: // ----------------------------------------------------
    private void Start()
    {
        ReCache_AudioSources();
    }
    private void Update()
    {
        Handle_AudioSourceCheck();
    }
    #endregion
    #region PlayerSound Functions: // -----------------------------------------------------
    void Handle_AudioSourceCheck()
    {
        // Returns while Player._mainPlayer evaluates as false, leaving every source as it is.
        if (Player._mainPlayer == false)
        {
            return;
        }
        if (isLocalPlayer)
        {
            return;
        }
        for (int i = 0; i < _cachedAudioSources.Length; i++)
        {
            // Each source is enabled only when this object's scene equals the main player's scene.
            _cachedAudioSources[i].enabled = (this.gameObject.scene == Player._mainPlayer.gameObject.scene);
        }
    }
    #endregion
    #region Public Functions: // ----------------------------------------------------------
    public void ReCache_AudioSources()
    {
        _cachedAudioSources = GetComponentsInChildren<AudioSource>(true);
    }
    #endregion
}
