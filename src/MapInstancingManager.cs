/*
 * Keeps the server's list of loaded map instances, loads and unloads additive scenes, and moves a
 * client's player between them. SendPeer_ToScene is the main path. It parks the player in the
 * active scene and makes sure the destination is loaded. It then attaches the player to the newest
 * matching instance and finally tells the client to load the new scene and drop the old one. Every
 * method here shares _loadedInstances, and Update prunes destroyed entries from it. This class
 * never adds to the list itself, so lookups depend on each loaded scene's instance being listed
 * once its load completes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Mirror;

using UnityEngine.SceneManagement;

public class MapInstancingManager : MonoBehaviour
{
    [Header("Maps / Instancing")]

    [Scene] public string _hubMap;
    public string _hubMainSpawnPointTag = "startPoint";
    public List<MapInstance> _loadedInstances = new List<MapInstance>();
    void Update()
    {
        Iterate_LoadedInstances();
    }

    void Iterate_LoadedInstances()
    {
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            // Under Unity's object equality a destroyed MapInstance compares equal to null, so
            // this drops instances whose scenes are gone.
            if (_loadedInstances[i] == null)
            {
                _loadedInstances.RemoveAt(i);
            }
        }
    }

    /// <summary>
    ///     Loads a subscene by string name.
    /// </summary>
    /// <param name="_sceneName">Name of the scene to be loaded additively.</param>
    public void Init_LoadSubScene(string _sceneName)
    {
        StartCoroutine(Server_LoadScene(_sceneName));
    }

    IEnumerator Server_LoadScene(string _sceneName)
    {
        // Each subscene loads additively with its own 3D physics scene, so copies of one map don't
        // share physics. Yielding the operation makes the caller wait until the load completes.
        yield return SceneManager.LoadSceneAsync(_sceneName, new LoadSceneParameters
        {
            localPhysicsMode = LocalPhysicsMode.Physics3D,
            loadSceneMode = LoadSceneMode.Additive
        });
    }

    public void Init_UnloadSubScene(Scene _scene)
    {
        StartCoroutine(Server_UnloadSubScene(_scene));
    }

    /// <summary>
    ///     Unloads all additive subscenes aside from the main scene. This will also destroy camera colliders.
    /// </summary>
    public void Init_UnloadAllSubScenes()
    {
        StartCoroutine(Server_UnloadAllSubScenes());
    }

    IEnumerator Server_UnloadSubScene(Scene _scene)
    {
        AsyncOperation _aSync = SceneManager.UnloadSceneAsync(_scene);
        // Polls once per frame until the unload has finished.
        while (!_aSync.isDone) { yield return null; }
    }

    IEnumerator Server_UnloadAllSubScenes()
    {
        // Walks the list backwards and skips instances whose scene handle is no longer valid. Host
        // camera colliders are removed before each unload, and the list is cleared only after
        // every unload completes.
        for (int i = _loadedInstances.Count - 1; i >= 0; i--)
        {
            if (_loadedInstances[i]._loadedScene.IsValid())
            {
                _loadedInstances[i].Destroy_HostCameraColliders();

                yield return SceneManager.UnloadSceneAsync(_loadedInstances[i]._loadedScene);
            }
        }

        _loadedInstances.Clear();

        // Frees assets that nothing references once the scenes are gone.
        yield return Resources.UnloadUnusedAssets();
    }

    public void Init_SendPeer_ToScene(NetworkConnectionToClient _conn, string _oldScene, string _newScene, string _spawnTag)
    {
        StartCoroutine(SendPeer_ToScene(_conn, _oldScene, _newScene, _spawnTag));
    }

    IEnumerator SendPeer_ToScene(NetworkConnectionToClient _conn, string _oldScene, string _newScene, string _spawnTag)
    {
        Player _player = _conn.identity.GetComponent<Player>();

        // The player is marked as loading before the 1.35-second wait and keeps that state until
        // the very end.
        _player.Network_currentGameCondition = GameCondition.Loading_Game;

        /// <summary>
        ///     Awaits for the client to load to pass the connecting message through.
        /// </summary>
        yield return new WaitForSeconds(1.35f);

        /// <summary>
        ///     Destroys the host camera colliders of the instance the host player is leaving.
        /// </summary>
        if (_player._isHostPlayer)
        {
            // Only the instance whose scene currently holds the host player has its colliders
            // removed.
            for (int i = 0; i < _loadedInstances.Count; i++)
            {
                if (_loadedInstances[i]._loadedScene == _player.gameObject.scene)
                {

                    _loadedInstances[i].Destroy_HostCameraColliders();
                }
            }
        }

        // Moving the player into the active scene detaches it from the old instance's scene before
        // any load or move below.
        SceneManager.MoveGameObjectToScene(_player.gameObject, SceneManager.GetActiveScene());

        // With no instances loaded, the destination is loaded immediately, before the search
        // below.
        if (_loadedInstances.Count <= 0) yield return Server_LoadScene(_newScene); //no instance loaded yet. create scene now.

        // Example: with instances [A, B] and destination B, i=0 is neither a match nor the last
        // entry, and i=1 matches, so nothing new loads. With destination C, i=1 is the last entry
        // without a match, so C is loaded.
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            if (_loadedInstances[i]._loadedScene.path == _newScene) //destination scene already exists within instance.
            {
                // An instance flagged _forceAbstractInstance is not reused here; another copy of
                // the scene is loaded even though one exists.
                if (_loadedInstances[i]._forceAbstractInstance)
                {
                    yield return Server_LoadScene(_newScene);
                }
                break;
            }
            else if (i >= _loadedInstances.Count - 1) //final iteration. create scene now if not exists.
            {
                yield return Server_LoadScene(_newScene);
                break;
            }
        }

        MapInstance _newInstance = null;

        for (int i = _loadedInstances.Count - 1; i >= 0; i--) //latest first, so a freshly loaded abstract instance is used.
        {
            if (_loadedInstances[i]._loadedScene.path == _newScene)
            {
                // Only the first match from the end is used. Attaching registers the player's
                // identity in the instance's peers and places the player at the spawn point tagged
                // _spawnTag.
                _newInstance = _loadedInstances[i];

                SceneManager.MoveGameObjectToScene(_player.gameObject, _loadedInstances[i]._loadedScene);

                _loadedInstances[i]._peersInInstance.Add(_player.netIdentity);
                _loadedInstances[i].SendPeer_ToSpawnPoint(_player.gameObject, _spawnTag);

                // The zone type is read before it is overwritten. Leaving a dungeon for any other
                // zone type clears dungeon data, and arriving in a safe zone calls Replenish_All.
                bool _wasDungeonZone = _player._playerZoneType == ZoneType.Dungeon;

                _player.Network_playerZoneType = _loadedInstances[i]._zoneType;

                if (_loadedInstances[i]._zoneType != ZoneType.Dungeon
                    && _wasDungeonZone)
                {
                    _player.GetComponent<PlayerDungeoneering>().Clear_AllDungeonData();
                }

                if (_loadedInstances[i]._zoneType == ZoneType.Safe)
                {
                    _player.GetComponent<StatusEntity>().Replenish_All();
                }
                break;
            }
        }

        SceneMessage _message = new SceneMessage
        {
            sceneName = _newScene,
            sceneOperation = SceneOperation.LoadAdditive
        };

        HostConsole._current.New_LogMessage(string.Concat("Sending ", _conn.identity.GetComponent<Player>()._nickname, " to scene ", _message.sceneName, "."));
        // After telling the client to load the scene additively, the coroutine waits until the
        // connection reports ready, then another 1.25 seconds, before sending the instance's
        // object sync.
        _conn.Send(_message);

        while (!_conn.isReady)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.25f);

        _newInstance.Send_ObjectSyncUpdateMessage(_conn);

        // An empty old scene, as on the first join, skips the unload message.
        if (_oldScene != string.Empty)
        {
            SceneMessage _unloadMessage = new SceneMessage
            {
                sceneName = _oldScene,
                sceneOperation = SceneOperation.UnloadAdditive
            };

            _conn.Send(_unloadMessage);
            _unloadMessage = default;
        }

        // Game and player condition are set last, so the player becomes active only after the sync
        // and unload have been sent.
        _player.Network_currentGameCondition = GameCondition.In_Game;
        _player.Network_currentPlayerCondition = PlayerCondition.Active;
    }
}
