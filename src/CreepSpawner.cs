/*
 * Keeps a pool of networked creeps alive around a point, on the server only. Each Update, unless
 * the spawner is disabled, it first decides whether to schedule a spawn, gated by an optional
 * one-time trigger and an optional player-distance check. It then walks its creeps to revive dead
 * ones in place or schedule their removal. Spawns go through a delayed Invoke of Init_SpawnCreep,
 * with at most one pending at a time. Each success joins _spawnedCreeps, the list that capacity
 * checks, respawns and bulk removal all work from.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

public class CreepSpawner : NetworkBehaviour
{
    [SerializeField]
    private int _timeBetweenSpawns_floor;
    [SerializeField]
    private int _timeBetweenSpawns_ceiling;
    [SerializeField]
    private bool _spawnByTrigger = false;
    [SerializeField]
    private bool _suppressSpecialCreepOverride = false;
    [SerializeField]
    private bool _setSpawnerRotationOnSpawn = false;
    public bool _suppressWandererBehavior = false;
    /// <summary>
    /// Holds every creep this spawner created, dead or alive; dead ones are revived rather than
    /// replaced, so they still count toward _creepCount.
    /// </summary>
    private List<Creep> _spawnedCreeps = new List<Creep>();

    [Header("Creep Spawner Parameters")]
    [SerializeField]
    private ScriptableCreep _creepToSpawn = null;
    [SerializeField]
    [Range(1, 99)]
    private int _creepCount = 1;
    /// <summary>
    /// At 0, the multi-creep path never schedules, and a single creep spawns at the spawner's own
    /// horizontal position.
    /// </summary>
    [SerializeField]
    [Range(1f, 300f)]
    private float _spawnRadius = 0;
    [SerializeField]
    private bool _respawnCreeps = true;
    /// <summary>
    /// Delay before bulk removal after Clear_DisableSpawner, and before each removal by
    /// Remove_SingleCreep.
    /// </summary>
    [SerializeField]
    private float _invokeTimeToClearDisable = 2.45f;
    private int _currentCreepCapacity = 0;
    private bool _spawnedSingleCreep = false;
    private bool _isTriggered = false;
    private bool _disableSpawner = false;

    [Header("Instant Aggro Radius")]
    public float _aggroApplyRadius = 0f;

    [Header("Network Trigger Relation")]
    public InteractTrigger _triggerPrompt = null;

    [Header("Distance Detection")]
    [SerializeField]
    private float _distanceDetectionRadius = 165.5f;
    [SerializeField]
    private bool _spawnByDistance = false;

    [Header("Pathfinding Elements")]
    [SerializeField]
    private Transform[] _pathFindNodes = new Transform[0];
    [SerializeField]
    private float _timeBetweenNodes = 7.5f;

    public override void OnStopServer()
    {
        base.OnStopServer();

        _spawnedCreeps.Clear();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_disableSpawner) { return; }

        Handle_CreepSpawnBehavior();
        Handle_SpawnedCreeps();
    }

    // Called from NetworkManager_Atlyss.
    // We do not want creeps to be spawning in main menu scenes.
    [ServerCallback]
    public void Init_Trigger()
    {
        if (!NetworkServer.active) { return; }
        if (!_spawnByTrigger) { return; }

        if (_isTriggered) { return; }
        // Nothing in this class resets it, so a triggered spawner stays triggered.
        _isTriggered = true;
    }

    [ServerCallback]
    private void Handle_CreepSpawnBehavior()
    {
        if (!NetworkServer.active) { return; }
        if (_spawnByTrigger && !_isTriggered) { return; }

        if (!_creepToSpawn) 
        { 
            Debug.LogError("There is no creep assigned to this spawner. Add a creep to it."); 
            return;
        }

        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        Collider[] _colliders = new Collider[1];
        // One result slot is enough because only the presence of any player matters; the query
        // runs every frame even when _spawnByDistance is off.
        _physicsScene.OverlapSphere(transform.position, _distanceDetectionRadius, _colliders, LayerMask.GetMask("PlayerObject"), QueryTriggerInteraction.Ignore);

        if (_spawnByDistance && !_colliders[0])
        {
            if (IsInvoking(nameof(Init_SpawnCreep))) { CancelInvoke(nameof(Init_SpawnCreep)); }

            // With no player near, the pending spawn is cancelled and all creeps are removed; this
            // also clears _spawnedSingleCreep, so a lone creep spawns again when a player returns.
            Remove_AllSpawnedCreeps();
        }

        if (_spawnByDistance && _colliders[0])
        {
            Spawn_MultipleCreeps();
            Spawn_SingleCreep();
        }

        if (!_spawnByDistance)
        {
            Spawn_MultipleCreeps();
            Spawn_SingleCreep();
        }
    }

    [ServerCallback]
    public void Remove_AllSpawnedCreeps()
    {
        if (!NetworkServer.active) { return; }

        if (!(_spawnedCreeps.Count > 0)) { return; }
        foreach (Creep _creep in _spawnedCreeps)
        {
            if (!_creep) { continue; }
            // Unspawns over the network before destroying both the creep's _creepObject and its
            // own GameObject.
            NetworkServer.UnSpawn(_creep.gameObject);
            Destroy(_creep._creepObject);
            Destroy(_creep.gameObject);
        }
        _spawnedCreeps.Clear();
        _spawnedSingleCreep = false;
    }

    [ServerCallback]
    public void Clear_DisableSpawner()
    {
        if (!NetworkServer.active) { return; }

        // _disableSpawner stops Update at once, while the creeps remain for
        // _invokeTimeToClearDisable seconds before removal.
        Invoke(nameof(Remove_AllSpawnedCreeps), _invokeTimeToClearDisable);
        _disableSpawner = true;
    }

    [ServerCallback]
    public void Init_SpawnCreep()
    {
        if (!NetworkServer.active) { return; }

        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        // Only the horizontal part of the sphere sample is kept, so points fall within
        // _spawnRadius horizontally, denser toward the centre. The ray starts 12.5 above the
        // spawner, so ground higher than that is not found.
        Vector3 _randPoint = transform.position + (Random.insideUnitSphere * _spawnRadius);
        _randPoint.y = transform.position.y + 12.5f;

        // On a miss nothing spawns and the list does not grow, so Spawn_MultipleCreeps schedules
        // another try.
        if (_physicsScene.Raycast(_randPoint, Vector3.down, out RaycastHit _hit, Mathf.Infinity, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal))
        {
            GameObject _spawnedCreepObject = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._creepObject);
            _spawnedCreepObject.transform.position = _hit.point + (Vector3.up * 3.65f);
            // Int Random.Range gives a random yaw of 0 to 359 degrees.
            if (_setSpawnerRotationOnSpawn) { _spawnedCreepObject.transform.rotation = transform.rotation; }
            else { _spawnedCreepObject.transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)); }

            Creep _instantiatedCreep = _spawnedCreepObject.GetComponent<Creep>();

            PathfindController _creepPathCtrl = _instantiatedCreep.GetComponent<PathfindController>();

            // These values are set before NetworkServer.Spawn below.
            _instantiatedCreep._scriptCreep = _creepToSpawn;
            _instantiatedCreep.Network_creepBaseName = _creepToSpawn._creepName;
            _instantiatedCreep._suppressSpecialCreepOverride = _suppressSpecialCreepOverride;
            _instantiatedCreep._suppressWandererBehavior = _suppressWandererBehavior;
            _instantiatedCreep._parentCreepSpawner = this;

            if (_pathFindNodes.Length != 0)
            {
                _creepPathCtrl._pathFindNodes = _pathFindNodes;
                _creepPathCtrl._target = _pathFindNodes[0];
                _creepPathCtrl._timeBetweenNodes = _timeBetweenNodes;
            }

            _spawnedCreeps.Add(_instantiatedCreep);
            // Moving the creep into the spawner's scene ties it to the same physics scene that
            // these per-scene queries use.
            SceneManager.MoveGameObjectToScene(_spawnedCreepObject, gameObject.scene);
            NetworkServer.Spawn(_spawnedCreepObject);

            if (_aggroApplyRadius > 0)
            {
                // Up to five players are gathered, but only the first filled slot becomes the
                // creep's target.
                Collider[] _colliders = new Collider[5];
                _physicsScene.OverlapSphere(transform.position, _aggroApplyRadius, _colliders, LayerMask.GetMask("PlayerObject"), QueryTriggerInteraction.Ignore);

                for (int i = 0; i < _colliders.Length; i++)
                {
                    // Edge case check.
                    if (!_colliders[i]) { continue; }

                    _instantiatedCreep.Network_aggroedNetObj = _colliders[i].gameObject.GetComponent<NetworkIdentity>();
                    break;
                }
            }
        }
    }

    [ServerCallback]
    private void Handle_SpawnedCreeps()
    {
        if (!NetworkServer.active) { return; }

        if (!(_spawnedCreeps.Count > 0)) { return; }

        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        for (int i = 0; i < _spawnedCreeps.Count; i++)
        {
            if (_spawnedCreeps[i]._currentCreepCondition == CreepCondition.Dead)
            {
                // A dead creep is revived in place once its _respawnBuffer is false; if the ground
                // ray misses, it stays dead and is tried again next frame.
                if (!_spawnedCreeps[i]._respawnBuffer && _respawnCreeps)
                {
                    Vector3 _randPoint = transform.position + (Random.insideUnitSphere * _spawnRadius);
                    _randPoint.y = transform.position.y + 12.5f;

                    if (_physicsScene.Raycast(_randPoint, Vector3.down, out RaycastHit _hit, Mathf.Infinity, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal))
                    {
                        // The condition becomes Spawning before the move, and BaseCreep_OnSpawn
                        // runs last, after position and patrol are set.
                        _spawnedCreeps[i].Network_currentCreepCondition = CreepCondition.Spawning;
                        _spawnedCreeps[i].transform.position = _hit.point + (Vector3.up * 3.65f);
                        if (_setSpawnerRotationOnSpawn) { _spawnedCreeps[i].transform.rotation = transform.rotation; }
                        else { _spawnedCreeps[i].transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)); }

                        PathfindController _creepPathCtrl = _spawnedCreeps[i]._pathFindCtrl;
                        if (_pathFindNodes.Length != 0)
                        {
                            _creepPathCtrl._pathFindNodes = _pathFindNodes;
                            _creepPathCtrl._target = _pathFindNodes[0];
                            _creepPathCtrl._timeBetweenNodes = _timeBetweenNodes;
                        }

                        _spawnedCreeps[i].BaseCreep_OnSpawn();
                    }
                }

                if (!_respawnCreeps && !_spawnedCreeps[i]._taggedForDeletion)
                {
                    // _taggedForDeletion keeps the coroutine from starting again on later frames.
                    // The creep is not taken out of _spawnedCreeps, so it still counts toward
                    // _creepCount.
                    StartCoroutine(Remove_SingleCreep(_spawnedCreeps[i]));
                    _spawnedCreeps[i]._taggedForDeletion = true;
                }
            }
        }
    }

    IEnumerator Remove_SingleCreep(Creep _creep)
    {
        if (!(_spawnedCreeps.Count > 0)) { yield break; }

        yield return new WaitForSeconds(_invokeTimeToClearDisable);
        NetworkServer.UnSpawn(_creep.gameObject);

        Destroy(_creep._creepObject);
        Destroy(_creep.gameObject);
    }

    /// <summary>
    /// Draws the spawn radius on the ground below the spawner, a facing ray, patrol node icons and,
    /// in red, the instant-aggro radius.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit _hit, Mathf.Infinity, LayerMask.GetMask("Ground")))
        {
            Ray _ray = new Ray(_hit.point, transform.forward);

            Gizmos.DrawWireSphere(_hit.point, _spawnRadius);
            Gizmos.DrawRay(_ray);

            Vector3 _iconPos = _hit.point;
            _iconPos.y += 2.5f;

            Gizmos.DrawIcon(_iconPos, "creepSpawn", false);
        }

        for (int i = 0; i < _pathFindNodes.Length; i++)
        {
            Gizmos.DrawIcon(_pathFindNodes[i].position, "_creepPatrolNodeIco", false);
        }

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, _aggroApplyRadius);
    }

#region Spawning Components
    private void Spawn_MultipleCreeps()
    {
        if (_creepCount <= 1) { return; }
        if (_spawnRadius <= 0) { return; }

        if (_spawnedCreeps.Count < _creepCount)
        {
            // Int Random.Range excludes the ceiling: floor 2 and ceiling 5 give 2, 3 or 4 seconds,
            // and equal values give exactly that value.
            int _timeBetween = Random.Range(_timeBetweenSpawns_floor, _timeBetweenSpawns_ceiling);
            // With only one Init_SpawnCreep pending at a time, creeps arrive one per delay until
            // the count is met.
            if (!IsInvoking(nameof(Init_SpawnCreep))) { Invoke(nameof(Init_SpawnCreep), _timeBetween); }
        }
    }

    private void Spawn_SingleCreep()
    {
        // A _creepCount of 1 or less uses this path, spawning once with no delay, after which only
        // Remove_AllSpawnedCreeps clears the flag.
        if (_creepCount > 1) { return; }
        if (_spawnedSingleCreep) { return; }

        if (!IsInvoking(nameof(Init_SpawnCreep))) { Invoke(nameof(Init_SpawnCreep), 0f); }
        _spawnedSingleCreep = true;
    }
#endregion
}
