/*
 * Acts as a persistent singleton that, on Start, loads every item, creep, quest, condition, race,
 * combat element and skill asset from fixed Resources folders into lists, then answers name
 * lookups against those lists. The Locate methods depend on that cache, so they return null for
 * everything until Start has run. It also spawns networked item drops on the server and places
 * them in a given scene. It places pooled floating text near a networked object with a random
 * offset, and it exposes a static gravity value for other code.
 */
using Mirror;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; other code reaches the manager through this
    /// property.
    /// </summary>
    public static GameManager _current { get; private set; }

    public StatLogics _statLogics;
    public MapInstance _loadedHubScene;

    /// <summary>
    /// Keeps the first instance alive across scene loads; any later copy destroys its whole
    /// GameObject, so _current keeps pointing at the first one.
    /// </summary>
    private void Awake()
    {
        if (_current == null)
        {
            DontDestroyOnLoad(this);
            _current = this;
        }

        else Destroy(this.gameObject);
    }

    /// <summary>
    /// The cache is filled in Start rather than Awake, so lookups made from other scripts' Awake
    /// methods find empty lists and get null.
    /// </summary>
    private void Start() => Cache_ScriptableAssets();

    List<ScriptableItem> _cachedScriptableItems = new List<ScriptableItem>();
    List<ScriptableCreep> _cachedScriptableCreeps = new List<ScriptableCreep>();
    List<ScriptableQuest> _cachedScriptableQuests = new List<ScriptableQuest>();
    List<ScriptablePlayerRace> _cachedScriptableRaces = new List<ScriptablePlayerRace>();
    List<ScriptableCondition> _cachedScriptableConditions = new List<ScriptableCondition>();
    List<ScriptableCombatElement> _cachedScriptableCombatElements = new List<ScriptableCombatElement>();
    List<ScriptableSkill> _cachedScriptableSkills = new List<ScriptableSkill>();
    /// <summary>
    /// Clears every list before loading, so calling it again refills the cache instead of adding
    /// duplicates.
    /// </summary>
    private void Cache_ScriptableAssets()
    {
        _cachedScriptableCreeps.Clear();
        _cachedScriptableItems.Clear();
        _cachedScriptableQuests.Clear();
        _cachedScriptableConditions.Clear();
        _cachedScriptableRaces.Clear();
        _cachedScriptableCombatElements.Clear();
        _cachedScriptableSkills.Clear();

        ScriptableItem[] _itemPool = Resources.LoadAll<ScriptableItem>("_ITEM/");
        ScriptableCreep[] _creepPool = Resources.LoadAll<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/");
        ScriptableQuest[] _questPool = Resources.LoadAll<ScriptableQuest>("_QUEST/");
        ScriptableCondition[] _conditionPool = Resources.LoadAll<ScriptableCondition>("_CONDITION/");
        ScriptablePlayerRace[] _racePool = Resources.LoadAll<ScriptablePlayerRace>("_RACE/");
        ScriptableCombatElement[] _elementPool = Resources.LoadAll<ScriptableCombatElement>("_COMBATELEMENT/");
        ScriptableSkill[] _skillPool = Resources.LoadAll<ScriptableSkill>("_SKILL/");

        // Copies each loaded array into its list in load order. Lookups return the first entry
        // with a matching name, so this order decides which asset wins when two share a name.
        for (int i = 0; i < _itemPool.Length; i++) _cachedScriptableItems.Add(_itemPool[i]);
        for (int i = 0; i < _creepPool.Length; i++) _cachedScriptableCreeps.Add(_creepPool[i]);
        for (int i = 0; i < _questPool.Length; i++) _cachedScriptableQuests.Add(_questPool[i]);
        for (int i = 0; i < _conditionPool.Length; i++) _cachedScriptableConditions.Add(_conditionPool[i]);
        for (int i = 0; i < _racePool.Length; i++) _cachedScriptableRaces.Add(_racePool[i]);
        for (int i = 0; i < _elementPool.Length; i++) _cachedScriptableCombatElements.Add(_elementPool[i]);
        for (int i = 0; i < _skillPool.Length; i++) _cachedScriptableSkills.Add(_skillPool[i]);
    }

    /// <summary>
    /// Runs only where a server is active. The Mirror attribute skips the body on non-servers, and
    /// the NetworkServer.active check also returns early, so a client calling it gets no object.
    /// </summary>
    [ServerCallback]
    public void SpawnItemObject(ItemStruct _itemStruct, NetworkIdentity taggedID, Vector3 position, int _currencyAmount, Scene _scene)
    {
        if (!NetworkServer.active) return;

        // Clones the item prefab held in the network manager's object library; the prefab needs an
        // ItemObject component, which is read just below.
        GameObject _itemObject = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._itemObject);

        _itemObject.transform.position = position;
        ItemObject _itemObjectValues = _itemObject.GetComponent<ItemObject>();

        // A null taggedID leaves the prefab's own value in place.
        if (taggedID != null)
        {
            _itemObjectValues.Network_taggedID = taggedID;
        }

        // Every value is set before NetworkServer.Spawn, so the object already holds them when it
        // is spawned to clients.
        _itemObjectValues.Network_currencyDropAmount = _currencyAmount;
        _itemObjectValues.SetItemData(_itemStruct);

        NetworkServer.Spawn(_itemObject);
        // The object is moved into the requested scene only after spawning, so it is first created
        // in the active scene and then moved.
        SceneManager.MoveGameObjectToScene(_itemObject, _scene);
    }

    /// <summary>
    /// Walks the cached list in order, skipping null entries, and returns the first asset whose
    /// _itemName equals the argument by ordinal, case-sensitive comparison. It returns null when
    /// nothing matches or the cache is still empty.
    /// </summary>
    public ScriptableItem LocateItem(string _requestedItemName)
    {
        foreach (ScriptableItem _scriptableAssets in _cachedScriptableItems)
        {
            if (_scriptableAssets != null)
            {
                if (_scriptableAssets._itemName == _requestedItemName)
                    return _scriptableAssets;
            }
        }

        return null;
    }
    /// <summary>
    /// Same linear search as LocateItem, matched on _creepName.
    /// </summary>
    public ScriptableCreep LocateCreep(string _requestedCreepName)
    {
        foreach (ScriptableCreep _scriptableAssets in _cachedScriptableCreeps)
        {
            if (_scriptableAssets != null)
            {
                if (_scriptableAssets._creepName == _requestedCreepName)
                    return _scriptableAssets;
            }
        }

        return null;
    }
    /// <summary>
    /// Same linear search as LocateItem, matched on _conditionName.
    /// </summary>
    public ScriptableCondition LocateCondition(string _requestedConditionName)
    {
        foreach (ScriptableCondition _scriptableAssets in _cachedScriptableConditions)
        {
            if (_scriptableAssets != null)
            {
                if (_scriptableAssets._conditionName == _requestedConditionName)
                    return _scriptableAssets;
            }
        }

        return null;
    }
    /// <summary>
    /// Same linear search as LocateItem, matched on _raceName.
    /// </summary>
    public ScriptablePlayerRace LocateRace(string _requestedRaceName)
    {
        foreach (ScriptablePlayerRace _scriptableAssets in _cachedScriptableRaces)
        {
            if (_scriptableAssets != null)
            {
                if (_scriptableAssets._raceName == _requestedRaceName)
                    return _scriptableAssets;
            }
        }

        return null;
    }
    /// <summary>
    /// Same linear search as LocateItem, matched on _elementName.
    /// </summary>
    public ScriptableCombatElement LocateCombatElement(string _requestedCombatElement)
    {
        foreach(ScriptableCombatElement _scriptableAssets in _cachedScriptableCombatElements)
        {
            if (_scriptableAssets != null)
            {
                if (_scriptableAssets._elementName == _requestedCombatElement) 
                    return _scriptableAssets;
            }
        }

        return null;
    }
    /// <summary>
    /// Same linear search as LocateItem, matched on _skillName.
    /// </summary>
    public ScriptableSkill LocateSkill(string _requestedSkillName)
    {
        foreach(ScriptableSkill _scriptableAssets in _cachedScriptableSkills)
        {
            if (_scriptableAssets != null)
            {
                if (_scriptableAssets._skillName == _requestedSkillName)
                    return _scriptableAssets;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes a pooled "damageNumber" object from PoolManager and places it near the target. It
    /// makes the object follow the target's transform and fills its TextMeshPro with the given
    /// text, size and colour gradient.
    /// </summary>
    public void Spawn_FloatingText(string _value, NetworkIdentity _netID, FloatTextColor _gradientIndex, float _scale)
    {
        GameObject _poolObj = PoolManager._current.RequestObject("damageNumber", 1.35f);
        // One random number r in [-1.75, 1.75] is added to every axis, so the offset lies on the
        // diagonal. With r = 0.5 the text sits at (+0.5, +1.75, +0.5) from the target once the
        // extra 1.25 up is added.
        _poolObj.transform.position = _netID.gameObject.transform.position + UnityEngine.Vector3.one * Random.Range(-1.75f, 1.75f) + UnityEngine.Vector3.up * 1.25f;
        _poolObj.GetComponent<FloatingValue>()._setFollowObject = _netID.gameObject.transform;
        Vector3 impactDirection = UnityEngine.Random.insideUnitSphere;
        impactDirection.y = 0.0f;
        TextMeshPro _floatingText = _poolObj.GetComponentInChildren<TextMeshPro>();
        // A null value is shown as empty text.
        _floatingText.text = _value ?? "";
        _floatingText.fontSize = _scale;
        // The enum's integer value indexes _floatGradients, so each FloatTextColor value used here
        // needs a matching entry in that array on the pooled prefab.
        _floatingText.colorGradientPreset = _poolObj.GetComponent<FloatingValue>()._floatGradients[(int)_gradientIndex];
    }

    /// <summary>
    /// Fixed value with only a getter, so callers cannot change it at runtime.
    /// </summary>
    public static float _globalGravity { get; } = -25.81f;
}
