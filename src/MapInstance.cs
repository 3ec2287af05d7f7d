/*
 * Manages one loaded map scene as a networked instance. On the server it registers itself with the
 * instance manager, picks an instance ID, rolls and cycles weather and day/night state, and
 * unloads the scene once its peer list empties. Weather and night are sync vars, and each peer's
 * LateUpdate eases sky, fog, ambient light, the directional light and weather audio toward the
 * matching targets. Moving environment objects are gathered in Start, and their transforms are
 * sent to one client when Send_ObjectSyncUpdateMessage is called; the client applies them by list
 * index. For a host, whose player may be in another loaded instance, it toggles lights, audio and
 * terrain, and keeps copies of solid colliders in the active scene while the host's player is
 * here.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class MapInstance : NetworkBehaviour
{
    /// <summary>
    /// Becomes true only after the 10.35 s delay scheduled in Apply_InstanceData, and is reset once
    /// unloading starts. This stops Handle_InstanceUnload from acting in the instance's first
    /// seconds and from requesting the unload twice.
    /// </summary>
    [HideInInspector] public bool _availableToUnload = false;
    /// <summary>
    /// Set on the server to this component's own scene. Set_InstanceID compares loaded instances by
    /// its path, and peers whose object is in any other scene are dropped from _peersInInstance.
    /// </summary>
    [HideInInspector] public Scene _loadedScene;
    /// <summary>
    /// SendPeer_ToSpawnPoint searches this in order, and the first entry whose tag matches wins.
    /// </summary>
    [HideInInspector] public List<SpawnPoint> _instanceSpawnPoints;
    
    [Header("Scene Map Info")]
    public string _mapName = "New Map";
    public ZoneType _zoneType = ZoneType.Field; // used to set certain gameplay characteristics based on type of map.
    [SerializeField]   private ScriptableQuest _scriptableQuest = null;
    /// <summary>
    /// Pruned during unload checks: null entries and peers no longer in _loadedScene are removed,
    /// and an empty list triggers the unload.
    /// </summary>
    public List<NetworkIdentity> _peersInInstance = new List<NetworkIdentity>();
            
    [Header("Abstract Instance / Instance ID")]
    public int _instanceID;
    /// <summary>
    /// When set, Apply_InstanceData registers this instance as the hub, and other maps with
    /// _copyHubMapConditions copy its weather and night state.
    /// </summary>
    public bool _isHubMap = false;
    [Tooltip("Force an instance ID to this map regardless if it is tied to a quest or not. Ideally used for dungeons.")] 
    public bool _forceAbstractInstance = false;
    /// <summary>
    /// Only this schedules the unload timer; without it _availableToUnload stays false and the
    /// instance never unloads itself.
    /// </summary>
    public bool _unloadMapIfEmpty = true;
    
    [Header("Instance Quest")]
    [SyncVar(hook = nameof(OnQuestNameChange))] public string      _questName;
    
    [Header("Environmental Objects")]
    public GameObject         _environmentGroup;
    /// <summary>
    /// Copies of environment colliders made for the host player; a non-empty list means the copies
    /// currently exist.
    /// </summary>
    List<GameObject>          _environmentHostColliders = new List<GameObject>();
    public TerrainCollider    _terrainCollider;
    /// <summary>
    /// Transforms of environment colliders that carry RotateObject or LerpPosition. The index order
    /// ties each slot of MoveObjectUpdateMessage to an object on the receiving side, and an object
    /// with both components appears twice.
    /// </summary>
    List<Transform>           _environmentMovingObjects = new List<Transform>();

    [Header("Map Visuals")]
    [SerializeField] private Camera               _skyboxCamera = null;
    [SerializeField] private CameraFogDensity     _skyboxCamFogParams = null;
    [SerializeField] private Light                _directionalLightObj = null;
    [SerializeField] private MapInstanceVisuals   _mapVisuals = null;
    [SerializeField] private bool                 _copyHubMapConditions = false;
    [SyncVar(hook = nameof(OnWeatherConditionChange))] public bool _isWeatherEnabled = false;
    [SyncVar] public bool _isCurrentlyNight = false;
    /// <summary>
    /// Assigning through these properties instead of the fields marks the value dirty so Mirror
    /// syncs it to clients; the weather setter also runs OnWeatherConditionChange.
    /// </summary>
    public bool Network_isWeatherEnabled { get => _isWeatherEnabled; [param: In] set => GeneratedSyncVarSetter(value, ref _isWeatherEnabled, 2uL, OnWeatherConditionChange); }
    public bool Network_isCurrentlyNight { get => _isCurrentlyNight; [param: In] set => GeneratedSyncVarSetter(value, ref _isCurrentlyNight, 4uL, null); }
    /// <summary>
    /// Seconds counted toward the next weather roll and the next day/night flip; each is reset to
    /// zero when its event fires.
    /// </summary>
    float _currentWeatherIntervalBuffer   = 0f;
    float _currentDayNightCycleBuffer     = 0f;
    /// <summary>
    /// Daytime light rotation captured in Start; day transitions ease the light back to it.
    /// </summary>
    Vector3 _originDirectionalLightRotation = Vector3.zero;

    [Header("Map Audio")]
    [SerializeField] private AudioSource         _weatherASrc = null;
    /// <summary>
    /// Filled once in Start from the environment group and muted together for the host.
    /// </summary>
    AudioSource[]                                 _cachedAudioSources;

    /// <summary>
    /// Hook for the synced quest name. Set_InstanceID only works on the server, so clients keep
    /// their _instanceID, and forced-abstract maps are skipped because they got their ID in
    /// Apply_InstanceData.
    /// </summary>
    void OnQuestNameChange(string _oldString, string _newString)
    {
        if (_newString != string.Empty && !_forceAbstractInstance)
        {
            Set_InstanceID();
        }
    }

    void OnWeatherConditionChange(bool _oldBool, bool _newBool)
    {
        // Runs on each peer when the synced flag changes. The server only changes the flag on maps
        // whose visuals have a weather particle system.
        if (_newBool)
        {
            _mapVisuals._weatherParticleSystem.Play();
        }
        else
        {
            _mapVisuals._weatherParticleSystem.Stop();
        }
    }
    
    void Start()
    {
        // Both caches must exist before Update and LateUpdate read them, and both search only
        // under _environmentGroup.
        Allocate_MovingObjects();
        Allocate_AudioSources();

        // Shows the zone title only for the local player's own scene, so a host loading other
        // instances gets no prompts for them.
        if (Player._mainPlayer
         && Player._mainPlayer.gameObject.scene == base.gameObject.scene
        ) { InGameUI._current.ZoneTitlePrompt(_mapName, _zoneType); }
        
        if (_directionalLightObj)
        {
            _originDirectionalLightRotation = _directionalLightObj.transform.rotation.eulerAngles;
        }
    }
    
    void Allocate_MovingObjects()
    {
        // Scans colliders rather than the components, so a RotateObject or LerpPosition without a
        // collider is not tracked.
        Collider[] _envColliders = _environmentGroup.GetComponentsInChildren<Collider>();
        for (int i = 0; i < _envColliders.Length; i++)
        {
            if (_envColliders[i].gameObject.GetComponent<RotateObject>())
            {
                _environmentMovingObjects.Add(_envColliders[i].gameObject.transform);
            }

            if (_envColliders[i].gameObject.GetComponent<LerpPosition>())
            {
                _environmentMovingObjects.Add(_envColliders[i].gameObject.transform);
            }
        }
    }

    void Allocate_AudioSources()
    {
        _cachedAudioSources = _environmentGroup.GetComponentsInChildren<AudioSource>();
    }
    
    #region CLIENT HANDLING
    public override void OnStartClient()
    {
        base.OnStartClient();

        // ReplaceHandler keeps one handler per message type, so the MapInstance that started last
        // on this client receives every MoveObjectUpdateMessage.
        NetworkClient.ReplaceHandler<MoveObjectUpdateMessage>(OnObjectSyncUpdate);
    }
    #endregion
    
    #region SERVER HANDLING
    public override void OnStartServer()
    {
        base.OnStartServer();
        // Registration, ID, unload timer and the opening weather and night rolls all happen once,
        // when the object starts on the server.
        Apply_InstanceData();
    }
    
    [ServerCallback]
    void Apply_InstanceData()
    {
        if(!NetworkServer.active)
            return;

        AtlyssNetworkManager _networkManager = AtlyssNetworkManager._current;
        
        // Set this scene to loaded scene in network manager instance array.
        _loadedScene = (this).gameObject.scene;
        // Added before Set_InstanceID runs below; that method skips this entry itself, so the
        // order does not change the ID.
        _networkManager._mapInstanceManager._loadedInstances.Add(this);
        
        // Make host console log for this instance.
        HostConsole._current.Create_InstanceListEntry(base.netIdentity);

        if (_isHubMap)
        {
            GameManager._current._loadedHubScene = this;
        }
        
        // Maps not forced here get their ID only when a quest name arrives through the hook;
        // otherwise they keep the serialized value.
        if (_forceAbstractInstance)
        {
            Set_InstanceID();
        }

        if (_unloadMapIfEmpty)
        {
            base.Invoke(nameof(Enable_UnloadAvailability), 10.35f);
        }

        HostConsole._current.New_LogMessage($"Instance {_mapName} [ID: {_instanceID}] loaded.");
        
        // Range(0, 2) on ints returns 0 or 1, so weather and night each start on with a one-in-two
        // chance, and only on maps that support them.
        int _randomChanceForWeather = UnityEngine.Random.Range(0, 2);
        if (_mapVisuals._weatherParticleSystem && _randomChanceForWeather == 1)
        {
            Network_isWeatherEnabled = true;
        }

        int _randomChanceForTimeOfDay = UnityEngine.Random.Range(0, 2);
        if (_mapVisuals._allowDayNightCycle && _randomChanceForTimeOfDay == 1)
        {
            Network_isCurrentlyNight = true;
        }
    }

    public void Send_ObjectSyncUpdateMessage(NetworkConnectionToClient _conn)
    {
        
        Vector3[] _movingObjPositions = new Vector3[_environmentMovingObjects.Count];
        Vector3[] _movingObjRotations = new Vector3[_environmentMovingObjects.Count];

        // A map with no moving objects sends nothing, and the receiver also ignores empty arrays.
        if (_movingObjPositions.Length == 0)
            return;
        if (_movingObjRotations.Length == 0)
            return;

        for (int i = 0; i < _movingObjPositions.Length; i++)
        {
            // Reads world position and Euler rotation at send time; the receiver rebuilds each
            // rotation with Quaternion.Euler.
            _movingObjPositions[i] = _environmentMovingObjects[i].position;
        }
        for (int i = 0; i < _movingObjRotations.Length; i++)
        {
            _movingObjRotations[i] = _environmentMovingObjects[i].eulerAngles;
        }

        MoveObjectUpdateMessage _message = new MoveObjectUpdateMessage
        {
            _positions = _movingObjPositions
            ,
            _rotations = _movingObjRotations
        };
        // Goes only to the one connection given.
        _conn.Send(_message);
    }

    void OnObjectSyncUpdate(MoveObjectUpdateMessage _message)
    {
        if (_message._positions.Length == 0)
            return;
        
        // The host already shares the server's transforms, so it skips the update.
        if (isServer && isClient)
            return;
        
        // Loops over this instance's list and reads both arrays at the same index. The sender's
        // list must therefore have the same order and at least as many entries.
        for (int i = 0; i < _environmentMovingObjects.Count; i++)
        {
            _environmentMovingObjects[i].SetPositionAndRotation(_message._positions[i], Quaternion.Euler(_message._rotations[i]));
        }
    }
    #endregion

    #region FIXED EXECUTES
    /// <summary>
    /// Update drives server logic; LateUpdate drives visuals on every peer after all Update calls
    /// of the frame.
    /// </summary>
    void Update() { Handle_InstanceRuntime(); }

    void LateUpdate()
    {
        Handle_VisualSettings();
    }

    void Enable_UnloadAvailability() =>_availableToUnload = true;
    #endregion

    #region INSTANCE MANAGEMENT
    [ServerCallback]
    public void SendPeer_ToSpawnPoint(GameObject _peerObject, string _spawnTag)
    {
        if(!NetworkServer.active)
            return;

        // A null or empty tag leaves the peer where it is and logs nothing.
        if (string.IsNullOrEmpty(_spawnTag))
            return;

        NetworkTransform _networkTransform = _peerObject.GetComponent<NetworkTransform>();
        Transform _spawnPointTransform = null;

        for (int i = 0; i < _instanceSpawnPoints.Count; i++)
        {
            if (_instanceSpawnPoints[i]._spawnPointTag == _spawnTag)
            {
                _spawnPointTransform = _instanceSpawnPoints[i].transform;
                break;
            }
        }

        if (_spawnPointTransform == null)
        {
            Debug.LogError($"No spawn point with Tag {_spawnTag} found in the Map Instance Array.");
        }
        else
        {
            // Moves the peer through its NetworkTransform teleport RPC, so the peer object needs
            // that component.
            _networkTransform.RpcTeleport(_spawnPointTransform.position, _spawnPointTransform.rotation);
        }
    }

    /// <summary>
    /// Counts other loaded instances whose scene path equals this one's. With two copies of the
    /// same dungeon already loaded, a third gets ID 2; instances of other scenes are ignored.
    /// </summary>
    [ServerCallback]
    void Set_InstanceID()
    {
        if(!NetworkServer.active)
            return;

        AtlyssNetworkManager network = AtlyssNetworkManager._current;
        int _globalSceneIdentity = 0;
        for (int i = 0; i < network._mapInstanceManager._loadedInstances.Count; i++)
        {
            if (network._mapInstanceManager._loadedInstances[i] != this)
            {
                if (network._mapInstanceManager._loadedInstances[i]._loadedScene.path == this.gameObject.scene.path)
                {
                    _globalSceneIdentity++;
                }
            }
        }

        _instanceID = _globalSceneIdentity;
    }
    
    [ServerCallback]
    void Handle_InstanceRuntime()
    {
        if(!NetworkServer.active)
            return;
        
        // Runs on the server only, each frame, in this order: host colliders, unload, audio
        // muting, weather, then day/night.
        Handle_HostCameraColliders();
        Handle_InstanceUnload();
        Handle_AudioSourceMuting();
        Handle_Weather();
        Handle_DayNightCycle();
    }

    void Handle_HostCameraColliders()
    {
        // Does nothing unless the local player exists and is the host player.
        if (!Player._mainPlayer)
            return;

        if (!Player._mainPlayer._isHostPlayer)
            return;

        // Watch if host camera colliders needs to be made or cleared.
        if (Player._mainPlayer.gameObject.scene == gameObject.scene)
        {
            // Keyed on the list: an empty list means the copies still need spawning for this
            // visit.
            if (_environmentHostColliders.Count <= 0)
            {
                Spawn_HostCameraColliders();
            }
        }
        else if (_environmentHostColliders.Count > 0)
        {
            Destroy_HostCameraColliders();
            // Clearing the list lets the next visit spawn a fresh set.
            _environmentHostColliders.Clear();
        }
    }

    void Handle_InstanceUnload()
    {
        if (!_availableToUnload)
            return;

        // Pruning starts only after the unload delay, then runs every frame.
        for (int i = 0; i < _peersInInstance.Count; i++)
        {
            if (_peersInInstance[i] == null)
            {
                _peersInInstance.RemoveAt(i);
            }
            else if (_peersInInstance[i].gameObject.scene != _loadedScene)
            {
                _peersInInstance.RemoveAt(i);
            }
        }

        // Watch if instance is empty.
        if (_peersInInstance.Count <= 0)
        {
            // Destroy all host camera colliders since no player will see them anyways.
            Destroy_HostCameraColliders();
            
            HostConsole._current.New_LogMessage($"{_mapName} [ID: {_instanceID}] is empty. Unloading instance.");
            
            AtlyssNetworkManager net = AtlyssNetworkManager._current;
            // Hands the scene to the instance manager and clears the flag so the unload is
            // requested once.
            net._mapInstanceManager.Init_UnloadSubScene(_loadedScene);
            _availableToUnload = false;
        }
    }

    void Handle_AudioSourceMuting()
    {
        // Only a host mutes. Environment sounds of an instance its player is not in are silenced
        // and unmute when the player returns.
        if (!isServer || !isClient)
            return;

        if (!Player._mainPlayer)
            return;

        if (_cachedAudioSources.Length == 0)
            return;

        for (int i = 0; i < _cachedAudioSources.Length; i++)
        {
            _cachedAudioSources[i].mute = Player._mainPlayer.gameObject.scene != gameObject.scene;
        }
    }

    [ServerCallback]
    public void Spawn_HostCameraColliders()
    {
        if(!NetworkServer.active)
            return;

        Collider[] _environmentColliders = _environmentGroup.GetComponentsInChildren<Collider>();
        for (int i = 0; i < _environmentColliders.Length; i++)
        {
            // Water-layer colliders get no copy, and trigger colliders are skipped below.
            if (_environmentColliders[i].gameObject.layer == LayerMask.NameToLayer("Water"))
                continue;
           
            GameObject _hostCameraCollider = null;

            // Box and sphere copies are new objects with a collider of matching size or radius and
            // center. A mesh collider's object is cloned whole with Instantiate and its renderer
            // switched off.
            if (_environmentColliders[i].gameObject.TryGetComponent(out BoxCollider _box))
            {
                if (!_box.isTrigger)
                {
                    _hostCameraCollider        = new GameObject($"_hostCameraCollider_{i}");
                    BoxCollider _boxCollider
                        = _hostCameraCollider.AddComponent<BoxCollider>();
                    _boxCollider.size          = _box.size;
                    _boxCollider.center        = _box.center;
                }
            }
            if (_environmentColliders[i].gameObject.TryGetComponent(out MeshCollider _mesh))
            {
                if (!_mesh.isTrigger)
                {
                    _hostCameraCollider = Instantiate(_environmentColliders[i].gameObject);
                    _hostCameraCollider.GetComponent<MeshRenderer>().enabled = false;
                    MeshCollider _hostCamMeshCollider
                        = _hostCameraCollider.AddComponent<MeshCollider>();
                    _hostCamMeshCollider = _mesh;
                }
            }
            if (_environmentColliders[i].gameObject.TryGetComponent(out SphereCollider _sphere))
            {
                if (!_sphere.isTrigger)
                {
                    _hostCameraCollider        = new GameObject($"_hostCameraCollider_{i}");
                    SphereCollider _sphereCollider 
                        = _hostCameraCollider.AddComponent<SphereCollider>();
                    _sphereCollider.radius     = _sphere.radius;
                    _sphereCollider.center     = _sphere.center;
                }
            }

            if (_hostCameraCollider != null)
            {
                // Places the copy at the source's world position and rotation and copies its local
                // scale.
                _hostCameraCollider.transform.position      = _environmentColliders[i].gameObject.transform.position;
                _hostCameraCollider.transform.rotation      = _environmentColliders[i].gameObject.transform.rotation;
                _hostCameraCollider.transform.localScale    = _environmentColliders[i].gameObject.transform.localScale;

                // Set parent constraint for moving objs in env so the host camera collider can also move along with it.
                if (_environmentColliders[i].gameObject.GetComponent<RotateObject>()
                 || _environmentColliders[i].gameObject.GetComponent<LerpPosition>()
                ) {
                    // The constraint is added while the copy sits in this instance's scene, then
                    // the copy moves to the active scene. The constraint follows the source
                    // transform, so the copy tracks rotating or lerping objects.
                    SceneManager.MoveGameObjectToScene(_hostCameraCollider, gameObject.scene);
                    UnityEngine.Animations.ParentConstraint _constraint =
                        _hostCameraCollider.AddComponent<UnityEngine.Animations.ParentConstraint>();
                    UnityEngine.Animations.ConstraintSource _source = new UnityEngine.Animations.ConstraintSource()
                    {
                        sourceTransform = _environmentColliders[i].gameObject.transform 
                        ,
                        weight = 1f
                    };
                    _constraint.AddSource(_source);
                    _constraint.constraintActive = true;
                    SceneManager.MoveGameObjectToScene(_hostCameraCollider, SceneManager.GetActiveScene());
                }
                
                // Every copy goes on the Ground layer and is tracked for later destruction.
                _hostCameraCollider.layer                   = LayerMask.NameToLayer("Ground");
                _environmentHostColliders.Add(_hostCameraCollider);
            }
        }

        // Spawn terrain collider.
        if (_terrainCollider != null)
        {
            GameObject _hostCamCol_terrain              = null;
                       // The terrain copy shares this map's TerrainData and position and is placed
                       // in the active scene.
                       _hostCamCol_terrain              = new GameObject($"_hostCameraCollider_terrain");
            TerrainCollider _terrainCollider 
                = _hostCamCol_terrain.AddComponent<TerrainCollider>();
            _terrainCollider.terrainData                = this._terrainCollider.terrainData;
            SceneManager.MoveGameObjectToScene(_hostCamCol_terrain, SceneManager.GetActiveScene());
            _hostCamCol_terrain.layer                   = LayerMask.NameToLayer("Ground");
            _hostCamCol_terrain.transform.position      = this._terrainCollider.gameObject.transform.position;
            
            _environmentHostColliders.Add(_hostCamCol_terrain);
        }
    }
    
    [ServerCallback]
    public void Destroy_HostCameraColliders()
    {
        if(!NetworkServer.active)
            return;
        
        // Destroys the objects only; Handle_HostCameraColliders clears the list itself afterwards.
        if (_environmentHostColliders.Count <= 0) 
            return;
        
        for (int i = 0; i < _environmentHostColliders.Count; i++)
        {
            Destroy(_environmentHostColliders[i]);
        }
    }

    void Handle_VisualSettings()
    {
        if (!CameraFunction._current)
            return;

        if (!Player._mainPlayer)
            return;

        // True for a peer that is both server and client, which can have several instances loaded
        // at once.
        bool isHost = isServer && isClient;
        if (isHost)
        {
            // We put the terrain into different scenes if needed to imitate static, but because the terrain
            // Doesn't move, it's like it's always there on the main map. so we need to turn off the colliders
            // to make everything seamless.
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
            {
                if (_terrainCollider)
                {
                    _terrainCollider.gameObject.SetActive(false);
                }
                // Disables the skybox camera and every Light under the environment group, then
                // stops. Each frame the player is back, all are re-enabled.
                _skyboxCamera.enabled = false;
                
                Light[] _directionalLights = _environmentGroup.GetComponentsInChildren<Light>();
                foreach (Light light in _directionalLights)
                {
                    light.enabled = false;
                }
                return;
            }

            // Turn on terrain if back on scene.
            if (_terrainCollider)
            {
                _terrainCollider.gameObject.SetActive(true);
            }
            _skyboxCamera.enabled = true;

            Light[] _directionalLightObjs = _environmentGroup.GetComponentsInChildren<Light>();
            foreach (Light light in _directionalLightObjs)
            {
                light.enabled = true;
            }
        }

        // Sets the client's current loaded instance to this for the day / night cycle visuals.
        if (isHost)
        {
            // The host points InGameUI at the instance its player is in; a plain client sets it
            // from any instance that reaches here.
            if (Player._mainPlayer.gameObject.scene == gameObject.scene)
            {
                InGameUI._current._setInstance = this;
            }
        }
        else
        {
            InGameUI._current._setInstance = this;
        }
        
        // Runs first so a buffering player gets the targets at once; the lerps below then start
        // from those values.
        Handle_VisualTransitions();

        if (_isCurrentlyNight)
        {
            // Each frame closes a fraction of the remaining gap equal to smoothing × deltaTime.
            // With smoothing 2 at 60 fps, t ≈ 0.033, so about 3.3% per frame, approaching the
            // target with no fixed end time.
            _skyboxCamera.backgroundColor = Color.Lerp(_skyboxCamera.backgroundColor, _mapVisuals._skySolidNightColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
            if (_directionalLightObj) _directionalLightObj.transform.rotation = Quaternion.Lerp(_directionalLightObj.transform.rotation, Quaternion.Euler(_mapVisuals._directionalLightNightRotation), _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
        }
        else
        {
            _skyboxCamera.backgroundColor = Color.Lerp(_skyboxCamera.backgroundColor, _mapVisuals._skySolidColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
            if (_directionalLightObj) _directionalLightObj.transform.rotation = Quaternion.Lerp(_directionalLightObj.transform.rotation, Quaternion.Euler(_originDirectionalLightRotation), _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
        }

        Handle_RenderSettings();
        Handle_AmbientLightSettings();
        Handle_ParticleWeather();
    }
    
    void Handle_VisualTransitions()
    {
        // Acts only while Player._mainPlayer._bufferingStatus is set. It snaps sky, light, ambient
        // and fog to the current targets and sets weather volume to 0.45, skipping the eased
        // transition.
        if (!Player._mainPlayer._bufferingStatus)
            return;

        if (_isCurrentlyNight)
        {
            _skyboxCamera.backgroundColor = _mapVisuals._skySolidNightColor;
            if (_directionalLightObj)
            {
                _directionalLightObj.transform.rotation = Quaternion.Euler(_mapVisuals._directionalLightNightRotation);
                _directionalLightObj.color = _mapVisuals._directionalLightNightColor;
            }
            RenderSettings.ambientSkyColor = _mapVisuals._ambientNightColor;
            RenderSettings.fogColor = _mapVisuals._skySolidNightColor;
        }
        else
        {
            _skyboxCamera.backgroundColor = _mapVisuals._skySolidColor;
            if (_directionalLightObj)
            {
                _directionalLightObj.transform.rotation = Quaternion.Euler(_originDirectionalLightRotation);
                _directionalLightObj.color = _mapVisuals._directionalLightColor;
            }
            RenderSettings.ambientSkyColor = _mapVisuals._ambientColor;
            RenderSettings.fogColor = _mapVisuals._skySolidColor;
        }

        if (_isWeatherEnabled)
        {
            _weatherASrc.volume = 0.45f;
        }
    }
    
    void Handle_DayNightCycle()
    {
        if (!_mapVisuals._allowDayNightCycle)
            return;
        
        // Copies the hub map's state each frame instead of running a timer, so
        // GameManager._current._loadedHubScene must be set.
        if (_copyHubMapConditions)
        {
            Network_isCurrentlyNight = GameManager._current._loadedHubScene._isCurrentlyNight;
            return;
        }
        // A non-positive interval disables cycling. With an interval of 300 s, the buffer counts
        // up for about 300 s, then night flips and the count restarts at zero.
        if (_mapVisuals._dayNightCycleIntervalBuffer <= 0f)
            return;
        
        if (_currentDayNightCycleBuffer < _mapVisuals._dayNightCycleIntervalBuffer)
        {
            _currentDayNightCycleBuffer += Time.deltaTime;
        }
        else
        {
            _currentDayNightCycleBuffer         = 0f;
            Network_isCurrentlyNight = !_isCurrentlyNight;
        }
    }
    
    void Handle_Weather()
    {
        if (!_mapVisuals._weatherParticleSystem)
            return;

        // Mirrors the hub's weather each frame instead of rolling, with the same hub requirement
        // as the day/night copy.
        if (_copyHubMapConditions)
        {
            Network_isWeatherEnabled = GameManager._current._loadedHubScene._isWeatherEnabled;
            return;
        }
        
        // A chance of 0 or less disables rolls entirely.
        if (_mapVisuals._chanceForWeather <= 0)
            return;
       
        if (_currentWeatherIntervalBuffer < _mapVisuals._weatherIntervalBuffer)
        {
            _currentWeatherIntervalBuffer += Time.deltaTime;
        }
        else
        {
            _currentWeatherIntervalBuffer   = 0f;
            Handle_WeatherConditions();
        }
    }
    
    void Handle_WeatherConditions()
    {
        // Range(0, 100) yields 0–99 and the test is inclusive, so a chance of 30 passes on 31 of
        // 100 values. A pass toggles weather rather than forcing it on.
        int _randomIndex = Random.Range(0, 100);
        if (_randomIndex <= _mapVisuals._chanceForWeather)
        {
            Network_isWeatherEnabled = !_isWeatherEnabled;
        }
    }

    void OnDrawGizmos()
    {
        // Editor-only marker icon, drawn 1.5 units above the object.
        Gizmos.DrawIcon(transform.position + (Vector3.up * 1.5f), "_mapInstanceIco", false); 
    }

    void Handle_RenderSettings()
    {
        // With fog off, only the fog flag is written; mode, density and color keep their last
        // values.
        RenderSettings.fog        = _mapVisuals._enableFog;
        if (!_mapVisuals._enableFog)
            return;
        
        RenderSettings.fogMode    = _mapVisuals._fogMode;
        // The map's _skybox_fogDensity goes to the global RenderSettings, and _mainCam_fogDensity
        // to the component on the skybox camera.
        RenderSettings.fogDensity = _mapVisuals._skybox_fogDensity;

        if (_skyboxCamFogParams)
        {
            _skyboxCamFogParams.fogDensity = _mapVisuals._mainCam_fogDensity;
        }

        if (_isCurrentlyNight)
        {
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, _mapVisuals._skySolidNightColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
        }
        else
        {
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, _mapVisuals._skySolidColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
        }
    }

    void Handle_AmbientLightSettings()
    {
        // Forces flat ambient mode so ambientSkyColor alone sets the ambient light.
        RenderSettings.ambientMode      = AmbientMode.Flat;

        if (_isCurrentlyNight)
        {
            RenderSettings.ambientSkyColor   = Color.Lerp(RenderSettings.ambientSkyColor, _mapVisuals._ambientNightColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
        }
        else
        {
            RenderSettings.ambientSkyColor  = Color.Lerp(RenderSettings.ambientSkyColor, _mapVisuals._ambientColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime); 
        }
        
        if (_directionalLightObj)
        {
            if (_isCurrentlyNight)
            {
                _directionalLightObj.color   = Color.Lerp(_directionalLightObj.color, _mapVisuals._directionalLightNightColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime);
            }
            else
            {
                _directionalLightObj.color  = Color.Lerp(_directionalLightObj.color, _mapVisuals._directionalLightColor, _mapVisuals._dayNightCycleTransitionSmoothing * Time.deltaTime); 
            }
        }  
    }

    void Handle_ParticleWeather()
    {
        if (!_mapVisuals._weatherParticleSystem)
            return;
        
        if (_isWeatherEnabled)
        {
            // Keeps the weather particles over the player at a fixed height of 235.5, following
            // only X and Z.
            Vector3 pos = Player._mainPlayer.gameObject.transform.position;
            pos.y = 235.5f;
            _mapVisuals._weatherParticleSystem.gameObject.transform.position = pos;
            // Fades in at rate 0.075 and out at 0.30, so weather audio fades out four times
            // faster. At 60 fps, fade-in closes about 0.125% of the gap per frame.
            _weatherASrc.volume = Mathf.Lerp(_weatherASrc.volume, 0.45f, 0.075f * Time.deltaTime);
        }
        else
        {
            _weatherASrc.volume = Mathf.Lerp(_weatherASrc.volume, 0f, 0.30f * Time.deltaTime);
        }
    }
    #endregion
}
