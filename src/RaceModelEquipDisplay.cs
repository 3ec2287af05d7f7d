/*
 * Shows a race model's equipped armor and weapons by retexturing and recoloring overlay meshes,
 * switching child renderer objects on and off, and driving animator layers. Apply_ArmorDisplay and
 * Remove_ArmorDisplay paint helm, chestpiece and leggings data onto materials through shared hue,
 * saturation, brightness and contrast shader properties. Apply_WeaponDisplay and
 * Remove_WeaponDisplay use the parent PlayerCombat's sheath state to pick the hand, hip or back
 * renderer that holds the weapon mesh. Awake gathers the child renderer arrays that the other
 * methods index. Start places the hip holster and registers weapon renderers, and Update reapplies
 * blend weights and animator states each frame from the sibling PlayerRaceModel.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Expects a PlayerRaceModel on the same GameObject, fetched in Awake; every display method reads
/// race data such as material slot indices and blend weights through it.
/// </summary>
public class RaceModelEquipDisplay : MonoBehaviour
{
    private PlayerRaceModel _pRM;

    [Header("Armor Overlay / Meshes")]
    public SkinnedMeshRenderer _armorBodyMesh = null;
    public SkinnedMeshRenderer _armorArmMesh = null;
    public SkinnedMeshRenderer _armorBoobMesh = null;
    public SkinnedMeshRenderer _armorFeetMesh = null;

    [Space]
    [SerializeField] private Texture _clearTexture = null;

    /// <summary>
    /// Filled in Awake from the container children, inactive ones included; chestpiece and leggings
    /// data pick entries by a 1-based index minus one.
    /// </summary>
    [HideInInspector] public SkinnedMeshRenderer[] _robeSkirtObjects;
    [HideInInspector] public SkinnedMeshRenderer[] _armCuffObjects;
    [HideInInspector] public SkinnedMeshRenderer[] _bootCuffObjects;

    //Helm Display
    [Header("Helm Display Rendering")]
    public EquipDisplayArray _helms = null;

    //Chestpiece Display
    [Header("Chestpiece Display Rendering")]
    [SerializeField] private Transform _robeSkirtObjectContainer = null;
    [SerializeField] private Transform _armCuffObjectContainer = null;
    /// <summary>
    /// Shared collar filter whose mesh is swapped for each chestpiece that carries a collar mesh.
    /// </summary>
    public MeshFilter _neckCollarMesh = null;
    /// <summary>
    /// Two pad filters: Apply_ArmorDisplay shows slot 0 for a Left display type and slot 1 for
    /// Right.
    /// </summary>
    public MeshFilter[] _shoulderPadRenders = new MeshFilter[2];
    /// <summary>
    /// Zero-based slot into _robeSkirtObjects that Update feeds blend weights to; for example a
    /// chestpiece _robeSkirtIndex of 3 sets it to 2. It starts at 0 and Update reads it before any
    /// chestpiece is applied, so the skirt array needs at least one renderer.
    /// </summary>
    [HideInInspector] public int _currentRobeMeshObjectIndex = 0;
    /// <summary>
    /// Zero-based arm cuff slot for Update's blend weight; chestpiece _armCuffIndex 1 sets it to 0,
    /// and the cuff array likewise needs at least one renderer.
    /// </summary>
    [HideInInspector] public int _currentArmCuffObjectIndex = 0;
    /// <summary>
    /// Set from the chestpiece's _lockBoobs; Update picks the animator state on layer 6 from it
    /// every frame, and Remove_ChestPieceDisplay clears it.
    /// </summary>
    private bool _usingBoobLockArmor = false;
    /// <summary>
    /// When true, Update tints the base body's upper-leg material to Color.clear every frame. Only
    /// a chestpiece with a robe skirt sets it, and Remove_ChestPieceDisplay resets it along with a
    /// white tint.
    /// </summary>
    private bool _cullUpperLegs = false;

    /// <summary>
    /// Last leggings applied. Remove_ChestPieceDisplay reapplies them so leg slots the chestpiece
    /// painted get the leggings back, and Remove_LeggingsDisplay clears it.
    /// </summary>
    private ScriptableArmor _cachedLegs;

    [Header("Legging Display Rendering")]
    [SerializeField] private Transform _bootCuffObjectContainer = null;
    /// <summary>
    /// Zero-based boot cuff slot for Update's blend weight, set from the leggings' _bootCuffIndex
    /// minus one.
    /// </summary>
    [HideInInspector] public int _currentBootCuffObjectIndex = 0;

    //Cape Display

    [Header("Cape Display Rendering")]
    public GameObject _capeContainer = null;

    [HeaderAttribute("Armor Dye Display")]
    [HideInInspector]public int _helmDyeIndex;
    [HideInInspector]public int _chestDyeIndex;
    [HideInInspector]public int _legsDyeIndex;
    [HideInInspector] public int _capeDyeIndex;
    /// <summary>
    /// Dye assets resolved from the indices above; an empty entry leaves a dyeable piece on the
    /// default dye colors.
    /// </summary>
    private ScriptableArmorDye _helmDye = null;
    private ScriptableArmorDye _chestDye = null;
    private ScriptableArmorDye _legsDye = null;
    private ScriptableArmorDye _capeDye = null;

    private void Awake()
    {
        // Passing true includes inactive children, so renderers hidden in the prefab still get
        // array slots; the hierarchy order sets the positions that the armor and weapon indices
        // count against.
        _robeSkirtObjects = _robeSkirtObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _armCuffObjects = _armCuffObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _bootCuffObjects = _bootCuffObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        _backWeaponRenders = _backWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
        _hipWeaponRenders = _hipWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
        _rightHandWeaponRenders = _rightHandWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
        _leftHandWeaponRenders = _leftHandWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);

        // Every weapon renderer starts active here; each stays visible until Apply_WeaponDisplay
        // or Remove_WeaponDisplay hides it.
        for (int i = 0; i < _backWeaponRenders.Length; i++)
        {
            _backWeaponRenders[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _hipWeaponRenders.Length; i++)
        {
            _hipWeaponRenders[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
        {
            _rightHandWeaponRenders[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
        {
            _leftHandWeaponRenders[i].gameObject.SetActive(true);
        }
        // Fetched at the end of Awake; Start, Update and all display methods dereference it, so a
        // PlayerRaceModel must sit on this same GameObject.
        _pRM = GetComponent<PlayerRaceModel>();
    }

    /// <summary>
    /// Weapon type of the last weapon passed to Apply_WeaponDisplay; it picks which hand, hip or
    /// back slot receives the mesh.
    /// </summary>
    [HideInInspector] public ScriptableWeaponType _scriptWeaponType = null;
    [Header("Weapon Mesh Display")]
    public Transform _backWeaponRenderContainer;
    public Transform _hipWeaponRenderContainer;
    /// <summary>
    /// Anchor points for the hip container, chosen once in Start from the bottom blend weight.
    /// </summary>
    public Transform _hipWeaponPos_skinny;
    public Transform _hipWeaponPos_medium;
    public Transform _hipWeaponPos_fat;
    public Transform _rightHandWeaponRenderContainer;
    public Transform _leftHandWeaponRenderContainer;
    [Space]
    public MeshRenderer[] _backWeaponRenders;
    public MeshRenderer[] _hipWeaponRenders;
    public MeshRenderer[] _rightHandWeaponRenders;
    public MeshRenderer[] _leftHandWeaponRenders;

    [Header("Shield Display")]
    public MeshRenderer _sheathedShieldRender;
    public MeshRenderer _unsheathedShieldRender;

    /// <summary>
    /// Runs after Awake has filled the renderer arrays, which Apply_WeaponMeshesToRenderModifier
    /// walks.
    /// </summary>
    private void Start()
    {
        Init_HipWeaponPositioning();
        Apply_WeaponMeshesToRenderModifier();
    }

    /// <summary>
    /// Reapplies the visual state every frame, so blend weight changes on PlayerRaceModel show on
    /// the armor without any extra call.
    /// </summary>
    private void Update()
    {
        Apply_EquipmentVisualDisplay();
    }

    private void Apply_EquipmentVisualDisplay()
    {
        // The boob overlay follows the race model's _displayBoobs flag each frame, whatever armor
        // is worn.
        _armorBoobMesh.enabled = _pRM._displayBoobs;

        // A CrossFade with zero duration on layer 6 snaps straight to the state, and this repeats
        // every frame. A chestpiece with _lockBoobs uses Boob_Armor; any other case uses Empty.
        if (_usingBoobLockArmor)
        {
            _pRM._raceAnimator.CrossFade("Boob_Armor", 0f, 6);
        }

        else
        {
            _pRM._raceAnimator.CrossFade("Empty", 0f, 6);
        }

        // Makes the base body's upper-leg material transparent under a robe whose chestpiece asks
        // for it; repeating this each frame keeps it in place.
        if (_cullUpperLegs)
        {
            Material[] t_raceBodyMaterials = _pRM._baseBodyMesh.materials;
            t_raceBodyMaterials[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
        }

        // The character-creation preview stops here, before weapon hiding and blend shape syncing.
        if (_pRM._isCharacterCreationDisplay)
        {
            return;
        }

        // While the parent Player is buffering, weapon renderers are hidden again every frame.
        if (GetComponentInParent<Player>())
        {
            if (GetComponentInParent<Player>()._bufferingStatus)
            {
                Remove_WeaponDisplay();
            }
        }

        // Copies body-shape weights onto the overlays so armor deforms with the body; armor body
        // shapes 0 to 3 take the belly, bottom, torso and muzzle weights.
        _armorArmMesh.SetBlendShapeWeight(0, _pRM._armWeight);
        _armorBodyMesh.SetBlendShapeWeight(0, _pRM._bellyWeight);
        _armorBodyMesh.SetBlendShapeWeight(1, _pRM._bottomWeight);
        _armorBodyMesh.SetBlendShapeWeight(2, _pRM._torsoWeight);
        _armorBodyMesh.SetBlendShapeWeight(3, _pRM._muzzleWeight);
        _armorBoobMesh.SetBlendShapeWeight(0, _pRM._boobWeight);
        // Only the current skirt, arm cuff and boot cuff slots get weights; skirt shape 0 takes
        // bottom weight and shape 1 belly weight.
        _robeSkirtObjects[_currentRobeMeshObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
        _robeSkirtObjects[_currentRobeMeshObjectIndex].SetBlendShapeWeight(1, _pRM._bellyWeight);
        _armCuffObjects[_currentArmCuffObjectIndex].SetBlendShapeWeight(0, _pRM._armWeight);
        _bootCuffObjects[_currentBootCuffObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
    }

    /// <summary>
    /// Paints one armor piece onto the overlays. A dyeable piece starts from GameManager's default
    /// dye, and a piece that cannot be dyed starts from its own color params. A selected slot dye
    /// then overrides the colors of a dyeable piece, and the final four values go to every material
    /// the piece touches. GetType matches only the exact types ScriptableHelm, ScriptableChestpiece
    /// and ScriptableLeggings, so a subclass matches no branch and only triggers FindRenders.
    /// </summary>
    public void Apply_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        var t_raceSO = _pRM._scriptablePlayerRace;

        // Each call resolves all four slot dyes from the current indices, so a changed dye index
        // takes effect on the next apply.
        _helmDye = GameManager._current._statLogics._armorDyes[_helmDyeIndex];
        _chestDye = GameManager._current._statLogics._armorDyes[_chestDyeIndex];
        _legsDye = GameManager._current._statLogics._armorDyes[_legsDyeIndex];
        _capeDye = GameManager._current._statLogics._armorDyes[_capeDyeIndex];

        // The material arrays are fetched once here and shared by every branch below.
        Material[] t_raceBodyMaterials = _armorBodyMesh.materials;
        Material[] t_raceFeetMaterials = _armorFeetMesh.materials;
        Material[] t_raceBoobMaterials = _armorBoobMesh.materials;

        float _hue;
        float _saturation;
        float _brightness;
        float _contrast;

        //First, fetch default dye.
        if (_scriptArmor._canDyeArmor)
        {
            _hue = GameManager._current._statLogics._defaultArmorDye._dyeParams._hue;
            _saturation = GameManager._current._statLogics._defaultArmorDye._dyeParams._saturation;
            _brightness = GameManager._current._statLogics._defaultArmorDye._dyeParams._brightness;
            _contrast = GameManager._current._statLogics._defaultArmorDye._dyeParams._contrast;
        }

        //If the armor is not meant to be dyed, use the pre-defined colors.
        else
        {
            _hue = _scriptArmor._colorAdjustParams._hue;
            _saturation = _scriptArmor._colorAdjustParams._saturation;
            _brightness = _scriptArmor._colorAdjustParams._brightness;
            _contrast = _scriptArmor._colorAdjustParams._contrast;
        }

        //Helm Stuff
        if (_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            ScriptableHelm t_scriptHelm = (ScriptableHelm)_scriptArmor;

            //if this armor CAN be dyed AND the player actually has a dye option selected from the GameManagers _armorDyes...
            if (_scriptArmor._canDyeArmor && _helmDye)
            {
                _hue = _helmDye._dyeParams._hue;
                _saturation = _helmDye._dyeParams._saturation;
                _brightness = _helmDye._dyeParams._brightness;
                _contrast = _helmDye._dyeParams._contrast;
            }

            // Only one helm model shows at a time: all are hidden, then the one at _helmIndex is
            // shown and recolored.
            foreach (GameObject _go in _helms._displayArray)
            {
                _go.SetActive(false);
            }

            _helms._displayArray[t_scriptHelm._helmIndex].SetActive(true);

            //fetch the proper meshrender.
            MeshRenderer _helmRender = _helms._displayArray[t_scriptHelm._helmIndex].GetComponent<MeshRenderer>();
            _helmRender.material.SetFloat(_HUE, _hue);
            _helmRender.material.SetFloat(_BRIGHTNESS, _brightness);
            _helmRender.material.SetFloat(_CONTRAST, _contrast);
            _helmRender.material.SetFloat(_SATURATION, _saturation);
        }

        //Chestpiece stuff
        if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            ScriptableChestpiece t_scriptChestpiece = (ScriptableChestpiece)_scriptArmor;

            //if this armor CAN be dyed AND the player actually has a dye option selected from the GameManagers _armorDyes...
            if (_scriptArmor._canDyeArmor && _chestDye)
            {
                _hue = _chestDye._dyeParams._hue;
                _saturation = _chestDye._dyeParams._saturation;
                _brightness = _chestDye._dyeParams._brightness;
                _contrast = _chestDye._dyeParams._contrast;
            }

            // Stored for Update, which switches the layer 6 animator state.
            _usingBoobLockArmor = t_scriptChestpiece._lockBoobs;

            // Boob dynamic bones 0 and 1 follow the chestpiece flag; removing the chestpiece turns
            // both back on.
            if (t_scriptChestpiece._disableJiggleBoobBones)
            {
                _pRM._boobDynamicBones[0].enabled = false;
                _pRM._boobDynamicBones[1].enabled = false;
            }
            else
            {
                _pRM._boobDynamicBones[0].enabled = true;
                _pRM._boobDynamicBones[1].enabled = true;
            }

            // The race decides which body slot is the torso, so one armor asset works across races
            // with different material layouts.
            t_raceBodyMaterials[t_raceSO._bodyMaterialIndex].mainTexture = _scriptArmor._armorTexture;
            t_raceBodyMaterials[t_raceSO._bodyMaterialIndex].SetFloat(_HUE, _hue);
            t_raceBodyMaterials[t_raceSO._bodyMaterialIndex].SetFloat(_SATURATION, _saturation);
            t_raceBodyMaterials[t_raceSO._bodyMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
            t_raceBodyMaterials[t_raceSO._bodyMaterialIndex].SetFloat(_CONTRAST, _contrast);

            t_raceBoobMaterials[0].mainTexture = _scriptArmor._armorTexture;
            t_raceBoobMaterials[0].SetFloat(_HUE, _hue);
            t_raceBoobMaterials[0].SetFloat(_SATURATION, _saturation);
            t_raceBoobMaterials[0].SetFloat(_BRIGHTNESS, _brightness);
            t_raceBoobMaterials[0].SetFloat(_CONTRAST, _contrast);

            // Arms are textured only if the chestpiece asks; otherwise the arm overlay keeps its
            // current texture and colors.
            if (t_scriptChestpiece._textureArms == true)
            {
                _armorArmMesh.material.mainTexture = _scriptArmor._armorTexture;
                _armorArmMesh.material.SetFloat(_HUE, _hue);
                _armorArmMesh.material.SetFloat(_SATURATION, _saturation);
                _armorArmMesh.material.SetFloat(_BRIGHTNESS, _brightness);
                _armorArmMesh.material.SetFloat(_CONTRAST, _contrast);
            }

            // A collar mesh on the chestpiece replaces the shared collar filter's mesh; without
            // one the collar object is hidden.
            if (t_scriptChestpiece._neckCollarMesh != null)
            {
                _neckCollarMesh.gameObject.SetActive(true);
                _neckCollarMesh.mesh = t_scriptChestpiece._neckCollarMesh;
            }

            else
            {
                _neckCollarMesh.gameObject.SetActive(false);
            }

            //0 = none, so start at 1.
            if (t_scriptChestpiece._robeSkirtIndex > 0)
            {
                _currentRobeMeshObjectIndex = t_scriptChestpiece._robeSkirtIndex - 1;
                _robeSkirtObjects[_currentRobeMeshObjectIndex].gameObject.SetActive(true);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_HUE, _hue);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_CONTRAST, _contrast);
                _cullUpperLegs = t_scriptChestpiece._cullUpperLegs;

                if (!_cullUpperLegs)
                {
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_HUE, _hue);
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_SATURATION, _saturation);
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_CONTRAST, _contrast);
                }
            }

            else
            {
                for (int i = 0; i < _robeSkirtObjects.Length; i++)
                {
                    _robeSkirtObjects[i].gameObject.SetActive(false);
                }
            }

            //0 = none, so start at 1.
            if (t_scriptChestpiece._armCuffIndex > 0)
            {
                _currentArmCuffObjectIndex = t_scriptChestpiece._armCuffIndex - 1;
                _armCuffObjects[_currentArmCuffObjectIndex].gameObject.SetActive(true);
                _armCuffObjects[_currentArmCuffObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_HUE, _hue);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_CONTRAST, _contrast);
            }

            else
            {
                for (int i = 0; i < _armCuffObjects.Length; i++)
                {
                    _armCuffObjects[i].gameObject.SetActive(false);
                }
            }

            // An unlisted display type falls to default and leaves both pads as they were.
            switch (t_scriptChestpiece._shoulderPadDisplayType)
            {
                case ScriptableChestpiece.ShoulderPadDisplayType.None:
                    _shoulderPadRenders[0].gameObject.SetActive(false);
                    _shoulderPadRenders[1].gameObject.SetActive(false);
                    break;

                case ScriptableChestpiece.ShoulderPadDisplayType.Both:
                    _shoulderPadRenders[0].gameObject.SetActive(true);
                    _shoulderPadRenders[1].gameObject.SetActive(true);
                    break;

                case ScriptableChestpiece.ShoulderPadDisplayType.Left:
                    _shoulderPadRenders[0].gameObject.SetActive(true);
                    _shoulderPadRenders[1].gameObject.SetActive(false);
                    break;

                case ScriptableChestpiece.ShoulderPadDisplayType.Right:
                    _shoulderPadRenders[0].gameObject.SetActive(false);
                    _shoulderPadRenders[1].gameObject.SetActive(true);
                    break;

                default:
                    break;
            }

            //Apply shoulderpad stuff.
            if (t_scriptChestpiece._shoulderpadMesh)
            {
                _shoulderPadRenders[0].mesh = t_scriptChestpiece._shoulderpadMesh;
                _shoulderPadRenders[1].mesh = t_scriptChestpiece._shoulderpadMesh;

                _shoulderPadRenders[0].GetComponent<MeshRenderer>().material.mainTexture = t_scriptChestpiece._shoulderpadTexture;
                _shoulderPadRenders[1].GetComponent<MeshRenderer>().material.mainTexture = t_scriptChestpiece._shoulderpadTexture;
            }
        }

        //Leggings Stuff
        if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            ScriptableLeggings t_scriptableLegs = (ScriptableLeggings)_scriptArmor;
            // Cached before painting, so a later chestpiece removal can repaint these leggings.
            _cachedLegs = _scriptArmor;

            //if this armor CAN be dyed AND the player actually has a dye option selected from the GameManagers _armorDyes...
            if (_scriptArmor._canDyeArmor && _legsDye)
            {
                _hue = _legsDye._dyeParams._hue;
                _saturation = _legsDye._dyeParams._saturation;
                _brightness = _legsDye._dyeParams._brightness;
                _contrast = _legsDye._dyeParams._contrast;
            }

            //If this legging set is able to have its main body texture set.
            if (!t_scriptableLegs._textureUpperLegOnly)
            {
                t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].SetFloat(_HUE, _hue);
                t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].SetFloat(_SATURATION, _saturation);
                t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
                t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].SetFloat(_CONTRAST, _contrast);
            }

            // Paints the upper-leg slot only if no skirt is active. With three hidden skirts, i=0
            // and i=1 pass, and i=2 is last and hidden, so the slot is painted. If skirt 1 is
            // active the loop breaks at i=1 and the chestpiece's upper legs stay. An empty skirt
            // array skips the loop and leaves the slot alone.
            for (int i = 0; i < _robeSkirtObjects.Length; i++)
            {
                //An active skirt keeps the chestpiece's upper legs.
                if (_robeSkirtObjects[i].gameObject.activeInHierarchy)
                {
                    break;
                }

                if (i == _robeSkirtObjects.Length - 1 && _robeSkirtObjects[i].gameObject.activeInHierarchy == false)
                {
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_HUE, _hue);
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_SATURATION, _saturation);
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, _brightness);
                    t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].SetFloat(_CONTRAST, _contrast);
                    break;
                }
            }

            //0 = none, so start at 1.
            if (t_scriptableLegs._bootCuffIndex > 0)
            {
                _currentBootCuffObjectIndex = t_scriptableLegs._bootCuffIndex - 1;
                _bootCuffObjects[_currentBootCuffObjectIndex].gameObject.SetActive(true);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_HUE, _hue);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_SATURATION, _saturation);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_BRIGHTNESS, _brightness);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_CONTRAST, _contrast);
            }

            else
            {
                for (int i = 0; i < _bootCuffObjects.Length; i++)
                {
                    _bootCuffObjects[i].gameObject.SetActive(false);
                }
            }

            // The feet overlay is painted through its first material only.
            if (t_scriptableLegs._textureFeet)
            {
                t_raceFeetMaterials[0].mainTexture = _scriptArmor._armorTexture;
                t_raceFeetMaterials[0].SetFloat(_HUE, _hue);
                t_raceFeetMaterials[0].SetFloat(_SATURATION, _saturation);
                t_raceFeetMaterials[0].SetFloat(_BRIGHTNESS, _brightness);
                t_raceFeetMaterials[0].SetFloat(_CONTRAST, _contrast);
            }
        }

        // Lets the sibling RenderModify rescan renderers after objects were toggled and materials
        // changed.
        GetComponent<RenderModify>().FindRenders();
    }

    /// <summary>
    /// Dispatches on the exact type, as Apply_ArmorDisplay does; armor of any other type is
    /// ignored.
    /// </summary>
    public void Remove_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        if (_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            Remove_HelmDisplay();
        }

        if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            Remove_ChestPieceDisplay();
        }

        if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            Remove_LeggingsDisplay();
        }
    }

    /// <summary>
    /// Hides every helm model without touching its material; the next apply recolors the chosen
    /// helm anyway.
    /// </summary>
    public void Remove_HelmDisplay()
    {
        foreach (GameObject _go in _helms._displayArray)
        {
            _go.SetActive(false);
        }
    }

    /// <summary>
    /// Strips the chestpiece back to clear textures on the torso, arm and boob overlays and hides
    /// its extra objects. Skirts are hidden before the cached leggings are reapplied, so that call
    /// finds no active skirt and repaints the upper-leg slot with the leggings. With no cached
    /// leggings, both leg slots are cleared instead.
    /// </summary>
    public void Remove_ChestPieceDisplay()
    {
        Material[] t_raceBodyMaterials = _armorBodyMesh.materials;
        Material[] t_raceBoobMaterials = _armorBoobMesh.materials;
        ScriptablePlayerRace t_raceSO = _pRM._scriptablePlayerRace;

        t_raceBodyMaterials[t_raceSO._bodyMaterialIndex].mainTexture = _clearTexture;
        _armorArmMesh.material.mainTexture = _clearTexture;
        t_raceBoobMaterials[0].mainTexture = _clearTexture;

        for (int i = 0; i < _robeSkirtObjects.Length; i++)
        {
            _robeSkirtObjects[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _armCuffObjects.Length; i++)
        {
            _armCuffObjects[i].gameObject.SetActive(false);
        }

        // Undoes the per-frame upper-leg cull that Update applies and restores a white tint on the
        // base body's upper-leg material.
        _cullUpperLegs = false;
        Material[] t_raceBodyMats = _pRM._baseBodyMesh.materials;
        t_raceBodyMats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);

        _neckCollarMesh.gameObject.SetActive(false);
        _shoulderPadRenders[0].gameObject.SetActive(false);
        _shoulderPadRenders[1].gameObject.SetActive(false);

        // Reapplying the leggings also reruns RenderModify.FindRenders through Apply_ArmorDisplay.
        if (_cachedLegs)
        {
            Apply_ArmorDisplay(_cachedLegs);
        }

        else
        {
            t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].mainTexture = _clearTexture;
            t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].mainTexture = _clearTexture;
        }

        // Boob lock and jiggle bones return to their unarmored state; Update switches to the Empty
        // state on the next frame.
        _usingBoobLockArmor = false;
        _pRM._boobDynamicBones[0].enabled = true;
        _pRM._boobDynamicBones[1].enabled = true;
    }

    /// <summary>
    /// Clears the leggings: lower legs and feet get the clear texture, and boot cuffs are hidden.
    /// The upper-leg slot is cleared only when no skirt is active, using the same scan as
    /// Apply_ArmorDisplay, so a robe chestpiece keeps its thighs. _cachedLegs is dropped so a later
    /// chestpiece removal does not bring these leggings back.
    /// </summary>
    public void Remove_LeggingsDisplay()
    {
        Material[] t_raceBodyMaterials = _armorBodyMesh.materials;
        Material[] t_raceFeetMaterials = _armorFeetMesh.materials;
        ScriptablePlayerRace t_raceSO = _pRM._scriptablePlayerRace;

        t_raceBodyMaterials[t_raceSO._lowerLegMaterialIndex].mainTexture = _clearTexture;

        for (int i = 0; i < _robeSkirtObjects.Length; i++)
        {
            //An active skirt keeps the chestpiece's upper legs.
            if (_robeSkirtObjects[i].gameObject.activeInHierarchy)
            {
                break;
            }

            if (i >= _robeSkirtObjects.Length - 1 && _robeSkirtObjects[i].gameObject.activeInHierarchy == false)
            {
                t_raceBodyMaterials[t_raceSO._upperLegMaterialIndex].mainTexture = _clearTexture;
                break;
            }
        }

        for (int i = 0; i < _bootCuffObjects.Length; i++)
        {
            _bootCuffObjects[i].gameObject.SetActive(false);
        }

        t_raceFeetMaterials[0].mainTexture = _clearTexture;
        _cachedLegs = null;
    }
    
    /// <summary>
    /// Adds every hand, back and hip weapon renderer plus both shield renderers to the parent
    /// RenderModify's _dynamicObjRenders. It relies on Awake having filled the arrays and on a
    /// RenderModify on this object or a parent.
    /// </summary>
    private void Apply_WeaponMeshesToRenderModifier()
    {
        RenderModify _rMod = GetComponentInParent<RenderModify>();

        foreach (MeshRenderer _re in _rightHandWeaponRenders)
        {
            _rMod._dynamicObjRenders.Add(_re);
        }

        foreach (MeshRenderer _re in _leftHandWeaponRenders)
        {
            _rMod._dynamicObjRenders.Add(_re);
        }

        foreach (MeshRenderer _re in _backWeaponRenders)
        {
            _rMod._dynamicObjRenders.Add(_re);
        }

        foreach (MeshRenderer _re in _hipWeaponRenders)
        {
            _rMod._dynamicObjRenders.Add(_re);
        }

        _rMod._dynamicObjRenders.Add(_sheathedShieldRender);
        _rMod._dynamicObjRenders.Add(_unsheathedShieldRender);
    }

    /// <summary>
    /// Places the hip holster from the bottom blend weight in three ranges: -20 or below is skinny,
    /// above -20 and below 90 is medium, and 90 or more is fat. A weight of 50 picks the medium
    /// anchor. This runs only in Start, so later weight changes do not move the holster.
    /// </summary>
    private void Init_HipWeaponPositioning()
    {
        if (_pRM._bottomWeight <= -20)
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_skinny.position;
        }

        if (_pRM._bottomWeight > -20 && _pRM._bottomWeight < 90)
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_medium.position;
        }

        if (_pRM._bottomWeight >= 90)
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_fat.position;
        }
    }

    /// <summary>
    /// Shows a weapon mesh in the matching slot. It records the weapon type and clears slots
    /// through Remove_WeaponDisplay. With a PlayerCombat above, an unsheathed weapon goes to a hand
    /// renderer and a sheathed one to the hip or back renderer. With no PlayerCombat, the hand
    /// renderer is always used. A null weapon returns at once and changes nothing.
    /// </summary>
    public void Apply_WeaponDisplay(ScriptableWeapon _scriptWeapon)
    {
        if (!_scriptWeapon)
        {
            return;
        }

        _scriptWeaponType = _scriptWeapon.weaponType;
        // Remove_WeaponDisplay keeps the slot chosen by PlayerCombat's current weapon type and
        // hides the rest; the slot used below is set active again afterwards.
        Remove_WeaponDisplay();

        if (_scriptWeapon.weaponMesh)
        {
            if (GetComponentInParent<PlayerCombat>())
            {
                PlayerCombat pc = GetComponentInParent<PlayerCombat>();
                if (pc._currentSheathCondition == WeaponSheathCondition.Unsheathed)
                {
                    MeleeWeaponTrail _mwt;
                    MeshFilter _unsheathedFilter;
                    Material _unsheathedMat;

                    // Right-hand types use _rightHandWeaponindex; every other type goes to the
                    // left hand at _leftHandWeaponIndex.
                    if (_scriptWeaponType._rightHandWeapon)
                    {
                        _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].gameObject.SetActive(true);
                        _mwt = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeleeWeaponTrail>();
                        _unsheathedFilter = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeshFilter>();
                        _unsheathedMat = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].material;
                    }

                    else
                    {
                        _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].gameObject.SetActive(true);
                        _mwt = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeleeWeaponTrail>();
                        _unsheathedFilter = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeshFilter>();
                        _unsheathedMat = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].material;
                    }

                    // A hand renderer may lack the trail component; colors are copied only when
                    // one is present.
                    if (_mwt)
                    {
                        _mwt._colors = _scriptWeapon.trailColors;
                    }
                    
                    _unsheathedFilter.mesh = _scriptWeapon.weaponMesh;
                    _unsheathedMat.mainTexture = _scriptWeapon.weaponTexture;
                    _unsheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
                    _unsheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
                    _unsheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
                    _unsheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);
                    // Jumps at once to the weapon type's sheathe-clip state on animator layer 2; a
                    // null handle becomes an empty state name.
                    _pRM._raceAnimator.CrossFade(_scriptWeapon.weaponType._weaponTypeSheatheClipHandle ?? "", 0f, 2);
                }

                if (pc._currentSheathCondition == WeaponSheathCondition.Sheathed)
                {
                    MeshFilter _sheathedFilter;
                    Material _sheathedMat;

                    // Sheathed weapons sit on the hip when the type says _heldOnHip and otherwise
                    // on the back; no animator state is played on this path.
                    if (_scriptWeaponType._heldOnHip)
                    {
                        _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].gameObject.SetActive(true);
                        _sheathedFilter = _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].GetComponent<MeshFilter>();
                        _sheathedMat = _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].material;
                    }

                    else
                    {
                        _backWeaponRenders[_scriptWeaponType._backWeaponIndex].gameObject.SetActive(true);
                        _sheathedFilter = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].GetComponent<MeshFilter>();
                        _sheathedMat = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].material;
                    }

                    _sheathedFilter.mesh = _scriptWeapon.weaponMesh;
                    _sheathedMat.mainTexture = _scriptWeapon.weaponTexture;
                    _sheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
                    _sheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
                    _sheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
                    _sheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);
                }
            }

            else
            {
                MeleeWeaponTrail _mwt;
                MeshFilter t_unsheathedFilter;
                Material t_unsheathedMat;

                if (_scriptWeaponType._rightHandWeapon)
                {
                    _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].gameObject.SetActive(true);
                    _mwt = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeleeWeaponTrail>();
                    t_unsheathedFilter = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeshFilter>();
                    t_unsheathedMat = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].material;
                }

                else
                {
                    _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].gameObject.SetActive(true);
                    _mwt = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeleeWeaponTrail>();
                    t_unsheathedFilter = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeshFilter>();
                    t_unsheathedMat = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].material;
                }

                if (_mwt)
                {
                    _mwt._colors = _scriptWeapon.trailColors;
                }
                
                t_unsheathedFilter.mesh = _scriptWeapon.weaponMesh;
                t_unsheathedMat.mainTexture = _scriptWeapon.weaponTexture;
                t_unsheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
                t_unsheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
                t_unsheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
                t_unsheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);
                _pRM._raceAnimator.CrossFade(_scriptWeapon.weaponType._weaponTypeSheatheClipHandle ?? "", 0f, 2);
            }
        }

        else
        {
            // A weapon without a mesh only logs an error; Remove_WeaponDisplay has already cleared
            // the slots above.
            Debug.LogError("Weapon Display Scriptable Weapon Object does not have a mesh.");
        }
    }

    /// <summary>
    /// Shader property IDs are looked up once and shared by every material write in this class.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Hides weapon renderers but keeps the one slot that PlayerCombat's current weapon type uses
    /// for its sheath state. Sheathed keeps the back or hip slot and hides both hands; unsheathed
    /// keeps the right or left hand slot and hides back and hip. With no equipped weapon or type,
    /// or no PlayerCombat above, every weapon renderer is hidden. A kept slot is left in its
    /// current state and not switched on.
    /// </summary>
    public void Remove_WeaponDisplay()
    {
        if (GetComponentInParent<PlayerCombat>())
        {
            PlayerCombat t_combat = GetComponentInParent<PlayerCombat>();

            if (t_combat._equippedWeapon && t_combat._currentScriptableWeaponType)
            {
                if (t_combat._currentSheathCondition == WeaponSheathCondition.Sheathed)
                {
                    // Example: sheathed on the back with _backWeaponIndex 1 hides back renders 0
                    // and 2 onward and every hip render, while render 1 keeps its current state.
                    if (!t_combat._currentScriptableWeaponType._heldOnHip)
                    {
                        for (int i = 0; i < _backWeaponRenders.Length; i++)
                        {
                            if (i != t_combat._currentScriptableWeaponType._backWeaponIndex)
                            {
                                _backWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }

                        for (int i = 0; i < _hipWeaponRenders.Length; i++)
                        {
                            _hipWeaponRenders[i].gameObject.SetActive(false);
                        }
                    }

                    else
                    {
                        for (int i = 0; i < _backWeaponRenders.Length; i++)
                        {
                            _backWeaponRenders[i].gameObject.SetActive(false);
                        }

                        for (int i = 0; i < _hipWeaponRenders.Length; i++)
                        {
                            if (i != t_combat._currentScriptableWeaponType._hipWeaponIndex)
                            {
                                _hipWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }
                    }

                    for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                    {
                        _rightHandWeaponRenders[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                    {
                        _leftHandWeaponRenders[i].gameObject.SetActive(false);
                    }
                }

                if (t_combat._currentSheathCondition == WeaponSheathCondition.Unsheathed)
                {
                    if (t_combat._currentScriptableWeaponType._rightHandWeapon)
                    {
                        for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                        {
                            if (i != t_combat._currentScriptableWeaponType._rightHandWeaponindex)
                            {
                                _rightHandWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }

                        for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                        {
                            _leftHandWeaponRenders[i].gameObject.SetActive(false);
                        }
                    }

                    else
                    {
                        for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                        {
                            if (i != t_combat._currentScriptableWeaponType._leftHandWeaponIndex)
                            {
                                _leftHandWeaponRenders[i].gameObject.SetActive(false);
                            }
                        }

                        for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                        {
                            _rightHandWeaponRenders[i].gameObject.SetActive(false);
                        }
                    }

                    for (int i = 0; i < _backWeaponRenders.Length; i++)
                    {
                        _backWeaponRenders[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < _hipWeaponRenders.Length; i++)
                    {
                        _hipWeaponRenders[i].gameObject.SetActive(false);
                    }
                }
            }

            else
            {
                for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                {
                    _rightHandWeaponRenders[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                {
                    _leftHandWeaponRenders[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < _backWeaponRenders.Length; i++)
                {
                    _backWeaponRenders[i].gameObject.SetActive(false);
                }

                for (int i = 0; i < _hipWeaponRenders.Length; i++)
                {
                    _hipWeaponRenders[i].gameObject.SetActive(false);
                }
            }
        }

        else
        {
            for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
            {
                _rightHandWeaponRenders[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
            {
                _leftHandWeaponRenders[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < _backWeaponRenders.Length; i++)
            {
                _backWeaponRenders[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < _hipWeaponRenders.Length; i++)
            {
                _hipWeaponRenders[i].gameObject.SetActive(false);
            }
        }
    }
}
