/*
 * Builds and drives a player's networked look. Once the synced appearance struct carries a race
 * tag, a coroutine spawns that race's model, wires it to this player's components, hides it, and
 * after a short wait applies the appearance and equipment display. Each frame, Update feeds the
 * animator's movement speed, eases the model's rotation back to identity, and shows or hides the
 * model by moving its objects between the "Default" and "Cull Object Render" layers, depending on
 * whether this player shares a scene with the main player. Animation, speed and spin changes go
 * from owner to server as Mirror commands, then out to clients as ClientRpcs. Several methods
 * return early while the spawned model or animator is still unset.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using Mirror;

public class PlayerVisual : NetworkBehaviour
{
    PlayerMove _pMove;
    PlayerSound _pSound;
    PlayerEquipment _pEquip;
    PlayerCombat _pCombat;

    static readonly int _HUE = Shader.PropertyToID("_Hue");
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Caches sibling components in Awake so they are set before Start starts the model coroutine
    /// and before Update reads them.
    /// </summary>
    void Awake()
    {
        _pMove = GetComponent<PlayerMove>();
        _pSound = GetComponent<PlayerSound>();
        _pEquip = GetComponent<PlayerEquipment>();
        _pCombat = GetComponent<PlayerCombat>();
    }

    //// Player Model Display Settings \\\\
    [Header("Player Model")]
    [SerializeField] Transform _raceModelContainer = null;
    public RotateObject _raceModelRotater = null;
    public bool _preventRotationLerp = false;
    public GameObject _raceModelObject = null;
    public PlayerRaceModel _playerRaceModel = null;
    public RaceModelEquipDisplay _raceModelED = null;
    public RenderModify _raceModelRenderMod = null;
    bool _isRenderingDisplay = false;

    [Header("Player Visual Parameters")]
    [SyncVar] public PlayerAppearanceStruct _playerAppearanceStruct;
    /// <summary>
    /// The setter goes through Mirror's SyncVar setter with dirty bit 1, so a server-side
    /// assignment marks the struct for sync to clients.
    /// </summary>
    public PlayerAppearanceStruct Network_playerAppearanceStruct { get => _playerAppearanceStruct; [param: In] set => GeneratedSyncVarSetter(value, ref _playerAppearanceStruct, 1uL, null); }
    //\\ \\

    //// Animator Settings \\\\
    [Header("Player Animator")]
    public Animator _visualAnimator = null;
    /// <summary>
    /// Updated by the periodic loop in Iterate_AnimationCondition; counts seconds up to
    /// _animIterationBuffer, then resets to zero.
    /// </summary>
    [HideInInspector] public bool _isIdleAnim = true;
    public float _movementAnimSpeedMod = 0f;
    public float _currentAnimIterationBuffer = 0f;
    /// <summary>
    /// Resend interval in seconds for the owner's "Move" crossfade and speed while moving.
    /// </summary>
    float _animIterationBuffer = 0.95f;
    //\\ \\

    //// Player Effects Settings \\\\
    [Header("Effects")]
    public LerpScale _blockOrbEffect = null;
    [SerializeField] ParticleSystem _teleportEffect = null;
    public ParticleSystem _blockShatterEffect = null;
    public ParticleSystem _dashEffect = null;
    public ParticleSystem _levelupEffect = null;
    public ParticleSystem _hurtCloudEffect = null;
    public ParticleSystem _knockbackCloudEffect = null;
    public ParticleSystem _waterEnterEffect = null;
    public ParticleSystem _waterExitEffect = null;
    public ParticleSystem[] _footStepEffects = null;
    //\\ \\

    void Start()
    {
        // Only spawns a model when none was assigned beforehand.
        if (!_raceModelObject) Init_CheckRaceTag();
    }
    void Init_CheckRaceTag() => StartCoroutine(Locate_RaceTag());
    IEnumerator Locate_RaceTag()
    {
        // Waits at least one frame, then keeps waiting until the synced appearance delivers a
        // non-empty race tag.
        do { yield return null; }
        while (_playerAppearanceStruct._setRaceTag == string.Empty);

        // Stops if a model was assigned while waiting, so no second model is created.
        if (_raceModelObject) yield break;

        ScriptablePlayerRace _findRace = GameManager._current.LocateRace(_playerAppearanceStruct._setRaceTag);
        if (_findRace)
        {
            _raceModelObject = Instantiate(_findRace._raceModel);
            _raceModelObject.transform.SetParent(_raceModelContainer);
            _raceModelRenderMod = _raceModelObject.GetComponentInChildren<RenderModify>();
            _visualAnimator = _raceModelObject.GetComponentInChildren<Animator>();
            _playerRaceModel = _raceModelObject.GetComponent<PlayerRaceModel>();
            _raceModelED = _raceModelObject.GetComponent<RaceModelEquipDisplay>();
            // Parenting happens before the model is zeroed locally, so it sits at the container's
            // origin with the player's world rotation.
            _raceModelObject.transform.localPosition = Vector3.zero;
            _raceModelObject.transform.rotation = transform.rotation;

            //// Remove Display from RaceModelEquipDisplay \\\\
            _raceModelED.Remove_ChestPieceDisplay();
            _raceModelED.Remove_HelmDisplay();
            _raceModelED.Remove_LeggingsDisplay();
            _raceModelED.Remove_WeaponDisplay();
            //\\ \\

            //// Now setup associations \\\\
            PlayerModelAnimManager _pAnimManager = _playerRaceModel.GetComponentInChildren<PlayerModelAnimManager>();
            _pAnimManager._player = GetComponent<Player>();
            _pAnimManager._pCombat = GetComponent<PlayerCombat>();
            _pAnimManager._pSound = GetComponent<PlayerSound>();
            _pAnimManager._pVisual = this;
            //\\ \\ 

            RenderPlayerModel(false);
            // Audio sources are re-cached because the spawned model adds new objects under the
            // player.
            _pSound.ReCache_AudioSources();
        }

        /// HeightAdjust Buffer ///
        yield return new WaitForSeconds(0.45f);

        /// Update CameraPosition ///
        if (isLocalPlayer)
        {
            // Only height is kept for the camera offset. A head at (3, 1.6, 5) gives
            // positionAdjust (0, 2.05, 0).
            Vector3 _headPos = _playerRaceModel._headBoneTransform.position;
            _headPos.x = 0; _headPos.z = 0; _headPos.y += 0.45f;
            CameraFunction._current.positionAdjust = _headPos;
        }

        /// Display ///
        Apply_NetworkedCharacterDisplay();
    }

    void Update()
    {
        Iterate_AnimationCondition();
        Handle_PeerCullDisplay();
    }

    /// <summary>
    /// Runs only once a main player exists and this player is in game.
    /// </summary>
    void Handle_PeerCullDisplay()
    {
        if (!Player._mainPlayer) return;
        if (GetComponent<Player>()._currentGameCondition != GameCondition.In_Game) return;

        if (!Player._mainPlayer && _raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Default"))
        {
            Emit_RenderDisplay(true);
            _teleportEffect.Play();
            return;
        }

        // Emit_RenderDisplay also sets the rotater's own layer, so its layer tells whether the
        // model is shown. These checks keep the effect, sound and layer change to one run per
        // scene change instead of one per frame.
        if (gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            if (_raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Cull Object Render"))
            {
                _teleportEffect.Play();
                _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1.05f);
                Emit_RenderDisplay(false);
            }
        }

        if (gameObject.scene == Player._mainPlayer.gameObject.scene)
        {
            if (_raceModelRotater.gameObject.layer == LayerMask.NameToLayer("Cull Object Render"))
            {
                _teleportEffect.Play();
                _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1.05f);
                Emit_RenderDisplay(true);
            }
        }
    }

    [ContextMenu("Apply_Display(Debug)")]
    public void Apply_NetworkedCharacterDisplay()
    {
        // Copies every synced appearance value onto the model and its equipment display, then has
        // the model rebuild its look from them.
        _playerRaceModel._SetTextureIndex = _playerAppearanceStruct._textureID;
        _playerRaceModel._displayBoobs = _playerAppearanceStruct._displayBoobs;
        // Only the head's X scale is changed; Y and Z stay at 1.
        _playerRaceModel._headBoneTransform.localScale = new Vector3(_playerAppearanceStruct._headWidth, 1f, 1f);
        // Width weight scales the armature on X and height weight on Y.
        _playerRaceModel._armatureTransform.localScale = new Vector3(_playerAppearanceStruct._widthWeight, _playerAppearanceStruct._heightWeight, 1f);
        _playerRaceModel._bellyWeight = _playerAppearanceStruct._bellyWeight;
        _playerRaceModel._bottomWeight = _playerAppearanceStruct._bottomWeight;
        _playerRaceModel._torsoWeight = _playerAppearanceStruct._torsoWeight;
        _playerRaceModel._muzzleWeight = _playerAppearanceStruct._muzzleWeight;
        _playerRaceModel._armWeight = _playerAppearanceStruct._armWeight;
        _playerRaceModel._boobWeight = _playerAppearanceStruct._boobWeight;
        _playerRaceModel._SetEarIndex = _playerAppearanceStruct._earID;
        _playerRaceModel._SetHairIndex = _playerAppearanceStruct._hairStyleID;
        _playerRaceModel._SetMiscIndex = _playerAppearanceStruct._miscID;
        _playerRaceModel._SetEyeIndex = _playerAppearanceStruct._eyeID;
        _playerRaceModel._SetMouthIndex = _playerAppearanceStruct._mouthID;
        _playerRaceModel._SetTailIndex = _playerAppearanceStruct._tailID;
        _playerRaceModel._setSkinColorProfile = new ColorAdjustShader_Profile
        {
            _hue = _playerAppearanceStruct._bodyColorHue,
            _brightness = _playerAppearanceStruct._bodyColorBrightness,
            _contrast = _playerAppearanceStruct._bodyColorContrast,
            _saturation = _playerAppearanceStruct._bodyColorSaturation,
        };
        _playerRaceModel._setHairStyleHue = _playerAppearanceStruct._hairStyleHue;
        _playerRaceModel._setMiscHue = _playerAppearanceStruct._miscHue;
        _raceModelED._helmDyeIndex = _playerAppearanceStruct._helmDyeIndex;
        _raceModelED._chestDyeIndex = _playerAppearanceStruct._chestDyeIndex;
        _raceModelED._legsDyeIndex = _playerAppearanceStruct._legsDyeIndex;
        _raceModelED._capeDyeIndex = _playerAppearanceStruct._capeDyeIndex;
        _playerRaceModel.Apply_CharacterDisplay();

        // Shows every armor piece equipped. Weapons are shown only when the item's alt flag
        // matches the combat mode: in alt mode only alt weapons, otherwise only non-alt ones.
        for (int i = 0; i < _pEquip._equips.Length; i++)
        {
            if (_pEquip._equips[i]._scriptableEquip != null)
            {
                if (_pEquip._equips[i]._scriptableEquip._isArmor)
                {
                    ScriptableArmor _formArmor = (ScriptableArmor)_pEquip._equips[i]._scriptableEquip;
                    _raceModelED.Apply_ArmorDisplay(_formArmor);
                }

                // Exact type comparison, so a subclass of ScriptableWeapon does not pass here.
                if (_pEquip._equips[i]._scriptableEquip.GetType() == typeof(ScriptableWeapon))
                {
                    if (_pCombat._isUsingAltWeapon && _pEquip._equips[i]._heldItem._isAltWeapon)
                    {
                        ScriptableWeapon _formWeapon = (ScriptableWeapon)_pEquip._equips[i]._scriptableEquip;
                        _raceModelED.Apply_WeaponDisplay(_formWeapon);
                    }

                    if (!_pCombat._isUsingAltWeapon && !_pEquip._equips[i]._heldItem._isAltWeapon)
                    {
                        ScriptableWeapon _formWeapon = (ScriptableWeapon)_pEquip._equips[i]._scriptableEquip;
                        _raceModelED.Apply_WeaponDisplay(_formWeapon);
                    }
                }
            }
        }

        // Runs last, after all display pieces are applied.
        _raceModelRenderMod.FindRenders();
    }

    //// Emit Animation Logic \\\\
    public void Play_FootstepEffect(int _index)
    {
        _footStepEffects[_index].Play();
    }

    /// <summary>
    /// Runs on the server. It plays the crossfade on the server's animator, then relays it to every
    /// client, owner included.
    /// </summary>
    [Command]
    public void Cmd_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if (!_visualAnimator) return;

        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc]
    public void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if (!_visualAnimator) return;

        // A base-layer crossfade sets "_inMovement" true for any state except "Idle". Other layers
        // snap the base layer to Idle when not moving.
        if (_animLayer == 0) _visualAnimator.SetBool("_inMovement", _animName != "Idle");
        if (_animLayer != 0 && !_visualAnimator.GetBool("_inMovement")) _visualAnimator.CrossFade("Idle", 0f, 0);
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    /// <summary>
    /// Plays only on this machine, with no networking and no "_inMovement" update.
    /// </summary>
    public void Local_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if (!_visualAnimator) return;

        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    [Command]
    public void Cmd_SetMoveAnimModSpeed(float _value)
    {
        _movementAnimSpeedMod = _value;
        Rpc_SetMoveAnimModSpeed(_value);
    }

    /// <summary>
    /// The owner is excluded because it sent its own current value.
    /// </summary>
    [ClientRpc(includeOwner = false)]
    void Rpc_SetMoveAnimModSpeed(float _value)
    {
        _movementAnimSpeedMod = _value;
    }
    /// For Climb and Dig Animations ///
    [Command]
    public void Cmd_ChangeClimbAnimationSpeed(float _value)
    {
        if (!_visualAnimator) return;

        _visualAnimator.SetFloat("_climbAnimSpd", _value);
        Rpc_SetPlaybackSpeed(_value);
    }

    [ClientRpc]
    void Rpc_SetPlaybackSpeed(float _value)
    {
        if (!_visualAnimator) return;

        _visualAnimator.SetFloat("_climbAnimSpd", _value);
    }

    /// <summary>
    /// Adds to the modifier instead of replacing it, so repeated calls build up.
    /// </summary>
    public void Change_MovAnimSpeed(float _value)
    {
        _movementAnimSpeedMod += _value;
    }

    /// <summary>
    /// Runs only on clients. The first part runs for every player object; the resend loop runs only
    /// for the local player.
    /// </summary>
    [ClientCallback]
    void Iterate_AnimationCondition()
    {
        if (!NetworkClient.active) return;

        if (!_playerRaceModel) return;

        // The animator speed is the race's base multiplier plus the modifier, e.g. 1 + 0.25 gives
        // "_movAnimSpd" 1.25.
        _visualAnimator.SetFloat("_movAnimSpd", _playerRaceModel._baseMovementMultiplier + _movementAnimSpeedMod);

        // Eases toward identity by 18.5 × deltaTime per frame, about 0.31 of the gap at 60 frames
        // per second.
        if (!_preventRotationLerp)
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.Lerp(_raceModelRotater.gameObject.transform.localRotation, Quaternion.identity, 18.5f * Time.deltaTime);

        // While dead, the spin and rotation are reset every frame and the lerp lock is cleared.
        if (GetComponent<Player>()._currentPlayerCondition == PlayerCondition.Dead)
        {
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _raceModelRotater.transform.localRotation = Quaternion.identity;
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _preventRotationLerp = false;
        }

        if (!isLocalPlayer) return;

        // Every 0.95 s while moving, the owner resends the "Move" crossfade and its speed
        // modifier. Other actions send nothing, but the timer still resets.
        if (_currentAnimIterationBuffer < _animIterationBuffer)
            _currentAnimIterationBuffer += Time.deltaTime;

        if (_currentAnimIterationBuffer >= _animIterationBuffer)
        {
            switch (_pMove._currentMovementAction)
            {
                case MovementAction.Moving:
                    {
                        Cmd_CrossFadeAnim("Move", 0.15f, 0);
                        Cmd_SetMoveAnimModSpeed(_movementAnimSpeedMod);
                    }
                    break;

                default: break;
            }
            _currentAnimIterationBuffer = 0f;
        }
    }
    ///////////////////////////////

    public void RenderPlayerModel(bool _isTrue)
    {
        // Like Emit_RenderDisplay, but it also plays the teleport effect.
        if (!_playerRaceModel) return;

        Emit_RenderDisplay(_isTrue);
        _teleportEffect.Play();
    }

    void Emit_RenderDisplay(bool _isTrue)
    {
        if (!_playerRaceModel) return;
        if (!_raceModelRenderMod) return;

        // Inactive children are included, so hidden pieces also get the new layer when later
        // enabled.
        foreach (Transform _cosmTransform in _raceModelRotater.gameObject.GetComponentsInChildren<Transform>(true))
        {
            if (_isTrue)
            {
                _cosmTransform.gameObject.layer = LayerMask.NameToLayer("Default");
            }
            else
            {
                _cosmTransform.gameObject.layer = LayerMask.NameToLayer("Cull Object Render");
            }
        }
    }

    /// <summary>
    /// Resets on the server, then broadcasts the same reset to clients.
    /// </summary>
    [Command]
    public void Cmd_ResetSpinPlayerModel()
    {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _preventRotationLerp = false;
        Rpc_ResetSpinPlayerModel();
    }

    /// <summary>
    /// Each axis gets a random value in [-_value, _value]; _value 30 gives each component between
    /// -30 and 30.
    /// </summary>
    [ClientRpc]
    public void Rpc_RandomSpinPlayerModel(float _value)
    {
        float _x = Random.Range(-_value, _value);
        float _y = Random.Range(-_value, _value);
        float _z = Random.Range(-_value, _value);
        _raceModelRotater.Alter_RotationValues(new Vector3(_x, _y, _z));
    }

    [ClientRpc]
    public void Rpc_ResetSpinPlayerModel()
    {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _preventRotationLerp = false;
    }

    /// <summary>
    /// Stops the idle rotation easing in Iterate_AnimationCondition until PreventRotationLerp_Reset
    /// clears the flag after _time seconds.
    /// </summary>
    [ClientRpc]
    public void Rpc_PreventRotationLerp(float _time)
    {
        _preventRotationLerp = true;
        StopCoroutine("PreventRotationLerp_Reset");
        StartCoroutine(PreventRotationLerp_Reset(_time));
    }

    IEnumerator PreventRotationLerp_Reset(float _time)
    {
        yield return new WaitForSeconds(_time);
        _preventRotationLerp = false;
    }
}
