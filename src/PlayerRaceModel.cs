/*
 * Drives how a player character looks. The race asset (_scriptablePlayerRace) supplies skin, eye
 * and mouth textures, and child containers supply the ear, hair, tail and misc variants that Awake
 * collects. Every frame, Update may start a random blink or an alternate idle, applies the current
 * eye and mouth textures, and counts down timed expressions. Apply_CharacterDisplay pushes the
 * chosen indices, color profile and blend weights onto the meshes. Outside code picks expressions
 * through Set_EyeCondition, Set_MouthCondition and Reset_Expression.
 */
using UnityEngine;

public class PlayerRaceModel : MonoBehaviour
{
    #region HashIDs: // --------------------------------------------------------------------------
    /// <summary>
    /// These property IDs are looked up once per type and reused by every SetFloat and GetFloat
    /// below, so the color copies never pass shader property names as strings.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");
    #endregion
    #region Public Vars: // ----------------------------------------------------------------------
    /// <summary>
    /// When true, HeadTypeSet, AssSet and BellySet return at once. Apply_CharacterDisplay then
    /// changes only textures, colors and which variants are visible, and leaves blend shapes and
    /// dynamic bones untouched.
    /// </summary>
    public bool _isCharacterCreationDisplay = false;
    
    public ScriptablePlayerRace _scriptablePlayerRace;
    [Header("Base Display")]
    public Transform _armatureTransform = null;
    public Transform _headBoneTransform = null;
    public SkinnedMeshRenderer _baseBodyMesh = null;
    public SkinnedMeshRenderer _baseArmMesh = null;
    public SkinnedMeshRenderer _baseBoobMesh = null;
    public SkinnedMeshRenderer _baseFeetMesh = null;
    /// <summary>
    /// BoobSet reads this flag, and Update copies it onto _baseBoobMesh.enabled every frame.
    /// </summary>
    public bool _displayBoobs = false;
    /// <summary>
    /// True while a blink is resting; ResetRestBlink clears it after a random delay so a new blink
    /// can start.
    /// </summary>
    private bool _restBlink = false;
    /// <summary>
    /// False while the alternate idle is on cooldown; ResetIdleAlt sets it back to true.
    /// </summary>
    private bool _isIdleAnim = true;

    int _setTextureIndex = 0;
    /// <summary>
    /// Wraps only one step past either end. With 4 skin texture groups, -1 becomes 3 and 4 becomes
    /// 0, but -5 also becomes 3 and 9 becomes 0, because the value is not taken modulo the length.
    /// The setter reads the race asset, so _scriptablePlayerRace must be assigned before the first
    /// set.
    /// </summary>
    public int _SetTextureIndex {
        set {
            if (value < 0) {
                value = _scriptablePlayerRace._skinTextureGroups.Length - 1;
            }
            if (value >= _scriptablePlayerRace._skinTextureGroups.Length) {
                value = 0;
            }
            _setTextureIndex = value;
        }
        get {
            return _setTextureIndex;
        }
    }
    [HideInInspector]
    public ColorAdjustShader_Profile _setSkinColorProfile = null;

    [Header("Animator Params")]
    public float _baseMovementMultiplier = 1f;
    public float _ledgeClimbOffset = 1f;
    [HideInInspector]
    public Animator _raceAnimator = null;

    [Header("Blendshape Weights")]
    [HideInInspector]public float _headWidth = 1f;
    [HideInInspector] public float _muzzleWeight = 0f;
    [HideInInspector] public float _heightWeight = 1f;
    [HideInInspector] public float _widthWeight = 1f;
    [HideInInspector] public float _torsoWeight = 0f;
    [HideInInspector] public float _armWeight = 0f;
    [HideInInspector] public float _boobWeight = 0f;
    [HideInInspector] public float _bellyWeight = 0f;
    [HideInInspector] public float _bottomWeight = 0f;

    [Header("Dynamic Bones")]
    public DynamicBone[] _boobDynamicBones = new DynamicBone[2];
    public DynamicBone[] _assDynamicBones = new DynamicBone[2];
    public DynamicBone[] _bellyDynamicBone = null;

    [Header("Eyes / Mouth")]
    public SkinnedMeshRenderer _faceMesh = null;
    EyeCondition _currentEyeCondition = EyeCondition.Center;
    MouthCondition _currentMouthCondition = MouthCondition.Closed;

    int _setEyeIndex = 0;
    /// <summary>
    /// Uses the same wrap as the texture index, bounded by _eyeTextures. Handle_CharacterExpression
    /// reads the field every frame, so a new value shows on the next Update.
    /// </summary>
    public int _SetEyeIndex {
        set {
            if (value < 0) {
                value = _scriptablePlayerRace._eyeTextures.Length - 1;
            }
            if (value >= _scriptablePlayerRace._eyeTextures.Length) {
                value = 0;
            }
            _setEyeIndex = value;
        }
        get {
            return _setEyeIndex;
        }
    }
    int _setMouthIndex = 0;
    /// <summary>
    /// Uses the same wrap, bounded by _mouthTextures; the mouth texture picks it up on the next
    /// Update.
    /// </summary>
    public int _SetMouthIndex {
        set {
            if (value < 0) {
                value = _scriptablePlayerRace._mouthTextures.Length - 1;
            }
            if (value >= _scriptablePlayerRace._mouthTextures.Length) {
                value = 0;
            }
            _setMouthIndex = value;
        }
        get {
            return _setMouthIndex;
        }
    }
    /// <summary>
    /// The eye and mouth buffers hold the duration passed to Set_EyeCondition or
    /// Set_MouthCondition. The two current buffers count elapsed seconds up to that duration.
    /// </summary>
    float _eyeConditionBuffer = 0f;
    float _mouthConditionBuffer = 0f;
    float _currentEyeConditionBuffer = 0f;
    float _currentMouthConditionBuffer = 0f;
    /// <summary>
    /// Set when a condition is given a time of zero or less; that condition then never reverts on
    /// its own.
    /// </summary>
    [HideInInspector]
    public bool _eyeConditionIsInfinite = false;
    [HideInInspector]
    public bool _mouthConditionIsInfinite = false;

    [Header("Ears")]
    [SerializeField] Transform _earDisplayContainer = null;
    [HideInInspector]
    public SkinnedMeshRenderer[] _earDisplays = null;

    int _setEarIndex;
    /// <summary>
    /// Bounded by _earDisplays, which Awake fills, so the wrap works only after Awake has run. For
    /// example, -1 selects the last ear variant.
    /// </summary>
    public int _SetEarIndex {
        set {
            if (value < 0) {
                value = _earDisplays.Length - 1;
            }
            if (value >= _earDisplays.Length) {
                value = 0;
            }
            _setEarIndex = value;
        }
        get {
            return _setEarIndex;
        }
    }

    [Header("HairStyles")]
    [SerializeField] Transform _hairStyleDisplayContainer = null;
    [HideInInspector]
    public MeshRenderer[] _hairStyles = null;

    int _setHairIndex;
    /// <summary>
    /// Uses the same wrap over _hairStyles, which Awake fills.
    /// </summary>
    public int _SetHairIndex {
        set {
            if (value < 0) {
                value = _hairStyles.Length - 1;
            }
            if (value >= _hairStyles.Length) {
                value = 0;
            }
            _setHairIndex = value;
        }
        get {
            return _setHairIndex;
        }
    }
    public GameObject _helmHair = null;
    /// <summary>
    /// HairSet writes this hue to the selected hair only when _hairHueIsBodyHue is false.
    /// </summary>
    public float _setHairStyleHue = 0f;
    public bool _hairHueIsBodyHue = false;

    [Header("Misc Objects")]
    [SerializeField] Transform _miscDisplayContainer = null;
    [HideInInspector]
    public MeshRenderer[] _miscDisplays = null;

    public ColorAdjustShader_Profile _setMiscColorProfile = null;
    /// <summary>
    /// MiscSet writes this hue to the selected misc display; the display's other color values are
    /// not set.
    /// </summary>
    public float _setMiscHue = 0f;

    int _setMiscIndex;
    /// <summary>
    /// Uses the same wrap over _miscDisplays, which Awake fills.
    /// </summary>
    public int _SetMiscIndex {
        set {
            if (value < 0) {
                value = _miscDisplays.Length - 1;
            }
            if (value >= _miscDisplays.Length) {
                value = 0;
            }
            _setMiscIndex = value;
        }
        get {
            return _setMiscIndex;
        }
    }

    [Header("Tails")]
    [SerializeField] Transform _tailDisplayContainer = null;
    [HideInInspector]
    public SkinnedMeshRenderer[] _tailDisplays = null;
    /// <summary>
    /// When true, TailSet copies the body's four color values onto the chosen tail; otherwise the
    /// tail keeps its own material colors.
    /// </summary>
    [SerializeField] bool _tailIsBodyColor = false;

    int _setTailIndex = 0;
    /// <summary>
    /// Uses the same wrap over _tailDisplays, which Awake fills.
    /// </summary>
    public int _SetTailIndex {
        set {
            if (value < 0) {
                value = _tailDisplays.Length - 1;
            }
            if (value >= _tailDisplays.Length) {
                value = 0;
            }
            _setTailIndex = value;
        }
        get {
            return _setTailIndex;
        }
    }
    #endregion
    #region Default Unity Callbacks: // ----------------------------------------------------------
    private void Awake()
    {
        // Passing true includes inactive children, which matters because the Set methods
        // deactivate every unselected variant. The array order follows the hierarchy, and that
        // order is what the index properties select into.
        _earDisplays = _earDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _hairStyles = _hairStyleDisplayContainer.GetComponentsInChildren<MeshRenderer>(true);
        _tailDisplays = _tailDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _miscDisplays = _miscDisplayContainer.GetComponentsInChildren<MeshRenderer>(true);

        // Stores the first Animator found on this object or its children in the public
        // _raceAnimator field.
        _raceAnimator = GetComponentInChildren<Animator>();
    }
    private void Update()
    {
        // Runs blink, alternate idle and expression in that order every frame. The expression step
        // also advances the timers that revert temporary eye and mouth states.
        Handle_CharacterBlinkEffect();
        Handle_CharacterAltIdle();
        Handle_CharacterExpression();
        _baseBoobMesh.enabled = _displayBoobs;
    }
    #endregion
    #region PlayerModel Functions: // -------------------------------------------------------------
    /// <summary>
    /// Writes the eye texture into face material slot 0 and the mouth texture into slot 1, choosing
    /// the variant from the current condition and the selected eye or mouth set. For example, after
    /// Set_EyeCondition(EyeCondition.Happy, 2f), the elapsed buffer grows by Time.deltaTime each
    /// frame until it reaches 2, and then the eyes return to Center. The Center texture shows one
    /// frame later, because the texture is assigned before the check.
    /// </summary>
    void Handle_CharacterExpression()
    {
        Material[] _currentMaterials = _faceMesh.materials;
        switch (_currentEyeCondition)
        {
            case (EyeCondition.Center):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._center;
                break;
            case (EyeCondition.Up):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._up;
                break;
            case (EyeCondition.Down):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._down;
                break;
            case (EyeCondition.Left):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._left;
                break;
            case (EyeCondition.Right):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._right;
                break;
            case (EyeCondition.Hurt):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._hurt;
                break;
            case (EyeCondition.Happy):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._happy;
                break;
            case (EyeCondition.Pissed):
                _currentMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._pissed;
                break;

        }
        switch (_currentMouthCondition)
        {
            case (MouthCondition.Closed):
                _currentMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._closed;
                break;
            case (MouthCondition.Open):
                _currentMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._open;
                break;
            case (MouthCondition.Hurt):
                _currentMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._hurt;
                break;
            case (MouthCondition.Happy):
                _currentMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._happy;
                break;
            case (MouthCondition.Pissed):
                _currentMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._pissed;
                break;
        }
        // Elapsed time stops growing once it reaches the duration, and it never advances for an
        // infinite condition.
        if (_currentEyeConditionBuffer < _eyeConditionBuffer && _eyeConditionIsInfinite == false)
        {
            _currentEyeConditionBuffer += Time.deltaTime;
        }
        if (_currentMouthConditionBuffer < _mouthConditionBuffer && _mouthConditionIsInfinite == false)
        {
            _currentMouthConditionBuffer += Time.deltaTime;
        }
        // Only a condition other than the default is reverted; for a zero-duration condition, the
        // infinite flag keeps this from firing.
        if (_eyeConditionIsInfinite == false && _currentEyeConditionBuffer >= _eyeConditionBuffer && _currentEyeCondition != EyeCondition.Center)
        {
            _currentEyeCondition = EyeCondition.Center;
        }
        if (_mouthConditionIsInfinite == false && _currentMouthConditionBuffer >= _mouthConditionBuffer && _currentMouthCondition != MouthCondition.Closed)
        {
            _currentMouthCondition = MouthCondition.Closed;
        }
    }
    /// <summary>
    /// Handle_CharacterBlinkEffect schedules this through Invoke.
    /// </summary>
    void ResetRestBlink()
    {
        _restBlink = false;
    }
    void Handle_CharacterBlinkEffect()
    {
        if (_restBlink == false)
        {
            // Integer Range(0, 1200) excludes 1200, so 50 of the 1200 values (1150 to 1199) start
            // a blink. That is a 1 in 24 chance per frame while no blink is resting. The next
            // blink waits 0.10 to 4.85 seconds.
            int _rand = UnityEngine.Random.Range(0, 1200);
            if (_rand >= 1150)
            {
                _faceMesh.SetBlendShapeWeight(0, 100f);
                Invoke("ResetRestBlink", UnityEngine.Random.Range(0.10f, 4.85f));
                _restBlink = true;
            }
        }
        // Each frame eases face blend shape 0 from its snapped 100 toward 0 by 9.5 × deltaTime of
        // the remaining weight, which is about 15% per frame at 60 fps.
        _faceMesh.SetBlendShapeWeight(0, Mathf.Lerp(_faceMesh.GetBlendShapeWeight(0), 0f, 9.50f * Time.deltaTime));
    }
    /// <summary>
    /// Handle_CharacterAltIdle schedules this through Invoke after the alternate idle plays.
    /// </summary>
    void ResetIdleAlt()
    {
        _isIdleAnim = true;
    }
    /// <summary>
    /// Under a PlayerVisual, the alternate idle is skipped for the local player unless
    /// Player._mainPlayer's action is Idle, and for any player whose PlayerCombat reports an air
    /// attack. Otherwise, when not on cooldown, the same 1 in 24 per-frame roll cross-fades layer 0
    /// to "Idle_02" over 0.12 seconds. It then blocks further tries for 6.85 to 20.25 seconds.
    /// </summary>
    void Handle_CharacterAltIdle()
    {
        if (GetComponentInParent<PlayerVisual>())
        {
            PlayerVisual _lookupVisual = GetComponentInParent<PlayerVisual>();
            if (_lookupVisual.isLocalPlayer && Player._mainPlayer._currentPlayerAction != PlayerAction.Idle)
            {
                return;
            }
            PlayerCombat _playerCombat = GetComponentInParent<PlayerCombat>();
            if (_playerCombat._isAirAttacked)
            {
                return;
            }
        }
        if (_isIdleAnim == false)
        {
            return;
        }
        int _rand = UnityEngine.Random.Range(0, 1200);
        if (_rand >= 1150)
        {
            // A winning roll that lands while the animator's _inMovement is set is dropped without
            // starting the cooldown, so the next frame rolls again.
            if (GetComponentInChildren<Animator>().GetBool("_inMovement"))
            {
                return;
            }
            GetComponentInChildren<Animator>().CrossFade("Idle_02", 0.12f, 0);
            _isIdleAnim = false;
            Invoke("ResetIdleAlt", UnityEngine.Random.Range(6.85f, 20.25f));
        }
    }

    /// <summary>
    /// Update never calls this, so indices, profile and weights take effect only when it is called.
    /// SkinColorSet must run first, because BoobSet, EarSet, HairSet and TailSet read hue,
    /// brightness, contrast and saturation back from _baseBodyMesh.material.
    /// </summary>
    public void Apply_CharacterDisplay()
    {
        SkinColorSet();
        HeadTypeSet();
        BoobSet();
        EarSet();
        HairSet();
        MiscSet();
        TailSet();
        AssSet(_bottomWeight);
        BellySet(_bellyWeight);
    }

    /// <summary>
    /// The head, body and both leg slots get textures from the selected skin texture group, at slot
    /// indices given by the race asset; upper and lower leg share the leg texture. The color
    /// profile, which must be assigned, goes to every body material. The arm and feet then copy the
    /// four values from the body's first material.
    /// </summary>
    void SkinColorSet()
    {
        Material[] _currentMaterials = _baseBodyMesh.materials;
        _currentMaterials[_scriptablePlayerRace._headMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._headTexture;
        _currentMaterials[_scriptablePlayerRace._bodyMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
        _currentMaterials[_scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
        _currentMaterials[_scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
        _baseArmMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
        _baseFeetMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;

        foreach (Material _transferMaterial in _currentMaterials)
        {
            _transferMaterial.SetFloat(_HUE, _setSkinColorProfile._hue);
            _transferMaterial.SetFloat(_BRIGHTNESS, _setSkinColorProfile._brightness);
            _transferMaterial.SetFloat(_CONTRAST, _setSkinColorProfile._contrast);
            _transferMaterial.SetFloat(_SATURATION, _setSkinColorProfile._saturation);
        }
        // Writing the array back must come before the reads below, which take their values from
        // _baseBodyMesh.material.
        _baseBodyMesh.materials = _currentMaterials;
        _baseArmMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _baseArmMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _baseArmMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _baseArmMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        _baseFeetMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _baseFeetMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _baseFeetMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _baseFeetMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
    }

    /// <summary>
    /// Body blend shapes 0 to 3 take the belly, bottom, torso and muzzle weights. Face shape 1 also
    /// takes the muzzle weight so face and head change together, and the arm and boob meshes each
    /// take their shape 0.
    /// </summary>
    void HeadTypeSet()
    {
        if (_isCharacterCreationDisplay)
        {
            return;
        }
        _baseBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
        _baseBodyMesh.SetBlendShapeWeight(1, _bottomWeight);
        _baseBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
        _baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);
        _faceMesh.SetBlendShapeWeight(1, _muzzleWeight);
        _baseArmMesh.SetBlendShapeWeight(0, _armWeight);
        _baseBoobMesh.SetBlendShapeWeight(0, _boobWeight);
    }

    /// <summary>
    /// Returns early when boobs are hidden, so a hidden mesh keeps its previous texture and colors
    /// until it is shown and this is applied again.
    /// </summary>
    void BoobSet()
    {
        if (_displayBoobs == false)
        {
            return;
        }
        _baseBoobMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
        _baseBoobMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _baseBoobMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _baseBoobMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _baseBoobMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
    }

    /// <summary>
    /// Activates the parent object of the selected ear renderer and deactivates every other parent,
    /// so exactly one ear variant shows. The group's ear texture replaces the material texture only
    /// when one is set, but the body color values are always copied.
    /// </summary>
    void EarSet()
    {
        if (_earDisplays.Length == 0)
        {
            return;
        }
        for (int i = 0; i < _earDisplays.Length; i++)
        {
            if (i == _SetEarIndex)
            {
                _earDisplays[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                _earDisplays[i].transform.parent.gameObject.SetActive(false);
            }
        }
        SkinnedMeshRenderer _currentEar = _earDisplays[_setEarIndex];
        if (_currentEar == null)
        {
            return;
        }
        bool _textureExists = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture != null;
        if (_textureExists)
        {
            _currentEar.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture;
        }
        _currentEar.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _currentEar.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _currentEar.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _currentEar.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
    }

    /// <summary>
    /// The selected hair either copies all four body color values or, when _hairHueIsBodyHue is
    /// false, gets only _setHairStyleHue and keeps its own brightness, contrast and saturation.
    /// Then only that hair's own object stays active.
    /// </summary>
    void HairSet()
    {
        if (_hairStyles.Length == 0)
        {
            return;
        }
        MeshRenderer _currentHair = _hairStyles[_setHairIndex];
        if (_hairHueIsBodyHue)
        {
            _currentHair.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            _currentHair.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            _currentHair.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            _currentHair.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        }
        else
        {
            _currentHair.material.SetFloat(_HUE, _setHairStyleHue);
        }
        for (int i = 0; i < _hairStyles.Length; i++)
        {
            if (i == _SetHairIndex)
            {
                _hairStyles[i].gameObject.SetActive(true);
            }
            else
            {
                _hairStyles[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets only the hue of the selected misc display, then keeps that display's object active and
    /// deactivates the rest.
    /// </summary>
    void MiscSet()
    {
        if (_miscDisplays.Length == 0)
        {
            return;
        }
        MeshRenderer _currentMiscDisplay = _miscDisplays[_setMiscIndex];
        _currentMiscDisplay.material.SetFloat(_HUE, _setMiscHue);
        for (int i = 0; i < _miscDisplays.Length; i++)
        {
            if (i == _SetMiscIndex)
            {
                _miscDisplays[i].gameObject.SetActive(true);
            }
            else
            {
                _miscDisplays[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Like EarSet, toggles the renderers' parent objects so exactly one tail shows.
    /// </summary>
    void TailSet()
    {
        if (_tailDisplays.Length == 0)
        {
            return;
        }
        for (int i = 0; i < _tailDisplays.Length; i++)
        {
            if (i == _setTailIndex)
            {
                _tailDisplays[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                _tailDisplays[i].transform.parent.gameObject.SetActive(false);
            }
        }
        SkinnedMeshRenderer _currentDisplay = _tailDisplays[_setTailIndex];
        // The Texture converts to bool through Unity's object conversion, which is true when a
        // texture is assigned. A group without a tail texture leaves the current material texture
        // in place.
        bool _textureExists = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture;
        if (_textureExists)
        {
            _currentDisplay.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture;
        }
        if (_tailIsBodyColor)
        {
            _currentDisplay.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            _currentDisplay.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            _currentDisplay.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            _currentDisplay.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        }
    }

    /// <summary>
    /// Both bottom dynamic bones turn on at a weight of 45 or more: 50 enables them and 44.9
    /// disables them. Apply_CharacterDisplay passes _bottomWeight.
    /// </summary>
    void AssSet(float _weight)
    {
        if (_isCharacterCreationDisplay)
        {
            return;
        }
        _assDynamicBones[0].enabled = (_weight >= 45f);
        _assDynamicBones[1].enabled = (_weight >= 45f);
    }

    /// <summary>
    /// Uses the same 45 threshold for the single belly bone at index 0, and Apply_CharacterDisplay
    /// passes _bellyWeight.
    /// </summary>
    void BellySet(float _weight)
    {
        if (_isCharacterCreationDisplay)
        {
            return;
        }
        _bellyDynamicBone[0].enabled = (_weight >= 45f);
    }
    #endregion
    #region Public Functions: // ------------------------------------------------------------------
    /// <summary>
    /// Also clears both infinite flags, so later timed conditions revert normally; the duration
    /// buffers are left as they are.
    /// </summary>
    public void Reset_Expression()
    {
        _eyeConditionIsInfinite = false;
        _mouthConditionIsInfinite = false;
        _currentEyeCondition = EyeCondition.Center;
        _currentMouthCondition = MouthCondition.Closed;
    }
    /// <summary>
    /// A time of zero or less becomes 0 and marks the condition infinite, holding it until
    /// Reset_Expression or another call. A positive time restarts the countdown, and the eyes
    /// revert to Center once that many seconds have passed in Handle_CharacterExpression.
    /// </summary>
    public void Set_EyeCondition(EyeCondition _eyeCondition, float _time)
    {
        if(_time <= 0)
        {
            _time = 0f;
        }
        _eyeConditionIsInfinite = (_time <= 0f);
        _currentEyeCondition = _eyeCondition;
        _eyeConditionBuffer = _time;
        _currentEyeConditionBuffer = 0f;
    }
    /// <summary>
    /// Follows the same rules as Set_EyeCondition, but the mouth reverts to Closed.
    /// </summary>
    public void Set_MouthCondition(MouthCondition _mouthCondition, float _time)
    {
        if (_time <= 0)
        {
            _time = 0f;
        }
        _mouthConditionIsInfinite = (_time <= 0f);
        _currentMouthCondition = _mouthCondition;
        _mouthConditionBuffer = _time;
        _currentMouthConditionBuffer = 0f;
    }
    #endregion
}
