/*
 * Drives the character-creation screen: the player picks a race, shapes the model with sliders and
 * stepper buttons, rolls four base stats, and commits the result to the current character file.
 * Each frame, Update copies the slider values onto the active race model, its equipment meshes and
 * dynamic bones through Handle_CharacterCreationDisplay, so the model always reflects the sliders.
 * UI callbacks only change slider values, indices or the profile's boob flag, and the frame loop
 * renders them. SelectRace resets and re-randomizes everything for a new race. CreateCharacter
 * reads the same sliders and indices into the profile, saves it, and returns to character select.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CharacterCreationManager : MonoBehaviour {
    /// <summary>
    /// Owns the race picker, per-race preview models and all customization controls, keeping slider
    /// state in the UI elements themselves rather than in separate fields.
    /// </summary>
    public CharacterSelectManager _charSelectManager;

    [Header("Character Creation Manager")]
    public ScriptablePlayerRace[] _scriptablePlayerRaces = new ScriptablePlayerRace[5];
    public PlayerRaceModel[] _raceDisplayModels = new PlayerRaceModel[5];
    /// <summary>
    /// Set by SelectRace and re-resolved every frame in Handle_CharacterCreationDisplay, so it
    /// follows _currentRaceSelected even before any race is clicked.
    /// </summary>
    private PlayerRaceModel _currentRaceModel = null;

    /// <summary>
    /// Equipment display component of _currentRaceModel; reassigned whenever the model is.
    /// </summary>
    private RaceModelEquipDisplay _eD = null;

    [SerializeField] private Button _createCharacterButton = null;

    [SerializeField] private Text _raceDescriptionHeader = null;
    [SerializeField] private Text _raceDescriptorField = null;

    /// <summary>
    /// Serialized, so the race shown first comes from the inspector; Update indexes races, icons
    /// and models with it without a bounds check.
    /// </summary>
    [SerializeField] private int _currentRaceSelected = 0;

    public ParticleSystem _characterRefreshEffect = null;
    public AudioSource _characterRefreshSound = null;

    [SerializeField] private InputField _characterNameInputField = null;

    [SerializeField] private Image[] _raceIcons = new Image[5];

    [Header("Customization Tabs")] [SerializeField]
    private MenuElement[] _customizationTabs = new MenuElement[4];

    /// <summary>
    /// Only the tab at this index is enabled by Update; the others are disabled every frame.
    /// </summary>
    [SerializeField] private int _currentCustomizationTab = 0;

    [Header("Color Customization")] [SerializeField]
    private Slider _hueSlider = null;

    [SerializeField] private Slider _brightnessSlider = null;
    [SerializeField] private Slider _contrastSlider = null;
    [SerializeField] private Slider _saturationSlider = null;
    [SerializeField] private Slider _hairHueSlider = null;
    [SerializeField] private Slider _miscHueSlider = null;

    [Header("Body Customization")] [SerializeField]
    private Slider _headSlider_headWidth = null;

    [SerializeField] private Slider _headSlider_muzzle = null;
    [SerializeField] private Slider _bodySlider_height = null;
    [SerializeField] private Slider _bodySlider_width = null;
    [SerializeField] private Slider _bodySlider_torsoWidth = null;
    [SerializeField] private Slider _bodySlider_armWidth = null;
    [SerializeField] private Slider _bodySlider_boobSize = null;
    [SerializeField] private Slider _bodySlider_bellySize = null;
    [SerializeField] private Slider _bodySlider_bottomWidth = null;
    [SerializeField] private Image _boobIcon = null;

    [Header("Audio")] [SerializeField] private Slider _voicePitchSlider = null;
    [SerializeField] private AudioSource _aSrcCharacterVoice = null;

    [Header("Trait Customization")] [SerializeField]
    private Text _attackStatCounter = null;

    [SerializeField] private Text _defenseStatCounter = null;
    [SerializeField] private Text _magicAttackStatCounter = null;
    [SerializeField] private Text _rangedAttackStatCounter = null;

    /// <summary>
    /// Base stats shown in the counters and written to the profile by CreateCharacter; each ends up
    /// in 1..5 because the int Random.Range excludes its upper bound.
    /// </summary>
    private int _setBaseAttackStat = 0;
    private int _setBaseDefenseStat = 0;
    private int _setBaseMagicAttackStat = 0;
    private int _setBaseRangedAttackStat = 0;

    [SerializeField] private Button _statRollButton = null;

    /// <summary>
    /// Empty until Apply_ArmorDyeValue loads the game's dye list, so the wrapping setter below has
    /// a real length only after that call.
    /// </summary>
    private ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[0];

    private int _setArmorDyeIndex = 0;
    /// <summary>
    /// Wraps by one step only: length 4, index 3 plus 1 gives 4, which becomes 0; index 0 minus 1
    /// gives -1, which becomes 3. A larger jump past the end resets to 0 rather than wrapping
    /// modulo, and wrapping needs a non-empty array.
    /// </summary>
    public int _SetArmorDyeIndex {
        get => _setArmorDyeIndex;
        set {
            if (value < 0) value = _armorDyes.Length - 1;
            if (value >= _armorDyes.Length) value = 0;
            _setArmorDyeIndex = value;
        }
    }
    
    private int _setWeaponIndex = 0;
    /// <summary>
    /// Same one-step wrap as the dye index, measured against the starting weapons of the displayed
    /// model's race, so _currentRaceModel must be set before this is written.
    /// </summary>
    public int _SetWeaponIndex {
        get => _setWeaponIndex;
        set {
            if (value < 0) value = _currentRaceModel._scriptablePlayerRace._startingWeapons.Length - 1;
            if (value >= _currentRaceModel._scriptablePlayerRace._startingWeapons.Length) value = 0;
            _setWeaponIndex = value;
        }
    }

    private int _setChestpieceIndex = 0;
    /// <summary>
    /// Wraps within the current race's starting chestpieces; a null entry in that array means no
    /// chestpiece.
    /// </summary>
    public int _SetChestpieceIndex {
        get => _setChestpieceIndex;
        set {
            if (value < 0) value = _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length - 1;
            if (value >= _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length) value = 0;
            _setChestpieceIndex = value;
        }
    }

    private int _setLeggingsIndex = 0;
    /// <summary>
    /// Wraps within the current race's starting leggings; a null entry means no leggings.
    /// </summary>
    public int _SetLeggingsIndex {
        get => _setLeggingsIndex;
        set {
            if (value < 0) value = _currentRaceModel._scriptablePlayerRace._startingLeggings.Length - 1;
            if (value >= _currentRaceModel._scriptablePlayerRace._startingLeggings.Length) value = 0;
            _setLeggingsIndex = value;
        }
    }

    // Shader properties
    static readonly int _HUE        = Shader.PropertyToID("_Hue");
    /// <summary>
    /// Property IDs are looked up once and cached for the class.
    /// </summary>
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST   = Shader.PropertyToID("_Contrast");
    static readonly int _TINT       = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// True for the 0.35 s roll window; while set, Update rerolls all four stats every frame and
    /// both the roll and create buttons are disabled.
    /// </summary>
    private bool _isRollingStats = false;

    // Update is called once per frame
    void Update() {
        // Race text, icon tint and tab enabling run before the menu-state check, so they stay
        // current even when the menu is in another state.
        _raceDescriptionHeader.text = $"{_scriptablePlayerRaces[_currentRaceSelected]._raceName}";
        _raceDescriptorField.text = $"{_scriptablePlayerRaces[_currentRaceSelected]._raceDescription}";

        for (int i = 0; i < _raceIcons.Length; i++) _raceIcons[i].color = Color.grey;
        _raceIcons[_currentRaceSelected].color = Color.white;

        for (int i = 0; i < _customizationTabs.Length; i++) _customizationTabs[i].isEnabled = false;
        _customizationTabs[_currentCustomizationTab].isEnabled = true;

        // Everything below, including pushing slider values to the model, runs only while the main
        // menu is in the character-creation state.
        if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation) return;

        if (_isRollingStats) {
            // Picking fresh values every frame during the roll window makes the counters flicker;
            // the value left when Stop_StatRoll fires is the one kept.
            _setBaseAttackStat = UnityEngine.Random.Range(1, 6);
            _setBaseDefenseStat = UnityEngine.Random.Range(1, 6);
            _setBaseMagicAttackStat = UnityEngine.Random.Range(1, 6);
            _setBaseRangedAttackStat = UnityEngine.Random.Range(1, 6);
        }

        // Each counter eases back from the 3.5x scale set by Roll_BaseStats to 1x at its own rate
        // (4.5 to 18.5 per second), so they settle one after another.
        _attackStatCounter.rectTransform.localScale =
            Vector2.Lerp(_attackStatCounter.rectTransform.localScale, Vector2.one, 4.5f * Time.deltaTime);
        _defenseStatCounter.rectTransform.localScale =
            Vector2.Lerp(_defenseStatCounter.rectTransform.localScale, Vector2.one, 6.5f * Time.deltaTime);
        _magicAttackStatCounter.rectTransform.localScale = Vector2.Lerp(
            _magicAttackStatCounter.rectTransform.localScale, Vector2.one, 11.5f * Time.deltaTime);
        _rangedAttackStatCounter.rectTransform.localScale = Vector2.Lerp(
            _rangedAttackStatCounter.rectTransform.localScale, Vector2.one, 18.5f * Time.deltaTime);

        _attackStatCounter.text = $"{_setBaseAttackStat}";
        _defenseStatCounter.text = $"{_setBaseDefenseStat}";
        _magicAttackStatCounter.text = $"{_setBaseMagicAttackStat}";
        _rangedAttackStatCounter.text = $"{_setBaseRangedAttackStat}";

        _statRollButton.interactable = !_isRollingStats;
        // Creation needs a name that isn't empty or whitespace and no roll in progress.
        _createCharacterButton.interactable =
            !string.IsNullOrWhiteSpace(_characterNameInputField.text) && !_isRollingStats;

        Handle_CharacterCreationDisplay();
    }

    public void ClearCharacterNameInputField() {
        _characterNameInputField.text = string.Empty;
    }

    public void RandomizeCharacterName() {
        ScriptablePlayerRace rSelected = _scriptablePlayerRaces[_currentRaceSelected];

        // Int Random.Range excludes the upper bound, so any default name can be picked; an empty
        // name list would make the index invalid.
        _characterNameInputField.text =
            $"{rSelected._raceDefaultNames[UnityEngine.Random.Range(0, rSelected._raceDefaultNames.Length)]}";
    }

    /// <summary>
    /// Switches to race _i, hides every other preview model, strips equipment and dyes from the new
    /// one, then rebuilds a fresh randomized character.
    /// </summary>
    public void SelectRace(int _i) {
        _currentRaceSelected = _i;

        for (int i = 0; i < _raceDisplayModels.Length; i++) _raceDisplayModels[i].gameObject.SetActive(false);
        _raceDisplayModels[_currentRaceSelected].gameObject.SetActive(true);

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];

        _eD = _currentRaceModel.GetComponent<RaceModelEquipDisplay>();
        _eD.Remove_HelmDisplay();
        _eD.Remove_ChestPieceDisplay();
        _eD.Remove_LeggingsDisplay();
        _eD.Remove_WeaponDisplay();

        _eD._helmDyeIndex = 0;
        _eD._chestDyeIndex = 0;
        _eD._legsDyeIndex = 0;
        _eD._capeDyeIndex = 0;

        _currentRaceModel.Reset_Expression();

        // Defaults run first so that sliders not randomized later (body width, belly) start from
        // known values for every race.
        DefaultAll();
        Randomize_HeadSettings();
        Roll_BaseStats();

        // Random.Range(0, 2) yields 0 or 1, giving an even choice between the two body presets.
        int randForGender = UnityEngine.Random.Range(0, 2);

        if (randForGender == 0) SelectBodyPreset_Female();
        else SelectBodyPreset_Male();

        // Writes the backing fields directly, skipping the wrapping setters, to return every
        // equipment choice to the first entry.
        _setArmorDyeIndex = 0;
        _setChestpieceIndex = 0;
        _setLeggingsIndex = 0;
        _setWeaponIndex = 0;

        // Tab 0 is not the equipment tab, so this also removes any chestpiece, leggings and weapon
        // display.
        SelectCustomizationTab(0);

        _characterRefreshEffect.Play();
        // Stop before Play restarts the sound from the start even if it is already playing.
        _characterRefreshSound.Stop();
        _characterRefreshSound.Play();
    }

    /// <summary>
    /// Unlike SelectRace, this keeps the current race and body preset and randomizes colours, head,
    /// body and stats on top.
    /// </summary>
    public void RandomizeAll() {
        Randomize_ColorSliders();
        Randomize_HeadSettings();
        Randomize_BodySliders();
        Roll_BaseStats();
    }

    public void Roll_BaseStats() {
        // A roll already running is not restarted, so repeated clicks cannot extend or stack the
        // window.
        if (_isRollingStats) return;

        _isRollingStats = true;

        _attackStatCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _defenseStatCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _magicAttackStatCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _rangedAttackStatCounter.rectTransform.localScale = Vector2.one * 3.5f;

        // Stop_StatRoll ends the roll after 0.35 s of per-frame rerolling in Update.
        Invoke(nameof(Stop_StatRoll), .35f);
    }

    void Stop_StatRoll() {
        _isRollingStats = false;

        // A roll of 5 in all four stats is replaced with the fixed spread 2, 5, 1, 1; any other
        // result is kept as rolled.
        if (_setBaseAttackStat == 5 && _setBaseDefenseStat == 5 && _setBaseMagicAttackStat == 5 &&
            _setBaseRangedAttackStat == 5) {
            _setBaseAttackStat = 2;
            _setBaseDefenseStat = 5;
            _setBaseMagicAttackStat = 1;
            _setBaseRangedAttackStat = 1;
        }
    }

    public void DefaultAll() {
        DefaultBodySliders();
        DefaultColorSliders();
    }

    /// <summary>
    /// Tab index 3 shows the chosen equipment; every other tab removes it and returns the hold
    /// animation to none.
    /// </summary>
    public void SelectCustomizationTab(int _i) {
        _currentCustomizationTab = _i;

        // The tab index is still stored before this early return, so Update highlights it even
        // when no race model is set.
        if (_currentRaceModel == null) return;

        if (_i == 3) {
            // Applying a zero step re-shows the pieces at the current indices without changing the
            // selection.
            Apply_ChestpieceValue(0);
            Apply_LeggingsValue(0);
            Apply_WeaponValue(0);
        }
        else {
            // Crossfades animator layer 2 to "Hold_None" over 0.1 s so the model stops holding the
            // weapon that is removed next.
            _currentRaceModel._raceAnimator.CrossFade("Hold_None", .1f, 2);
            _eD.Remove_ChestPieceDisplay();
            _eD.Remove_LeggingsDisplay();
            _eD.Remove_WeaponDisplay();
        }
    }

    public void SelectBodyPreset_Male() {
        // The boob flag lives on the saved appearance profile; Handle_CharacterCreationDisplay
        // copies it to the model every frame.
        PlayerAppearance_Profile appearanceProfile = ProfileDataManager._current._characterFile._appearanceProfile;

        // Pushes arm, torso and height to their maximum and bottom and breast size to their
        // minimum, whatever range the sliders have in the scene.
        _bodySlider_armWidth.value = _bodySlider_armWidth.maxValue;

        _bodySlider_torsoWidth.value = _bodySlider_torsoWidth.maxValue;
        _bodySlider_bottomWidth.value = _bodySlider_bottomWidth.minValue;
        _bodySlider_boobSize.value = _bodySlider_boobSize.minValue;
        _bodySlider_height.value = _bodySlider_height.maxValue;

        appearanceProfile._displayBoobs = false;
    }

    public void SelectBodyPreset_Female() {
        PlayerAppearance_Profile appearanceProfile = ProfileDataManager._current._characterFile._appearanceProfile;

        // Unlike the male preset, these are fixed numbers, not slider limits; a value outside a
        // slider's range is clamped by the slider.
        _bodySlider_armWidth.value = 0;

        _bodySlider_torsoWidth.value = 0;
        _bodySlider_bottomWidth.value = 35.5f;
        _bodySlider_boobSize.value = 12;
        _bodySlider_height.value = 1;

        appearanceProfile._displayBoobs = true;
    }

    public void Randomize_ColorSliders() {
        // The float Random.Range includes both limits, so any value in each slider's range can
        // come up.
        _hueSlider.value = UnityEngine.Random.Range(_hueSlider.minValue, _hueSlider.maxValue);
        _brightnessSlider.value = UnityEngine.Random.Range(_brightnessSlider.minValue, _brightnessSlider.maxValue);
        _contrastSlider.value = UnityEngine.Random.Range(_contrastSlider.minValue, _contrastSlider.maxValue);
        _saturationSlider.value = UnityEngine.Random.Range(_saturationSlider.minValue, _saturationSlider.maxValue);

        // The int Random.Range excludes the length, so the texture index stays within the race's
        // skin texture groups.
        _currentRaceModel._SetTextureIndex =
            UnityEngine.Random.Range(0, _currentRaceModel._scriptablePlayerRace._skinTextureGroups.Length);
    }

    public void DefaultColorSliders() {
        // Resets hue, contrast and saturation to 1 and brightness to 0, along with the first skin
        // texture.
        _hueSlider.value = 1;
        _brightnessSlider.value = 0;
        _contrastSlider.value = 1;
        _saturationSlider.value = 1;

        _currentRaceModel._SetTextureIndex = 0;
    }

    public void Randomize_BodySliders() {
        _bodySlider_height.value = UnityEngine.Random.Range(_bodySlider_height.minValue, _bodySlider_height.maxValue);
        _bodySlider_width.value = UnityEngine.Random.Range(_bodySlider_width.minValue, _bodySlider_width.maxValue);
        _bodySlider_torsoWidth.value =
            UnityEngine.Random.Range(_bodySlider_torsoWidth.minValue, _bodySlider_torsoWidth.maxValue);
        _bodySlider_armWidth.value =
            UnityEngine.Random.Range(_bodySlider_armWidth.minValue, _bodySlider_armWidth.maxValue);
        _bodySlider_boobSize.value =
            UnityEngine.Random.Range(_bodySlider_boobSize.minValue, _bodySlider_boobSize.maxValue);
        _bodySlider_bellySize.value =
            UnityEngine.Random.Range(_bodySlider_bellySize.minValue, _bodySlider_bellySize.maxValue);
        _bodySlider_bottomWidth.value =
            UnityEngine.Random.Range(_bodySlider_bottomWidth.minValue, _bodySlider_bottomWidth.maxValue);

        // Half the time this flips the current boob flag, so the shown state ends up random.
        int randToggledBoobs = UnityEngine.Random.Range(0, 2);
        if (randToggledBoobs == 0) ToggleBoobs();
    }

    public void DefaultBodySliders() {
        // Height and width go to 1, the neutral scale in Handle_CharacterCreationDisplay; the rest
        // go to 0 blend-shape weight.
        _bodySlider_height.value = 1;
        _bodySlider_width.value = 1;
        _bodySlider_torsoWidth.value = 0;
        _bodySlider_armWidth.value = 0;
        _bodySlider_boobSize.value = 0;
        _bodySlider_bellySize.value = 0;
        _bodySlider_bottomWidth.value = 0;
    }

    /// <summary>
    /// Sets the profile flag to the opposite of what the base boob mesh currently shows.
    /// </summary>
    public void ToggleBoobs() {
        PlayerAppearance_Profile appearanceProfile = ProfileDataManager._current._characterFile._appearanceProfile;

        if (_currentRaceModel._baseBoobMesh.enabled) appearanceProfile._displayBoobs = false;
        else appearanceProfile._displayBoobs = true;
    }

    public void BoobSurpriseEffect() {
        // Crossfades instantly on animator layer 5 and holds an open mouth and downward eyes for
        // 1.25 s.
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_boobSurprise", 0, 5);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 1.25f);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 1.25f);
    }

    public void OnBoobSliderHold() {
        // While held, the animator bool keeps the reaction pose, and a 0 duration sets the face
        // state with no timed release.
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBoob", true);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 0);
    }

    public void OnBoobSliderRelease() {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBoob", false);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Closed, 0);
        // Release closes the mouth and leaves the downward eyes for 1 s.
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 1);
    }

    public void BottomSurpriseEffect() {
        // Mirrors the boob reaction with a 0.1 s crossfade and eyes looking left.
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_bottomSurprise", .1f, 5);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 1.25f);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Left, 1.25f);
    }

    public void OnBottomSliderHold() {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBottom", true);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Left, 0);
    }

    public void OnBottomSliderRelease() {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBottom", false);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Closed, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Left, 1);
    }

    public void OnArmSliderHold() {
        // The arm reaction both crossfades to its pose and sets a bool that keeps it while the
        // slider is held.
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_armCheck", .2f, 5);
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingArm", true);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 0);
    }

    public void OnArmSliderRelease() {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingArm", false);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Closed, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Center, 1);
    }

    public void OnVoiceSliderRelease() {
        // Races with no voice clips skip the preview entirely.
        if (_currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length == 0) return;

        _aSrcCharacterVoice.Stop();
        // The slider value is used directly as the AudioSource pitch, so the preview matches the
        // pitch later stored as _voicePitch.
        _aSrcCharacterVoice.pitch = _voicePitchSlider.value;
        // Stop cuts off the previous preview, then a random clip plays at 0.65 volume while the
        // mouth opens for 0.45 s.
        _aSrcCharacterVoice.PlayOneShot(
            _currentRaceModel._scriptablePlayerRace._chatVoiceClips[UnityEngine.Random.Range(0,
                _currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length)], 0.65f);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0.45f);
    }

    public void Randomize_HeadSettings() {
        // Face and hair are randomized first, then head shape, voice pitch, ears and misc piece.
        Randomize_Face();
        Randomize_HairStyle();

        _headSlider_headWidth.value =
            UnityEngine.Random.Range(_headSlider_headWidth.minValue, _headSlider_headWidth.maxValue);
        _headSlider_muzzle.value = UnityEngine.Random.Range(_headSlider_muzzle.minValue, _headSlider_muzzle.maxValue);
        _voicePitchSlider.value = UnityEngine.Random.Range(_voicePitchSlider.minValue, _voicePitchSlider.maxValue);

        // Ear and misc indices are drawn from the model's own display arrays, not from the race
        // asset.
        _currentRaceModel._SetEarIndex = UnityEngine.Random.Range(0, _currentRaceModel._earDisplays.Length);
        _currentRaceModel._SetMiscIndex = UnityEngine.Random.Range(0, _currentRaceModel._miscDisplays.Length);
    }

    public void Apply_TextureValue(int _value) {
        // The step-button handlers below add a step (usually plus or minus one) to the model's
        // index properties, which handle any range checks.
        _currentRaceModel._SetTextureIndex += _value;
    }

    public void Apply_EarValue(int _value) {
        _currentRaceModel._SetEarIndex += _value;
    }

    public void Apply_EyeValue(int _value) {
        _currentRaceModel._SetEyeIndex += _value;
    }

    public void Apply_MouthValue(int _value) {
        _currentRaceModel._SetMouthIndex += _value;
    }

    public void Apply_HairValue(int _value) {
        _currentRaceModel._SetHairIndex += _value;
    }

    public void Apply_MiscValue(int _value) {
        _currentRaceModel._SetMiscIndex += _value;
    }

    public void Apply_TailValue(int _value) {
        _currentRaceModel._SetTailIndex += _value;
    }

    public void Randomize_HairStyle() {
        // The hairstyle is drawn from the model's own hairstyle list.
        _currentRaceModel._SetHairIndex = UnityEngine.Random.Range(0, _currentRaceModel._hairStyles.Length);
    }

    public void Randomize_Face() {
        // Eye and mouth counts come from the race asset, looked up by the selected race index
        // rather than through the model.
        _currentRaceModel._SetEyeIndex =
            UnityEngine.Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._eyeTextures.Length);
        _currentRaceModel._SetMouthIndex =
            UnityEngine.Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._mouthTextures.Length);

        // The expression reset shows the new eye and mouth textures at rest.
        _currentRaceModel.Reset_Expression();
    }

    public void Apply_WeaponValue(int _value) {
        // Steps through the wrapped weapon list; a null entry counts as no weapon and clears the
        // hold animation and the weapon display.
        _SetWeaponIndex += _value;

        if (_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex] != null)
            _eD.Apply_WeaponDisplay(_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex]);
        else {
            _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("Hold_None", .1f, 2);
            _eD.Remove_WeaponDisplay();
        }
    }

    public void Apply_ChestpieceValue(int _value) {
        // A null chestpiece entry removes the chestpiece display, so a race can offer going
        // without one.
        _SetChestpieceIndex += _value;

        if (_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex] != null)
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        else
            _eD.Remove_ChestPieceDisplay();
    }

    public void Apply_LeggingsValue(int _value) {
        _SetLeggingsIndex += _value;

        if (_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex] != null)
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
        else
            _eD.Remove_LeggingsDisplay();
    }

    public void Apply_ArmorDyeValue(int _value) {
        // The dye list is loaded before the index changes so the wrapping setter measures against
        // its real length.
        _armorDyes = GameManager._current._statLogics._armorDyes;

        _SetArmorDyeIndex += _value;

        // Chest and legs share one dye choice; helm and cape keep whatever SelectRace set them to.
        _eD._chestDyeIndex = _setArmorDyeIndex;
        _eD._legsDyeIndex = _setArmorDyeIndex;

        // Both armor pieces are re-applied so the new dye index shows up immediately.
        _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
    }

    /// <summary>
    /// Runs each frame in the creation state, mapping every slider onto bone scales, blend shapes
    /// and colour settings of the model and its armor meshes.
    /// </summary>
    void Handle_CharacterCreationDisplay() {
        PlayerAppearance_Profile appearanceProfile = ProfileDataManager._current._characterFile._appearanceProfile;

        // Re-resolving the model here keeps _currentRaceModel and _eD valid even if SelectRace was
        // never called.
        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _currentRaceModel.GetComponent<RaceModelEquipDisplay>();
        
        _currentRaceModel._isCharacterCreationDisplay = true;
        _currentRaceModel.Apply_CharacterDisplay();

        // Width drives X and height drives Y of the whole armature, so the sliders' neutral value
        // of 1 means original size.
        _currentRaceModel._armatureTransform.localScale = new Vector3(_bodySlider_width.value, _bodySlider_height.value, 1f);
        _currentRaceModel._displayBoobs = appearanceProfile._displayBoobs;

        _currentRaceModel._headBoneTransform.localScale = new Vector3(_headSlider_headWidth.value, 1, 1);

        // These lines read the body blend weights before this frame's values are written; the
        // assignments further down overwrite them from the sliders.
        _currentRaceModel._assDynamicBones[0].enabled =
            _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45;
        _currentRaceModel._assDynamicBones[1].enabled =
            _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45;

        _currentRaceModel._bellyDynamicBone[0].enabled =
            _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45;

        // The active robe skirt follows the bottom and belly sliders through its blend shapes 0
        // and 1.
        _eD._robeSkirtObjects[_eD._currentRobeMeshObjectIndex]
            .SetBlendShapeWeight(0, _bodySlider_bottomWidth.value);
        _eD._robeSkirtObjects[_eD._currentRobeMeshObjectIndex]
            .SetBlendShapeWeight(1, _bodySlider_bellySize.value);

        _currentRaceModel._faceMesh.SetBlendShapeWeight(1, _headSlider_muzzle.value);

        // Body blend shapes run 0 belly, 1 bottom, 2 torso, 3 muzzle; the armor body mesh below
        // uses the same order so armor fits the body.
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _bodySlider_torsoWidth.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);

        _eD._armorBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(2, _bodySlider_torsoWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);

        // Breast and arm weights go to both the base and armor meshes for the same reason.
        _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _bodySlider_boobSize.value);
        _eD._armorBoobMesh.SetBlendShapeWeight(0, _bodySlider_boobSize.value);

        _currentRaceModel._baseArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        _eD._armorArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);

        // The final dynamic-bone states come from these lines: jiggle is on only when the bottom
        // or belly slider is above 45.
        _currentRaceModel._assDynamicBones[0].enabled = _bodySlider_bottomWidth.value > 45;
        _currentRaceModel._assDynamicBones[1].enabled = _bodySlider_bottomWidth.value > 45;

        _currentRaceModel._bellyDynamicBone[0].enabled = _bodySlider_bellySize.value > 45;

        // Colour values are copied each frame, so the skin profile mirrors the sliders at all
        // times.
        _currentRaceModel._setSkinColorProfile._hue = _hueSlider.value;
        _currentRaceModel._setSkinColorProfile._brightness = _brightnessSlider.value;
        _currentRaceModel._setSkinColorProfile._contrast = _contrastSlider.value;
        _currentRaceModel._setSkinColorProfile._saturation = _saturationSlider.value;

        _currentRaceModel._setHairStyleHue = _hairHueSlider.value;
        _currentRaceModel._setMiscHue = _miscHueSlider.value;

        // With the boob flag off, the breast slider is locked and its handle greyed.
        _boobIcon.enabled = appearanceProfile._displayBoobs;
        _bodySlider_boobSize.interactable = appearanceProfile._displayBoobs;
        if (appearanceProfile._displayBoobs)
            _bodySlider_boobSize.handleRect.GetComponent<Image>().color = Color.white;
        else
            _bodySlider_boobSize.handleRect.GetComponent<Image>().color = Color.grey;

        // When the model's hair hue follows the body hue, the hair hue slider is locked and
        // greyed.
        _hairHueSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;

        if (!_currentRaceModel._hairHueIsBodyHue) _hairHueSlider.handleRect.GetComponent<Image>().color = Color.white;
        else _hairHueSlider.handleRect.GetComponent<Image>().color = Color.grey;
    }

    /// <summary>
    /// Copies the current choices into the loaded character file, builds the starting inventory and
    /// stats, saves, and goes back to character select.
    /// </summary>
    public void CreateCharacter() {
        PlayerAppearance_Profile appearanceProfile = ProfileDataManager._current._characterFile._appearanceProfile;
        // Equipment and consumable come from the displayed model's race asset, while the race tag
        // below comes from the selected entry in _scriptablePlayerRaces.
        ScriptablePlayerRace rSelected = _currentRaceModel._scriptablePlayerRace;

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _raceDisplayModels[_currentRaceSelected].GetComponent<RaceModelEquipDisplay>();

        appearanceProfile._setRaceTag = _scriptablePlayerRaces[_currentRaceSelected]._raceName;

        ProfileDataManager._current._characterFile._nickName = _characterNameInputField.text;
        // A new character starts at level 1 with no currency.
        ProfileDataManager._current._characterFile._currency = 0;
        ProfileDataManager._current._characterFile._statsProfile._currentLevel = 1;

        // Appearance indices are read from the model's own properties, the ones the step buttons
        // change.
        appearanceProfile._setEar = _currentRaceModel._SetEarIndex;
        appearanceProfile._setHairStyle = _currentRaceModel._SetHairIndex;
        appearanceProfile._setMisc = _currentRaceModel._SetMiscIndex;
        appearanceProfile._setEye = _currentRaceModel._SetEyeIndex;
        appearanceProfile._setMouth = _currentRaceModel._SetMouthIndex;
        appearanceProfile._setTail = _currentRaceModel._SetTailIndex;

        appearanceProfile._headWidth = _headSlider_headWidth.value;
        appearanceProfile._muzzleWeight = _headSlider_muzzle.value;

        appearanceProfile._heightWeight = _bodySlider_height.value;
        appearanceProfile._widthWeight = _bodySlider_width.value;
        appearanceProfile._torsoWeight = _bodySlider_torsoWidth.value;
        appearanceProfile._armWeight = _bodySlider_armWidth.value;
        appearanceProfile._bellyWeight = _bodySlider_bellySize.value;
        appearanceProfile._boobWeight = _bodySlider_boobSize.value;
        appearanceProfile._bottomWeight = _bodySlider_bottomWidth.value;
        appearanceProfile._voicePitch = _voicePitchSlider.value;

        appearanceProfile._setTexture = _currentRaceModel._SetTextureIndex;

        appearanceProfile._setSkinColorProfile._hue = _hueSlider.value;
        appearanceProfile._setSkinColorProfile._brightness = _brightnessSlider.value;
        appearanceProfile._setSkinColorProfile._contrast = _contrastSlider.value;
        appearanceProfile._setSkinColorProfile._saturation = _saturationSlider.value;

        appearanceProfile._hairStyleHue = _hairHueSlider.value;
        appearanceProfile._miscHue = _miscHueSlider.value;

        // Dye indices come from the equip display, where SelectRace and Apply_ArmorDyeValue store
        // them.
        appearanceProfile._helmDyeIndex = _eD._helmDyeIndex;
        appearanceProfile._chestDyeIndex = _eD._chestDyeIndex;
        appearanceProfile._legsDyeIndex = _eD._legsDyeIndex;
        appearanceProfile._capeDyeIndex = _eD._capeDyeIndex;

        // All four items are created up front; any the race does not supply stays a default
        // ItemData in its slot.
        ItemData consumable = new ItemData();
        ItemData chestPiece = new ItemData();
        ItemData leggings = new ItemData();
        ItemData weapon = new ItemData();

        if (rSelected._startingConsumable != null) {
            consumable._itemName = rSelected._startingConsumable._itemName;
            consumable._quantity = rSelected._startConsumableQuantity;
        }

        // Armor and weapon are taken from the selected indices and marked as equipped; the
        // consumable is not.
        if (rSelected._startingChestpieces[_setChestpieceIndex] != null) {
            chestPiece._itemName = rSelected._startingChestpieces[_setChestpieceIndex]._itemName;
            chestPiece._statStruct = rSelected._startingChestpieces[_setChestpieceIndex]._statArray;
            chestPiece._isEquipped = true;
        }

        if (rSelected._startingLeggings[_setLeggingsIndex] != null) {
            leggings._itemName = rSelected._startingLeggings[_setLeggingsIndex]._itemName;
            leggings._statStruct = rSelected._startingLeggings[_setLeggingsIndex]._statArray;
            leggings._isEquipped = true;
        }

        if (rSelected._startingWeapons[_setWeaponIndex] != null) {
            weapon._itemName = rSelected._startingWeapons[_setWeaponIndex]._itemName;
            weapon._statStruct = rSelected._startingWeapons[_setWeaponIndex]._statArray;
            weapon._isEquipped = true;
        }

        // The inventory always has these four entries, in this order.
        ItemData[] _inventory = {consumable, chestPiece, leggings, weapon};

        ProfileDataManager._current._characterFile._inventoryProfile = _inventory;

        // The base stats are the values left by the last roll.
        StatStruct baseStats = new StatStruct();
        baseStats._attack = _setBaseAttackStat;
        baseStats._defense = _setBaseDefenseStat;
        baseStats._magicAttack = _setBaseMagicAttackStat;
        baseStats._rangedAttack = _setBaseRangedAttackStat;

        ProfileDataManager._current._characterFile._statsProfile._baseStatStruct = baseStats;

        // The profile is saved before the name field is cleared and the menu switches away.
        ProfileDataManager._current.Save_ProfileData();

        ClearCharacterNameInputField();

        MainMenuManager._current.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
    }
}
