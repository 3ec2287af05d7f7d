/*
 * Moves an interacting player either to another scene or to a spawn point inside the current
 * scene. The server changes the synced _isPortalOpen flag through Enable_Portal. Each frame,
 * clients use that flag to play or stop the particle effect, and they enable the light and audio
 * only when the local player is in the portal's scene. On the server, OnInteract ignores closed
 * portals, tries the sub-scene route first and falls back to the local teleport.
 */
using Mirror;
using UnityEngine;

public class Portal : NetworkBehaviour, IInteractable
{
    [Header("SubScene Portal")]
    public ScenePortal _scenePortal;

    [Header("Portal Entity")] 
    [SerializeField] private ParticleSystem _portalEffect = null;
    [SerializeField] private Light _portalLight = null;
    [SyncVar] public bool _isPortalOpen = true;

    [Header("Local Portal")]
    [SerializeField] private Transform _localSpawnLocation = null;

    void Update() => Handle_PortalEffect();

    [ClientCallback]
    void Handle_PortalEffect()
    {
        if (!NetworkClient.active) return;
        if (_isPortalOpen)
        {
            if (!_portalEffect.isEmitting)
                _portalEffect.Play();
        }
        else _portalEffect.Stop();

        if (Player._mainPlayer)
        { 
            GetComponentInChildren<AudioSource>().enabled = gameObject.scene == Player._mainPlayer.gameObject.scene;
            _portalLight.enabled = gameObject.scene == Player._mainPlayer.gameObject.scene;
        }
    }

    [ServerCallback]
    public void OnInteract(NetworkIdentity _netID)
    {
        if (!NetworkServer.active) return;
        if (!_isPortalOpen) return;

        MapInstancingManager _mapInstanceManager = AtlyssNetworkManager._current._mapInstanceManager;
        Player _player = _netID.GetComponent<Player>();

        // A non-empty sub-scene takes precedence, so a local spawn location set on the same portal
        // is ignored.
        if (_scenePortal._subScene != string.Empty)
        {
            _mapInstanceManager.Init_SendPeer_ToScene(_netID.connectionToClient, _player.gameObject.scene.path, _scenePortal._subScene, _scenePortal._spawnPointTag);
            return;
        }

        if (_localSpawnLocation)
        {
            NetworkTransform _trans = _player.GetComponent<NetworkTransform>();
            CharacterController _cc = _player.GetComponent<CharacterController>();
            // The player's character controller stays disabled while the teleport RPC is issued
            // and is enabled again right after it.
            _cc.enabled = false;

            // Teleport Target Player.
            _trans.RpcTeleport(_localSpawnLocation.position, _localSpawnLocation.rotation);
            _cc.enabled = true;
            return;
        }

        Debug.LogWarning("No subscene or local instance position applied to this portal.");
    }

    [ServerCallback]
    public void Enable_Portal(bool _isTrue)
    {
        if (!NetworkServer.active) return;
        _isPortalOpen = _isTrue;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position + Vector3.up * 4.5f, "_portalIco", false);
    }
}

/// <summary>
/// Target scene and spawn point tag used for travel to a sub-scene.
/// </summary>
[System.Serializable]
public class ScenePortal
{ 
    [Scene]
    public string _subScene = string.Empty;
    public string _spawnPointTag = "New Tag";
}
