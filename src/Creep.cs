/*
 * Runs one networked enemy. On server start and on client start it looks up a ScriptableCreep
 * definition and copies its stats, pathfinding settings, model and visuals onto this object, then
 * runs the spawn sequence. The server owns combat state: the threat list, the aggro target, death
 * handling, experience and item drops. It sends clients what they need through SyncVars and
 * ClientRpcs, and clients rebuild the same definition from the synced base name. Update drives the
 * name tag, model smoothing, aggro and audio culling each frame. FixedUpdate holds physics still
 * while the creep is not Active and sets the moving flag. A special variant may be picked at spawn
 * as an index into the definition's override array, and later code reads that index for visuals,
 * death scale and experience.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class Creep : NetworkBehaviour {
    /// <summary>
    /// <see cref="ScriptableCreep._creepName"/>
    /// </summary>
    [Header("Base Creep Parameters")]
    public string _creepDisplayName;

    /// <summary>
    /// <see cref="ScriptableCreep._creepName"/>
    /// </summary>
    [SyncVar]
    public string _creepBaseName;

    [HideInInspector] public ScriptableCreep _scriptCreep = null;
    [HideInInspector] public CreepBehavior _creepBehavior = null;

    public GameObject _creepObject;
    public Animator _creepAnim = null;

    /// <summary>
    /// Can be null when the creep has no spawner; every use here checks it first, and DeAggro then
    /// treats the distance to the spawner as zero.
    /// </summary>
    public CreepSpawner _parentCreepSpawner = null;

    public CapsuleCollider _creepSubCollider = null;

    public bool _taggedForDeletion = false;

    [Header("Creep Stats")]
    [HideInInspector] public int _creepLevel;

    [Space]
    [SyncVar] public CreepCondition _currentCreepCondition = CreepCondition.Spawning;

    /// <summary>
    /// <see cref="ScriptableCreep._creepHostilityCondition"/>
    /// </summary>
    [SerializeField]
    private CreepHostilityCondition _creepHostilityCondition = CreepHostilityCondition.Neutral;

    [SyncVar] public StatStruct _creepStatStruct;
    private StatusEntity _statusEntity;
    private ItemDropEntity _itemDropEntity;

    private string _lvlDisp;
    /// <summary>
    /// When true, Init_ChanceToSpecializeCreep skips the rolls and always applies the default
    /// stats.
    /// </summary>
    public bool _suppressSpecialCreepOverride = false;
    [SyncVar] public bool _isSpecialCreep = false;
    /// <summary>
    /// Index into _scriptCreep._specialCreepOverrides, read only while _isSpecialCreep is true: for
    /// client visuals, the death scale and the experience multiplier.
    /// </summary>
    [SyncVar] public int _specialCreepIndex = 0;

    /// <summary>
    /// True for 3.5 seconds after a death, cleared by Refresh_RespawnBuffer.
    /// </summary>
    public bool _respawnBuffer;

    [Header("Targeting / Aggro")]
    public CreepLineOfSight _cLineOfSight = null;

    /// <summary>
    /// The current chase target. Handle_Aggro picks it from the threat slots, and death or DeAggro
    /// clear it.
    /// </summary>
    [SyncVar] public NetworkIdentity _aggroedNetObj = null;

    /// <summary>
    /// [0] = <see cref="ScriptableCreep._creepAggroIcon_interested"/>
    /// [1] = <see cref="ScriptableCreep._creepAggroIcon_notice"/>
    /// </summary>
    [SerializeField]
    private Animator _aggroIconAnim = null;

    /// <summary>
    /// The player credited with this creep: it gets the experience and is passed to the item drop,
    /// the creep turns to face it when hurt, and a gibbing kill shakes the camera when it is the
    /// local player.
    /// </summary>
    public Player _playerTagged = null;
    /// <summary>
    /// While true, Handle_Aggro calls DeAggro every server frame until the creep is back within
    /// 10.5 units of its spawner.
    /// </summary>
    public bool _isDeAggroed = false;

    /// <summary>
    /// One entry per threat source. Add_Threat updates it, Handle_Aggro prunes it and picks from
    /// it, and Awake, DeAggro and death clear it.
    /// </summary>
    public List<CreepThreatSlot> _creepThreatSlots = new List<CreepThreatSlot>();

    [Header("Pathfinding")]
    [SyncVar] public bool _isMoving = false;

    public bool _suppressWandererBehavior = false;

    [HideInInspector] public PathfindController _pathFindCtrl = null;
    [HideInInspector] public WanderBehavior _wanderBehavior = null;
    [HideInInspector] public Rigidbody _creepRB = null;
    [HideInInspector] public ScriptableCombatElement _combatElement = null;

    [Header("Creep UI")]
    [SerializeField] private Transform _creepTagPos = null;
    [SerializeField] private Transform _aggroIconPos = null;
    [SerializeField] private Text _creepTagText = null;

    [Header("Base Creep Visuals")]
    [SerializeField] private Light _eliteProjectionCookie = null;
    [SerializeField] private ParticleSystem _spawnInEffect = null;
    [SerializeField] private ParticleSystem _hurtEffect = null;
    [SerializeField] private ParticleSystem _bloodEffect = null;
    [SerializeField] private ParticleSystem _deathBloodEffect = null;

    [Header("Creep Audio")]
    /// <summary>
    /// <see cref="ScriptableCreep._generalCreepAudio"/><br></br>
    /// <see cref="SpecialCreepOverride._specialCreepAudio"/>
    /// </summary>
    public AudioSource _creepDynamicASrc = null;

    /// <summary>
    /// Aggro sfx is stored in <see cref="_aggroIconAnim"/>
    /// </summary>
    public AudioSource _creepAggroASrc = null;

    private RenderModify _rendModify;

    public void Awake() {
        _statusEntity = GetComponent<StatusEntity>();
        _itemDropEntity = GetComponent<ItemDropEntity>();
        _rendModify = GetComponent<RenderModify>();
        _pathFindCtrl = GetComponent<PathfindController>();
        _wanderBehavior = GetComponent<WanderBehavior>();
        _creepRB = GetComponent<Rigidbody>();

        // Drops any entries saved with the prefab so threat always starts empty.
        _creepThreatSlots.Clear();
    }

    public override void OnStartServer() {
        base.OnStartServer();

        // Skipped when no definition has been assigned yet on the server; clients instead resolve
        // theirs from _creepBaseName below.
        if (_scriptCreep) {
            Apply_BaseCreepData();
        }
    }

    public override void OnStartClient() {
        base.OnStartClient();

        // On a host this runs after OnStartServer, so Apply_BaseCreepData can run twice;
        // Spawn_CreepObject returns early once a model exists, so no second model is made.
        _scriptCreep = GameManager._current.LocateCreep(_creepBaseName ?? "");

        if (_scriptCreep != null) {
            Apply_BaseCreepData();
            return;
        }

        else {
            Debug.LogError("Creep not found: (" + _creepBaseName + "). Is it missing or a typo?");
        }
    }

    /// <summary>
    /// The model and the name tag are detached from this object while it is alive, so they would
    /// not be destroyed along with it and are destroyed here instead.
    /// </summary>
    private void OnDestroy() {
        if (_creepTagPos) {
            Destroy(_creepTagPos.gameObject);
        }

        if (_creepObject) {
            Destroy(_creepObject);
        }
    }

    /// <summary>
    /// Order matters: base params set the stats and health first, pathfinding is applied on the
    /// server only, and the model must exist before BaseCreep_OnSpawn, which drives the model's
    /// animator and the behaviour found on it.
    /// </summary>
    public void Apply_BaseCreepData() {

        // Local
        Handle_BaseParams();

        // Server
        Handle_BasePathfindingParams();

        // Local
        Spawn_CreepObject();
        BaseCreep_OnSpawn();
    }

    private void Spawn_CreepObject() {

        // Nothing is spawned when the definition has no model prefab.
        if (!_scriptCreep._creepObject) {
            return;
        }

        // Guards against a second model when this runs on both the server and client sides of a
        // host.
        if (_creepObject) {
            return;
        }

        // The model starts as a child at the root's origin; while alive, Update_CreepObjectVisuals
        // detaches it and follows the root smoothly.
        _creepObject = Instantiate(_scriptCreep._creepObject, transform);
        _creepObject.transform.localPosition = Vector3.zero;

        gameObject.name = string.Format("[netID: {0}] _creepBase({1})", GetComponent<NetworkIdentity>().netId, _scriptCreep._creepName);
        _creepObject.name = string.Format("[netID: {0}] _creepObject({1})", GetComponent<NetworkIdentity>().netId, _scriptCreep._creepName);
        _creepTagPos.name = string.Format("[netID: {0}] _creepNameTag({1})", GetComponent<NetworkIdentity>().netId, _scriptCreep._creepName);

        _rendModify._objModel = _creepObject;
        // The true argument also collects renderers on inactive children, so RenderModify gets
        // every mesh even if parts start hidden.
        _rendModify._skinnedObjRenders = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        if (_creepObject.GetComponent<Animator>()) {
            _creepAnim = _creepObject.GetComponent<Animator>();
        }
        _hurtEffect.transform.localScale = Vector3.one * _scriptCreep._creepHurtCloudScale;

        _creepBehavior = _creepObject.GetComponent<CreepBehavior>();

        // A dedicated server has no viewer, so the name tag is hidden.
        if (isServerOnly) {
            _creepTagPos.gameObject.SetActive(false);
        }

        // A pure client does not simulate physics for the creep; the server does.
        if (isClientOnly) {
            _creepRB.isKinematic = true;
        }
        _creepSubCollider.enabled = true;

        // Cached once for Handle_AudioCache, including sources on inactive children.
        _aSrcCache = GetComponentsInChildren<AudioSource>(true);
    }

    /// <summary>
    /// The level, hostility and stats are copied on every side, but only the server sets the synced
    /// base name and fills health and mana.
    /// </summary>
    private void Handle_BaseParams() {
        string bCreepName = _scriptCreep._creepName;
        _creepLevel = _scriptCreep._creepLevel;
        _creepHostilityCondition = _scriptCreep._creepHostilityCondition;
        _creepStatStruct = _scriptCreep._creepStatStruct;

        if (isServer) {
            _creepBaseName = bCreepName;

            _statusEntity._currentHealth = _creepStatStruct._maxHealth;
            _statusEntity._currentMana = _creepStatStruct._maxMana;
        }
    }

    /// <summary>
    /// Movement and wandering run only on the server, so these settings are copied only there;
    /// current speed starts equal to base speed.
    /// </summary>
    private void Handle_BasePathfindingParams() {

        if(!isServer) {
            return;
        }

        // Server-apply

        _wanderBehavior.enabled = _scriptCreep._pathfindParams._wanderingPathfinder;
        _wanderBehavior._wanderingRadius = _scriptCreep._pathfindParams._wanderingRadius;
        _wanderBehavior._wanderResetFloor = _scriptCreep._pathfindParams._wanderResetFloor;
        _wanderBehavior._wanderResetCeiling = _scriptCreep._pathfindParams._wanderResetCeiling;

        _pathFindCtrl._baseMovSpeed = _scriptCreep._pathfindParams._movementSpeed;
        _pathFindCtrl._currentMovSpeed = _pathFindCtrl._baseMovSpeed;
        _pathFindCtrl._turnSpeed = _scriptCreep._pathfindParams._turnSpeed;
        _pathFindCtrl.gravityScale = _scriptCreep._pathfindParams._gravityScale;
        _pathFindCtrl._ledgeJumpForce = _scriptCreep._pathfindParams._jumpForce;
        _pathFindCtrl._ledgeJumpForwardForce = _scriptCreep._pathfindParams._jumpForwardForce;
        _pathFindCtrl._targetStoppingDistance = _scriptCreep._pathfindParams._stoppingDistance;
    }

    private AudioSource[] _aSrcCache;

    /// <summary>
    /// The callback attributes make Handle_Aggro run only on the server and Handle_CreepNameTag
    /// only on clients, while the visuals and the audio culling run on every side.
    /// </summary>
    public void Update() {
        Handle_CreepNameTag();
        Update_CreepObjectVisuals();

        Handle_Aggro();

        // Perf optimization, disable AudioSources if not in the same scene as the player
        Handle_AudioCache();
    }

    /// <summary>
    /// Does nothing until the cache exists and a local player exists; after that it turns each
    /// cached source on only when the creep shares the player's scene.
    /// </summary>
    private void Handle_AudioCache() {
        if (_aSrcCache == null || _aSrcCache.Length == 0) {
            return;
        }

        if (!Player._mainPlayer) {
            return;
        }

        for (int i = 0; i < _aSrcCache.Length; i++) {
            _aSrcCache[i].enabled = gameObject.scene == Player._mainPlayer.gameObject.scene;
        }
    }

    /// <summary>
    /// Runs on the server every frame: it clears pathing when dead, steps the return home while
    /// de-aggroed, drops stale threat entries, picks a target, checks the leash range, then steers
    /// or turns toward the target.
    /// </summary>
    [ServerCallback]
    private void Handle_Aggro() {
        // A dead creep loses its target and stops pathing each frame, even though node patrol is
        // still flagged as allowed.
        if(_currentCreepCondition == CreepCondition.Dead) {
            _aggroedNetObj = null;

            _wanderBehavior._disableWanderBehavior = true;
            _pathFindCtrl._canPatrolNodes = true;

            _pathFindCtrl._disablePathing = true;
            _pathFindCtrl._target = null;
            return;
        }

        if(_isDeAggroed) {
            DeAggro();
            return;
        }

        // With no target the creep may go back to patrolling its nodes.
        if (!_aggroedNetObj) {
            _pathFindCtrl._canPatrolNodes = true;
            return;
        }

        // Target determination
        if (_aggroedNetObj.GetComponent<Player>()) {
            // A target player who is no longer Active is dropped. If the threat list is already
            // empty, the creep starts returning home.
            if (_aggroedNetObj.GetComponent<Player>()._currentPlayerCondition != PlayerCondition.Active) {
                if(_playerTagged == _aggroedNetObj.GetComponent<Player>()) {
                    _playerTagged = null;
                }

                if( _creepThreatSlots.Count <= 0) {
                    _isDeAggroed = true;
                }

                _pathFindCtrl._target = null;
                _aggroedNetObj = null;
            }
        }

        // The index is stepped back after each RemoveAt so the entry that moves into the removed
        // slot is not skipped.
        for (int i = 0; i < _creepThreatSlots.Count; i++) {
            if(_creepThreatSlots[i]._netObj == null) {
                _creepThreatSlots.RemoveAt(i--);
                continue;
            }
            else if(_creepThreatSlots[i]._netObj.GetComponent<Player>() && !_creepThreatSlots[i]._netObj.GetComponent<Player>()._currentPlayerCondition.Equals(PlayerCondition.Active)) {
                _creepThreatSlots.RemoveAt(i--);
                continue;
            }
            else if (_creepThreatSlots[i]._currentThreat >= 140f) {
                _aggroedNetObj = _creepThreatSlots[i]._netObj;
                continue;
            }

            // Max is recomputed over the whole list for each slot. With A=80 and B=80 both match
            // and B ends up as the target because it comes later.
            if (_creepThreatSlots[i]._currentThreat == _creepThreatSlots.Max(x => x._currentThreat)) {
                _aggroedNetObj = _creepThreatSlots[i]._netObj;
                continue;
            }
        }

        // Hunting
        if (_parentCreepSpawner && _scriptCreep._canDeAggro) {
            float spawnerDist = Vector3.Distance(transform.position, _parentCreepSpawner.transform.position);
            if(spawnerDist >= _scriptCreep._deAggroThreshold) {
                _isDeAggroed = true;
                return;
            }
        }

        if(_aggroedNetObj) {
            _pathFindCtrl._target = _aggroedNetObj.transform;
        }

        // Chasing a target turns off node patrol.
        _pathFindCtrl._canPatrolNodes = false;

        // Once stopped near the target, or with pathing disabled, the creep turns in place toward
        // the target instead.
        if (_pathFindCtrl._isStoppedAndNearTarget || _pathFindCtrl._disablePathing) {
            LookAt_Target();
        }
    }

    /// <summary>
    /// Threat added for one source is taken away from every other source. For example, with A=50
    /// and B=30, Add_Threat(B, 20) gives A=30 and B=50.
    /// </summary>
    [ServerCallback]
    public void Add_Threat(NetworkIdentity _netObj, float _value) {
        // The first source on an empty list just gets a slot holding the value.
        if (_creepThreatSlots.Count <= 0) {
            CreepThreatSlot cTs = new CreepThreatSlot() {
                _netObj = _netObj,
                _currentThreat = _value,
            };
            _creepThreatSlots.Add(cTs);
            return;
        }

        for (int i = 0; i < _creepThreatSlots.Count; i++) {
            if (_creepThreatSlots[i]._netObj != _netObj) {
                _creepThreatSlots[i]._currentThreat -= _value;
            }
        }

        // Finds the source and adds to it. If the source is missing, the check on the last index
        // appends a new slot; for example, adding C=10 to A=50 and B=30 gives A=40, B=20 and a new
        // C=10.
        for (int i = 0; i < _creepThreatSlots.Count; i++) {
            if(_creepThreatSlots[i]._netObj == _netObj) {
                _creepThreatSlots[i]._currentThreat += _value;
                return;
            }

            if(i >= _creepThreatSlots.Count - 1) {
                CreepThreatSlot cTs = new CreepThreatSlot() {
                    _netObj = _netObj,
                    _currentThreat = _value,
                };
                _creepThreatSlots.Add(cTs);
                return;
            }
        }
    }

    /// <summary>
    /// Runs only on clients. It hides the tag in other scenes, places the aggro icon, makes the
    /// detached tag follow the creep, hides the tag panel at zero health, and builds the coloured
    /// level label.
    /// </summary>
    [ClientCallback]
    private void Handle_CreepNameTag() {
        if (!Player._mainPlayer) {
            return;
        }

        if (gameObject.scene != Player._mainPlayer.gameObject.scene) {
            _creepTagPos.gameObject.SetActive(false);
            return;
        }

        _aggroIconPos.localPosition = new Vector3(0f, _scriptCreep._aggroiconYPosition, 0f);

        // Detached so the tag moves on its own smoothed path rather than with the root's rotation.
        _creepTagPos.SetParent(null);
        // 20.5 times deltaTime is the share of the gap closed each frame; at 60 fps that is about
        // 0.34 of the remaining distance.
        _creepTagPos.position = Vector3.Lerp(_creepTagPos.position, transform.position, 20.5f * Time.deltaTime);

        _creepTagText.transform.parent.gameObject.SetActive(_statusEntity._currentHealth > 0);
        if (_statusEntity._currentHealth <= 0)
            return;

        // Update visibility (optimization)
        float playerDist = Vector3.Distance(transform.position, Player._mainPlayer.transform.position);
        // The tag shows only within 25.95 units of the local player.
        if (playerDist <= 25.95f) {
            _creepTagPos.gameObject.SetActive(true);
        } else {
            _creepTagPos.gameObject.SetActive(false);
        }

        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        // The later checks overwrite the earlier ones: below -2 is lime, -2 to 4 yellow, 5 to 6
        // orange, and 7 or more red. For example, a level 12 creep against a level 5 player gives
        // 7, so the label is red.
        int levelDiff = _creepLevel - pStats._currentLevel;

        if (levelDiff < -2) {
            _lvlDisp = string.Format("<color=lime>(lv-{0})</color>", _creepLevel);
        }

        if (levelDiff >= -2) {
            _lvlDisp = string.Format("<color=yellow>(lv-{0})</color>", _creepLevel);
        }

        if (levelDiff >= 5) {
            _lvlDisp = string.Format("<color=orange>(lv-{0})</color>", _creepLevel);
        }

        if (levelDiff >= 7) {
            _lvlDisp = string.Format("<color=red>(lv-{0})</color>", _creepLevel);
        }

        _creepTagText.text = _creepDisplayName + " <b>" + _lvlDisp + "</b>";
    }

    [ServerCallback]
    public void FixedUpdate() {
        if (!isServer) {
            return;
        }

        if (_suppressWandererBehavior) {
            _wanderBehavior.enabled = false;
        }

        // A creep that falls below a height of -125 has its health set to zero.
        if (transform.position.y <= -125f) {
            _statusEntity._currentHealth = 0;
        }

        // Reset velocity/kb while not active
        if (_currentCreepCondition != CreepCondition.Active) {
            _creepRB.velocity = Vector3.zero;
            _pathFindCtrl.airTime = 0f;
            _creepBehavior._knockbackBuffer = 0f;
        }

        Handle_MovingState();
    }

    [ServerCallback]
    public void Refresh_RespawnBuffer() {
        _respawnBuffer = false;
    }

    /// <summary>
    /// Server side: it either rolls a special variant or fills health and mana, unfreezes physics
    /// unless the definition keeps it kinematic, holds pathing for a random 0.85–1.56 seconds,
    /// resets animation layer 3 and marks the creep Active last. Every side then plays the spawn
    /// effect and the behaviour's spawn hook.
    /// </summary>
    public void BaseCreep_OnSpawn() {
        if (isServer) {
            if (_scriptCreep._specialCreepOverrides.Length != 0) {
                Init_ChanceToSpecializeCreep();
            }
            else {
                _statusEntity._currentHealth = _creepStatStruct._maxHealth;
                _statusEntity._currentMana = _creepStatStruct._maxMana;
            }

            if (!_scriptCreep._alwaysKinematic) {
                _creepRB.isKinematic = false;
            }

            _pathFindCtrl.Disable_Pathfinding(UnityEngine.Random.Range(0.85f, 1.56f));
            _wanderBehavior._disableWanderBehavior = false;

            Server_CrossFadeAnim("Empty", 0f, 3);

            _currentCreepCondition = CreepCondition.Active;
        }

        SpawnInEffect();
        _creepBehavior.Behavior_OnSpawn();
    }

    /// <summary>
    /// Rolls each override in array order with a fresh 0–99 roll; the first roll at or under that
    /// override's chance applies it. If the last override also fails, the default stats are
    /// applied, so a non-empty array always ends in one of the two.
    /// </summary>
    [ServerCallback]
    private void Init_ChanceToSpecializeCreep() {
        if(_suppressSpecialCreepOverride) {
            DefaultCreepInit();
            return;
        }

        for (int i = 0; i < _scriptCreep._specialCreepOverrides.Length; i++) {
            SpecialCreepOverride sOverride = _scriptCreep._specialCreepOverrides[i];
            int roll = UnityEngine.Random.Range(0, 100);

            // With a chance of 10, rolls 0 through 10 pass.
            if (roll <= sOverride._specialCreepOverrideChance) {
                SpecialCreepInit(sOverride, i);
                return;
            }

            if(i >= _scriptCreep._specialCreepOverrides.Length -1 && roll > sOverride._specialCreepOverrideChance) {
                DefaultCreepInit();
                return;
            }
        }
    }

    /// <summary>
    /// Runs only on clients, and only when a model exists. It shows the renderers, resets animation
    /// layers 0 and 2, squashes the model to zero width and 8.85 height, and plays the spawn
    /// particles with a slightly randomised pitch.
    /// </summary>
    [ClientCallback]
    public void SpawnInEffect() {
        if (!_creepObject) {
            return;
        }

        Enable_ModelRend();

        _creepAnim.CrossFade("Idle", 0f);
        _creepAnim.CrossFade("Empty", 0f, 2);

        // Scale refresh is switched off so the squashed start scale stays put;
        // RenderModify.Enable_RefreshScale is invoked by name 0.95 seconds later.
        _rendModify._RefreshScale = false;

        _creepObject.SetActive(true);
        _creepObject.transform.localScale = new Vector3(0f, 8.85f, 0f);

        AudioSource audio = _spawnInEffect.GetComponentInChildren<AudioSource>();
        audio.pitch = UnityEngine.Random.Range(0.9854382f, 1.0843763f);
        _spawnInEffect.gameObject.SetActive(true);
        _spawnInEffect.Play();

        _rendModify.GlowTintShader(Color.white);
        _rendModify.Invoke("Enable_RefreshScale", 0.95f);
    }

    /// <summary>
    /// Runs on every side that calls it: red glow, hurt and blood particles, the behaviour's hurt
    /// hook, and the pain sound only in the local player's scene.
    /// </summary>
    public void BaseCreep_OnHurt() {

        _rendModify.GlowTintShader(Color.red);
        _rendModify.Enable_RefreshShader();

        _hurtEffect.Play();
        _bloodEffect.Play();
        _creepBehavior.Behavior_OnHurt();

        if (Player._mainPlayer) {
            if(Player._mainPlayer.gameObject.scene == gameObject.scene) {
                if (_scriptCreep._generalCreepAudio._painSfx) {
                    _creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._painSfx, 0.45f);
                }
            }
        }

        // On the server, a creep set to face its attacker snaps toward the tagged player at once
        // and makes that player the path target; zeroing y keeps the creep upright.
        if (isServer) {
            if(_playerTagged) {
                if (_scriptCreep._faceTargetWhenHurt) {
                    Vector3 lookAt = _playerTagged.gameObject.transform.position - transform.position;
                    lookAt.y = 0f;
                    _pathFindCtrl._target = _playerTagged.transform;

                    transform.rotation = Quaternion.LookRotation(lookAt);
                }
            }
        }
    }

    /// <summary>
    /// Health above -10 plays the normal death; -10 or below gibs the creep. For example, -4 gives
    /// a normal death and -15 gibs it. The effects and the sound play before the Dead check, but
    /// the behaviour hook and the server cleanup run only while the creep is not yet Dead.
    /// </summary>
    public virtual void BaseCreep_OnDeath() {

        if (_statusEntity._currentHealth > -10) {
            SetupDeathEffects_Default();
        } else {
            SetupDeathEffects_Gibbed();
        }

        if (_scriptCreep._generalCreepAudio._deathSfx) {
            _creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._deathSfx, 0.65f);
        }

        if(_currentCreepCondition == CreepCondition.Dead) {
            return;
        }

        _creepBehavior.Behavior_OnDeath();
        Apply_OnDeathServerParams();
    }

    /// <summary>
    /// Runs only on the server: experience, drops, turning off the collider, clearing threat and
    /// targets, stopping pathing, then setting Dead, which ends further death handling in
    /// BaseCreep_OnDeath.
    /// </summary>
    [ServerCallback]
    public void Apply_OnDeathServerParams() {
        HandleExperienceGain();

        NetworkIdentity playerNetIden = GetPlayerID();

        // A null identity is passed when no player was tagged.
        _itemDropEntity.DropItem(playerNetIden);
        _creepSubCollider.enabled = false;

        _creepThreatSlots.Clear();
        _aggroedNetObj = null;
        _playerTagged = null;
        _pathFindCtrl._target = null;
        _pathFindCtrl._disablePathing = true;

        if (_scriptCreep._makeKinematicOnDeath) {
            _creepRB.isKinematic = true;
        }

        _currentCreepCondition = CreepCondition.Dead;

        // Can be null if test spawned
        if(_parentCreepSpawner && _parentCreepSpawner._triggerPrompt) {
            _parentCreepSpawner._triggerPrompt._CurrentCounter++;
        }

        // The IsInvoking check keeps a second death call from restarting the 3.5 second timer.
        if (!IsInvoking(nameof(Refresh_RespawnBuffer))) {
            _respawnBuffer = true;
            Invoke(nameof(Refresh_RespawnBuffer), 3.5f);
        }
    }

    /// <summary>
    /// While alive the model is detached and follows the root's position smoothly, taking its
    /// rotation directly, and variant visuals are re-applied each frame. At zero health it is put
    /// back under the root and the elite light is turned off.
    /// </summary>
    private void Update_CreepObjectVisuals() {
        if (!_creepObject) {
            return;
        }

        if (_statusEntity._currentHealth <= 0) {
            _creepObject.transform.SetParent(transform);

            _eliteProjectionCookie.enabled = false;
        } else {
            _creepAnim.SetBool("_isMoving", _isMoving);
            _creepObject.transform.SetPositionAndRotation(Vector3.Lerp(_creepObject.transform.position, transform.position, 20.5f * Time.deltaTime), transform.rotation);
            _creepObject.transform.SetParent(null);

            if (_isSpecialCreep) {
                Handle_SpecialCreepVisuals();
            } else {
                Handle_DefaultCreepVisuals();
            }
        }
    }

    /// <summary>
    /// Value 0 plays the interested icon; 1 plays the notice icon and its sound; other values do
    /// nothing.
    /// </summary>
    [ClientRpc]
    public void Rpc_PlayAggroIcon(int _value) {
        if (_value == 0) {
            _aggroIconAnim.CrossFade("_aggroIconAnim_interested", 0f, 0);
        }

        if (_value == 1) {
            _aggroIconAnim.CrossFade("_aggroIconAnim_notice", 0f, 0);
            _creepAggroASrc.Play();
        }
    }

    /// <summary>
    /// Plays the crossfade on the server's own animator and sends the same call to clients.
    /// </summary>
    [ServerCallback]
    public void Server_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc]
    public void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    /// <summary>
    /// Clients wait _delay seconds in a coroutine before crossfading.
    /// </summary>
    [ClientRpc]
    public void Rpc_CrossFadeAnim_Timed(string _animName, float _animFadeTime, int _animLayer, float _delay) {
        StartCoroutine(CrossFadeAnim_Timed(_delay, _animName, _animFadeTime, _animLayer));
    }

    private IEnumerator CrossFadeAnim_Timed(float _time, string _animName, float _animFadeTime, int _animLayer) {
        yield return new WaitForSeconds(_time);
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    private void Disable_ModelRend() {
        if (!_creepObject) {
            return;
        }

        SkinnedMeshRenderer[] _smRend = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer ren in _smRend) {
            if (ren != null) {
                ren.enabled = false;
            }
        }
    }

    private void Enable_ModelRend() {
        if (!_creepObject) {
            return;
        }

        // On a host, a creep outside the local player's scene stays invisible.
        if (isServer && isClient) {
            if (Player._mainPlayer && gameObject.scene != Player._mainPlayer.gameObject.scene) {
                return;
            }
        }

        SkinnedMeshRenderer[] _smRend = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer ren in _smRend) {
            if (ren != null) {
                ren.enabled = true;
            }
        }
    }

    /// <summary>
    /// Runs each frame while de-aggroed. It heads for the spawner, drops all targets and threat,
    /// turns off the push collider and refills the status entity. Within 10.5 units of the spawner
    /// it pauses pathing for 2.35 seconds, resumes patrol at the first node if there is one, lets a
    /// wandering creep wander again unless the spawner suppresses wandering, and clears the flag.
    /// </summary>
    private void DeAggro() {
        // Without a parent spawner the creep settles where it is
        float spawnerDist = _parentCreepSpawner ? Vector3.Distance(transform.position, _parentCreepSpawner.transform.position) : 0f;

        _pathFindCtrl._target = _parentCreepSpawner ? _parentCreepSpawner.transform : null;
        _playerTagged = null;
        _aggroedNetObj = null;
        _pathFindCtrl._pushCollider.enabled = false;

        _statusEntity.Replenish_All();

        _creepThreatSlots.Clear();

        if (spawnerDist <= 10.5f) {
            _pathFindCtrl.Disable_Pathfinding(2.35f);
            _pathFindCtrl._canPatrolNodes = true;

            _pathFindCtrl._target = null;
            if(_pathFindCtrl._pathFindNodes.Length > 0) {
                _pathFindCtrl._target = _pathFindCtrl._pathFindNodes[0];
            }

            if (_scriptCreep._pathfindParams._wanderingPathfinder && !(_parentCreepSpawner && _parentCreepSpawner._suppressWandererBehavior)) {
                _wanderBehavior._disableWanderBehavior = false;
            }

            _isDeAggroed = false;
        }
    }

    /// <summary>
    /// Turns toward the target on the horizontal plane only, easing at 25.5 times deltaTime per
    /// frame.
    /// </summary>
    private void LookAt_Target() {
        if(!_aggroedNetObj) {
            return;
        }

        Vector3 lookAt = _aggroedNetObj.transform.position - transform.position;
        lookAt.y = 0f;

        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(lookAt), 25.5f * Time.deltaTime);
    }

    /// <summary>
    /// The creep counts as moving at a rigidbody speed of 1.2 or more, and only while Active. The
    /// synced flag is written only when it changes.
    /// </summary>
    private void Handle_MovingState() {

        if(_currentCreepCondition != CreepCondition.Active) {
            _isMoving = false;
            return;
        }

        if(_creepRB.velocity.magnitude >= 1.2f) {

            if(!_isMoving) {
                _isMoving = true;
            }
            return;
        }

        if(_isMoving) {
            _isMoving = false;
        }
    }

    /// <summary>
    /// Restores the definition's level, stats, sight cone and drop tables, and marks the creep as
    /// not special.
    /// </summary>
    private void DefaultCreepInit() {
        _creepLevel = _scriptCreep._creepLevel;
        _creepStatStruct = _scriptCreep._creepStatStruct;
        _statusEntity._currentHealth = _creepStatStruct._maxHealth;
        _statusEntity._currentMana = _creepStatStruct._maxMana;

        _cLineOfSight._coneCollider.ReCreate(_scriptCreep._lineOfSightRadius, _scriptCreep._lineOfSightLength, false);

        _itemDropEntity._itemDrops = _scriptCreep._itemDrops;
        _itemDropEntity._currencyMedian = _scriptCreep._medianCurrencyDrop;
        _itemDropEntity._currencyRange = _scriptCreep._currencyDropRange;

        _specialCreepIndex = 0;
        _isSpecialCreep = false;
    }

    /// <summary>
    /// For example, a level 10 definition with a level addition of 3 gives level 13. The stats and
    /// drops come from the override, while the sight cone still uses the definition's values.
    /// </summary>
    private void SpecialCreepInit(SpecialCreepOverride _sOverride, int _index) {
        _creepLevel = _scriptCreep._creepLevel + _sOverride._specialCreepLevelAddition;
        _creepStatStruct = _sOverride._specialCreepStatStruct;
        _statusEntity._currentHealth = _creepStatStruct._maxHealth;
        _statusEntity._currentMana = _creepStatStruct._maxMana;

        _cLineOfSight._coneCollider.ReCreate(_scriptCreep._lineOfSightRadius, _scriptCreep._lineOfSightLength, false);

        _itemDropEntity._itemDrops = _sOverride._itemDrops;
        _itemDropEntity._currencyMedian = _sOverride._medianCurrencyDrop;
        _itemDropEntity._currencyRange = _sOverride._currencyDropRange;

        _specialCreepIndex = _index;
        _isSpecialCreep = true;
    }

    /// <summary>
    /// Plays the gib particles and sound, shakes the camera only when the local player made the
    /// kill, and hides the meshes at once.
    /// </summary>
    private void SetupDeathEffects_Gibbed() {
        _deathBloodEffect.Play();
        _deathBloodEffect.gameObject.GetComponentInChildren<AudioSource>().Play();

        if(Player._mainPlayer) {
            if(Player._mainPlayer == _playerTagged) {
                CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset);
            }
        }

        _rendModify._RefreshScale = false;

        Disable_ModelRend();
    }

    /// <summary>
    /// The model returns to its configured scale and stays visible for 1.85 seconds before its
    /// meshes are hidden.
    /// </summary>
    private void SetupDeathEffects_Default() {
        _bloodEffect.Play();
        _rendModify._RefreshScale = false;

        if (_isSpecialCreep) {
            float visualScale = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepVisualScale;
            _creepObject.transform.localScale = new Vector3(visualScale, visualScale, visualScale);
        } else {
            _creepObject.transform.localScale = new Vector3(_scriptCreep._creepVisualScale, _scriptCreep._creepVisualScale, _scriptCreep._creepVisualScale);
        }

        Invoke(nameof(Disable_ModelRend), 1.85f);
    }

    /// <summary>
    /// Only a tagged player gains experience. The first table band whose floor-to-ceiling range
    /// holds the creep's level sets the amount as floor(base × growth^level) × percent / 100, then
    /// the variant or definition multiplier is applied. For example, base 100, growth 1.1, level 2,
    /// 50 percent and ×1.5 give 121, then 60, then 90. With no matching band the gain is 0.
    /// </summary>
    private void HandleExperienceGain() {
        if(!_playerTagged) {
            return;
        }

        PlayerStats pStats = _playerTagged.GetComponent<PlayerStats>();
        StatLogics sLog = GameManager._current._statLogics;
        int expGain = 0;

        for (int i = 0; i < sLog._expGainTable._expGains.Length; i++) {
            ExperienceGain expG = sLog._expGainTable._expGains[i];

            if (_creepLevel >= expG._levelRange_floor && _creepLevel <= expG._levelRange_ceiling) {
                float growthMod = Mathf.Pow(sLog._mainLevel_GrowthModifier, _creepLevel);
                expGain = (int)Mathf.Floor(sLog._mainLevel_BaseExperience * growthMod);

                float inPercentage = expG._experienceGainPercentage / 100f;
                expGain = (int)(inPercentage * expGain);
                break;
            }
        }

        if (_isSpecialCreep) {
            expGain = (int)(expGain * _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepExperienceMultiplier);
        } else {
            expGain = (int)(expGain * _scriptCreep._experienceMultiplier);
        }

        pStats.GainExp(expGain, _creepLevel);

        // The death animation is sent from here, so it plays only when a player was tagged.
        Server_CrossFadeAnim("Death", 0f, 3);
    }

    private NetworkIdentity GetPlayerID() {
        if (_playerTagged) {
            return _playerTagged.netIdentity;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Clients re-apply the variant's name, scale, elite light, pitch, colour adjustment and blood
    /// and gib colours every frame, so they follow the synced index. The particle module structs
    /// write straight through to the systems.
    /// </summary>
    private void Handle_SpecialCreepVisuals() {
        if(!isClient) {
            return;
        }

        _creepDisplayName = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepName;
        _rendModify._setVisualScale = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepVisualScale;

        _eliteProjectionCookie.enabled = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._useEliteCreepProjection;

        _creepDynamicASrc.pitch = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepDynamicAudioPitch;

        var _psColorAdjust = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepColorAdjust;
        _rendModify.Apply_ColorAdjustShaderParams(_psColorAdjust._hue, _psColorAdjust._saturation, _psColorAdjust._brightness, _psColorAdjust._contrast);

        var main = _bloodEffect.main;
        var subEmitterModule = _bloodEffect.subEmitters;
        var subEmit = subEmitterModule.GetSubEmitterSystem(0).main;

        main.startColor = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepBloodColor;
        subEmit.startColor = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepBloodSubColor;

        var main1 = _deathBloodEffect.main;
        var subEmitterModule1 = _deathBloodEffect.subEmitters;
        var subEmit1 = subEmitterModule1.GetSubEmitterSystem(0).main;

        main1.startColor = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepGibColor;
        subEmit1.startColor = _scriptCreep._specialCreepOverrides[_specialCreepIndex]._specialCreepGibSubColor;
    }

    /// <summary>
    /// The same per-frame refresh as the special visuals, using the definition's plain values and
    /// fixed colour parameters.
    /// </summary>
    private void Handle_DefaultCreepVisuals() {
        if(!isClient) {
            return;
        }

        _creepDisplayName = _scriptCreep._creepName;
        _rendModify._setVisualScale = _scriptCreep._creepVisualScale;
       _creepDynamicASrc.pitch = _scriptCreep._generalCreepAudio._dynamicAudioPitch;

        _rendModify.Apply_ColorAdjustShaderParams(1f, 1f, 0f, 1f);
        _eliteProjectionCookie.enabled = false;

        var main = _bloodEffect.main;
        var subEmitterModule = _bloodEffect.subEmitters;
        var subEmit = subEmitterModule.GetSubEmitterSystem(0).main;

        main.startColor = _scriptCreep._creepBloodColor;
        subEmit.startColor = _scriptCreep._creepBloodSubColor;

        var main1 = _deathBloodEffect.main;
        var subEmitterModule1 = _deathBloodEffect.subEmitters;
        var subEmit1 = subEmitterModule1.GetSubEmitterSystem(0).main;

        main1.startColor = _scriptCreep._creepGibColor;
        subEmit1.startColor = _scriptCreep._creepGibSubColor;
    }

    /// <summary>
    /// Each property routes assignment through the SyncVar setter with its own dirty bit: 1 for the
    /// base name, 2 for the condition, 4 for the stats and 32 for the aggro target.
    /// </summary>
    public string Network_creepBaseName { get => _creepBaseName; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _creepBaseName, 1uL, null); }
    public CreepCondition Network_currentCreepCondition { get => _currentCreepCondition; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentCreepCondition, 2uL, null); }
    public StatStruct Network_creepStatStruct { get => _creepStatStruct; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _creepStatStruct, 4uL, null); }
    public NetworkIdentity Network_aggroedNetObj { get => _aggroedNetObj; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _aggroedNetObj, 32uL, null); }
}
