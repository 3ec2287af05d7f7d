// The player on the player prefab: nickname, game / player / versus conditions, zone and action, and the local player's UI state.
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class Player : NetworkBehaviour
{
    /// <summary>
    /// Assigned in OnStartLocalPlayer to the instance this client owns.
    /// ProfileDataManager.Save_ProfileData reads it and saves only the file data when it is unset.
    /// </summary>
    public static Player _mainPlayer;

    ChatBehaviour _chatBehaviour;

    [Header("Player Info")]
    [SyncVar] public string _nickname;
    /// <summary>
    /// Copied from isServer when the local player starts, so it is true only for the hosting
    /// client's own player. Copies for other players keep false.
    /// </summary>
    public bool _isHostPlayer = false;

    [Header("Player Conditions")]
    [SyncVar(hook = nameof(OnGameConditionChange))] public GameCondition _currentGameCondition;
    [SyncVar] public PlayerCondition _currentPlayerCondition;
    [SyncVar] public VersusCondition _currentVersusCondition;
    [SyncVar] public ZoneType _playerZoneType;
    [SyncVar] public PlayerAction _currentPlayerAction;

    [Header("Player Status")]
    public bool _inUI = false;
    public bool _inChat = false;
    /// <summary>
    /// Update recomputes this every frame: true whenever the game condition is not In_Game.
    /// PlayerClimbing refuses to grab a ladder while it is true.
    /// </summary>
    public bool _bufferingStatus = true;
    public bool _isHurt = false;
    /// <summary>
    /// Update counts this down on every copy, local or not. Once it reaches zero or below, _isHurt
    /// clears the next frame.
    /// </summary>
    public float _currentHurtBuffer = 0f;
    public bool _inIFrame = false;
    /// <summary>
    /// Set by Set_IFrame and counted down like the hurt buffer. For example, Set_IFrame(0.5f) at 60
    /// fps keeps _inIFrame true for about 30 frames.
    /// </summary>
    public float _currentIFrameBuffer = 0f;

    void Awake()
    {
        _chatBehaviour = GetComponent<ChatBehaviour>();
    }

    public override void OnStartLocalPlayer()
    {
        _mainPlayer = this;
        _isHostPlayer = isServer;
    }

    void Update()
    {
        _bufferingStatus = _currentGameCondition != GameCondition.In_Game;

        if (_currentHurtBuffer > 0f) _currentHurtBuffer -= Time.deltaTime;
        else _isHurt = false;

        if (_currentIFrameBuffer > 0f) _currentIFrameBuffer -= Time.deltaTime;
        else _inIFrame = false;

        // The lines below read the local chat, console and tab menu, so only the owning client
        // works out _inChat and _inUI.
        if (!isLocalPlayer) return;

        _inChat = _chatBehaviour._focusedInChat || HostConsole._current._focusedInInput;
        _inUI = TabMenu._current._isOpen || HostConsole._current._isOpen;
    }

    void OnGameConditionChange(GameCondition _old, GameCondition _new)
    {
        // Only the owning client's hook touches the load screen, so another player's change of
        // condition does not show it here.
        if (!isLocalPlayer) return;

        if (_new == GameCondition.In_Game) LoadSceneManager._current.Disable_LoadScreen();
        else LoadSceneManager._current.Init_LoadScreen();
    }

    public void Set_IFrame(float _time)
    {
        _inIFrame = true;
        _currentIFrameBuffer = _time;
    }

    public void Player_OnDeath()
    {
        HostConsole._current.New_LogMessage($"{_nickname} has died.");
    }

    [TargetRpc]
    public void Target_SaveProfile()
    {
        // TargetRpc runs on the owning client, and this guard keeps the save to that client's own
        // player.
        if (!isLocalPlayer) return;
        ProfileDataManager._current.Save_ProfileData();
    }

    [Command]
    public void Cmd_Recall_ToHubMap()
    {
        MapInstancingManager _mapManager = AtlyssNetworkManager._current._mapInstanceManager;
        // When the player already stands in the hub, the old scene is passed as an empty string.
        // Otherwise it is the path of the scene the player object is in.
        string _oldScene = gameObject.scene.path == _mapManager._hubMap ? string.Empty : gameObject.scene.path;

        _mapManager.Init_SendPeer_ToScene(connectionToClient, _oldScene, _mapManager._hubMap, _mapManager._hubMainSpawnPointTag);
    }

    /// <summary>
    /// These setters are what server code assigns through. Each marks its own dirty bit (1, 2, 4,
    /// 16, 32) so Mirror sends the change, and the game condition setter also passes its hook.
    /// </summary>
    public string Network_nickname { get => _nickname; [param: In] set => GeneratedSyncVarSetter(value, ref _nickname, 1uL, null); }
    public GameCondition Network_currentGameCondition { get => _currentGameCondition; [param: In] set => GeneratedSyncVarSetter(value, ref _currentGameCondition, 2uL, OnGameConditionChange); }
    public PlayerCondition Network_currentPlayerCondition { get => _currentPlayerCondition; [param: In] set => GeneratedSyncVarSetter(value, ref _currentPlayerCondition, 4uL, null); }
    public ZoneType Network_playerZoneType { get => _playerZoneType; [param: In] set => GeneratedSyncVarSetter(value, ref _playerZoneType, 16uL, null); }
    public PlayerAction Network_currentPlayerAction { get => _currentPlayerAction; [param: In] set => GeneratedSyncVarSetter(value, ref _currentPlayerAction, 32uL, null); }
}
