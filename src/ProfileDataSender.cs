/*
 * Carries a player's character file from client to server and builds the player there. On the
 * client, Client_SendCharacterFileData waits until the connection is ready and sends one
 * PlayerProfileDataMessage. On the server, the handler registered by Init_RegisterProfileMessage
 * checks the server password. Assign_PlayerData then creates the player object and applies stats,
 * visuals, inventory, stat calculations and skills in that order. It pauses between steps, stops
 * if the connection has gone, and ends by sending the player to the hub map through
 * MapInstancingManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Mirror;

public class ProfileDataSender : MonoBehaviour
{
    AtlyssNetworkManager _nM;

    void Awake()
    {
        // An AtlyssNetworkManager is required on the same GameObject. Its playerPrefab and map
        // instance manager are used on the server side.
        _nM = GetComponent<AtlyssNetworkManager>();
    }

    public void Init_RegisterProfileMessage()
    {
        // The true argument is Mirror's requireAuthentication flag, so only authenticated
        // connections reach this handler.
        NetworkServer.RegisterHandler<PlayerProfileDataMessage>(OnReceive_PlayerProfileData, true);
    }

    /// <summary>
    /// Client-side guard against overlapping sends. It stays set from the accepted call until 1.5
    /// seconds after the message goes out.
    /// </summary>
    bool _isSendingData = false;

    #region Character Data Provider
    /// <summary>
    ///     Begins the process to send profile data to the server.
    /// </summary>
    public void Client_SendCharacterFileData()
    {
        // Calls made while a send is pending are ignored, so the load screen and the coroutine
        // start once per accepted call.
        if (_isSendingData) return;

        StartCoroutine(Init_ClientConnectionToServer());

        LoadSceneManager._current.Init_LoadScreen();

        _isSendingData = true;
    }


    /// <summary>
    ///     Checks if the connection to the server is ready. Once it is, will send the character data through.
    /// </summary>
    /// <returns></returns>
    IEnumerator Init_ClientConnectionToServer()
    {
        // Polls each frame until the client is ready. The guard stays set meanwhile, so further
        // calls do nothing.
        while (!NetworkClient.ready)
        {
            yield return null;
        }

        OnSend_CharacterFileData();

        yield return new WaitForSeconds(1.5f);

        _isSendingData = false;
    }

    /// <summary>
    ///     Sets up profile data and sends it through to the server.
    /// </summary>
    void OnSend_CharacterFileData()
    {
        ProfileDataManager _fileManager = ProfileDataManager._current;
        PlayerProfileDataMessage _message;

        // The password typed in the main menu travels with the profile. The server compares it
        // only when it has a password set.
        _message._sentPassword = MainMenuManager._current._inputPassword;

        _message._nickName = _fileManager._characterFile._nickName;
        _message._currency = _fileManager._characterFile._currency;
        _message._isAltWeaponEquipped = _fileManager._characterFile._isAltWeaponEquipped;
        _message._statsProfile = _fileManager._characterFile._statsProfile;
        _message._inventoryProfile = _fileManager._characterFile._inventoryProfile;
        _message._appearanceProfile = _fileManager._characterFile._appearanceProfile;
        _message._skillsProfile = _fileManager._characterFile._skillsProfile;

        NetworkClient.connection.Send(_message);
    }
    #endregion

    #region Server Profile Assignment
    void OnReceive_PlayerProfileData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        // The check is skipped when the server has no password or the connection's address is
        // "localhost". A mismatch logs the event and disconnects before any player object is
        // created.
        if (!string.IsNullOrEmpty(AtlyssNetworkManager._current._serverPassword)
            && _conn.address != "localhost")
        {
            if (_message._sentPassword != AtlyssNetworkManager._current._serverPassword)
            {
                HostConsole._current.New_LogMessage(string.Format("connection ID {0} disconnected, incorrect password was recieved.", _conn.connectionId));

                _conn.Disconnect();

                return;
            }
        }

        StartCoroutine(Assign_PlayerData(_conn, _message));
    }

    IEnumerator Assign_PlayerData(NetworkConnectionToClient _conn, PlayerProfileDataMessage _message)
    {
        HostConsole._current.New_LogMessage(string.Format("Profile player data recieved from connection ID {0}.", _conn.connectionId));

        // Each stage waits 0.65 seconds and then confirms that the connection ID is still in the
        // server's table, ending the sequence if the client has left. Six waits add up to about
        // 3.9 seconds before the hub transfer.
        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        GameObject _pObj = Instantiate(_nM.playerPrefab);
        Player _pPlayer = _pObj.GetComponent<Player>();

        /// <summary>
        ///     Set up Player components.
        /// </summary>
        PlayerInventory _pInventory = _pPlayer.GetComponent<PlayerInventory>();
        PlayerCombat _pCombat = _pPlayer.GetComponent<PlayerCombat>();
        PlayerStats _pStats = _pPlayer.GetComponent<PlayerStats>();
        PlayerVisual _pVisual = _pPlayer.GetComponent<PlayerVisual>();
        PlayerCasting _pCasting = _pPlayer.GetComponent<PlayerCasting>();

        // Loading and connecting conditions are set before the object is bound to the connection.
        _pPlayer.Network_currentGameCondition = GameCondition.Loading_Game;
        _pPlayer.Network_currentPlayerCondition = PlayerCondition.Connecting;

        // The new object becomes the connection's player, and the connection is marked ready on
        // the server before any profile data is applied.
        NetworkServer.AddPlayerForConnection(_conn, _pObj);
        NetworkServer.SetClientReady(_conn);

        /// <summary>
        ///     Set up Profile data
        /// </summary>
        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        Assign_PlayerStats(_pPlayer, _pStats, _message);

        HostConsole._current.New_LogMessage(string.Format("[ID {0}] Stats profile applied for {1}.", _conn.connectionId, _pPlayer._nickname));

        HostConsole._current.New_LogMessage(string.Format("[ID {0}] {1} connected to the server.", _conn.connectionId, _pPlayer._nickname));
        // The peer list entry is keyed by the connection ID, which is the number the kick command
        // later matches.
        HostConsole._current.Create_PeerListEntry(_conn.connectionId, _pPlayer);

        // Solo mode skips the broadcast notice but still writes the log lines above.
        if (!AtlyssNetworkManager._current._inSoloMode)
        {
            HostConsole._current.Init_ServerMessage(_pPlayer._nickname + " connected to the server.");
        }

        // For example, the object is named "Rook (connID: 2)".
        _pObj.name = string.Format("{0} (connID: {1})", _pPlayer._nickname, _conn.connectionId);

        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        Assign_PlayerVisual(_pVisual, _message);

        HostConsole._current.New_LogMessage(string.Format("[ID {0}] Visual profile applied for {1}.", _conn.connectionId, _pPlayer._nickname));

        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        Assign_PlayerInventory(_pInventory, _message);

        _pCombat.Network_isUsingAltWeapon = _message._isAltWeaponEquipped;

        HostConsole._current.New_LogMessage(string.Format("[ID {0}] Inventory profile applied for {1}.", _conn.connectionId, _pPlayer._nickname));

        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        // Without a PlayerStats component the sequence ends here, so skills and the scene transfer
        // never happen.
        if (_pStats)
        {
            _pStats.Apply_StatCalculations();
            HostConsole._current.New_LogMessage(string.Format("[ID {0}] Initial Stat calculations applied for {1}.", _conn.connectionId, _pPlayer._nickname));
        }
        else yield break;


        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        Assign_PlayerSkill(_pPlayer, _pCasting, _message);

        HostConsole._current.New_LogMessage(string.Format("[ID {0}] Skills applied for {1}.", _conn.connectionId, _pPlayer._nickname));

        yield return new WaitForSeconds(0.65f);

        if (!NetworkServer.connections.ContainsKey(_conn.connectionId)) yield break;

        // With no instances loaded, the hub load starts here. SendPeer_ToScene also loads the
        // destination if the list is still empty after its own 1.35-second wait.
        if (_nM._mapInstanceManager._loadedInstances.Count <= 0)
        {
            _nM._mapInstanceManager.Init_LoadSubScene(_nM._mapInstanceManager._hubMap);
        }

        // An empty old scene means no unload message is sent to this newly joined client.
        _nM._mapInstanceManager.Init_SendPeer_ToScene(_conn, string.Empty, _nM._mapInstanceManager._hubMap, _nM._mapInstanceManager._hubMainSpawnPointTag);

        yield break;
    }

    void Assign_PlayerStats(Player _player, PlayerStats _pStats, PlayerProfileDataMessage _message)
    {
        /// <summary>
        ///     Stat profile assignment.
        /// </summary>
        PlayerStats_Profile _statsProfile = _message._statsProfile;

        string _nameReply = _message._nickName;

        // A blank name, or one containing '<' or '>', becomes the literal "null". For example,
        // "<b>Rook</b>" becomes "null", while "Rook" is kept.
        if (string.IsNullOrWhiteSpace(_nameReply) || _nameReply.Contains('<') || _nameReply.Contains('>'))
        {
            _nameReply = "null";
        }

        _player.Network_nickname = _nameReply;

        _pStats.Network_currentLevel = _statsProfile._currentLevel;

        _pStats.Network_currentExp = _message._statsProfile._currentExp;

        _pStats.Network_currentBaseClassID = _statsProfile._baseClassID;

        _pStats.Network_currentSubClassID = _statsProfile._subClassID;

        _pStats.Network_currentSkillPoints = _statsProfile._skillPoints;

        _pStats.Network_currentAttributePoints = _statsProfile._attributePoints;

        _pStats.Network_baseStatStruct = _message._statsProfile._baseStatStruct;

        // The loop writes into _syncAttributes by index, so it runs after Init_AttributeListing
        // and expects that list to be at least as long as the profile's attribute array.
        _pStats.Init_AttributeListing();

        for (int i = 0; i < _message._statsProfile._attributes.Length; i++)
        {
            AttributeStruct _profileAttribute = new AttributeStruct
            {
                _attributeID = _message._statsProfile._attributes[i]._attributeID,
                _attributeName = _message._statsProfile._attributes[i]._attributeName,
                _attributeValue = _message._statsProfile._attributes[i]._attributeValue,
            };

            _pStats._syncAttributes[i] = _profileAttribute;
        }
    }

    void Assign_PlayerSkill(Player _player, PlayerCasting _pCast, PlayerProfileDataMessage _message)
    {
        // The race is looked up by the tag in the appearance profile. The server builds the skill
        // library, and for non-host players a target call has the owning client build it too,
        // using the race name.
        ScriptablePlayerRace _race = GameManager._current.LocateRace(_message._appearanceProfile._setRaceTag);

        _pCast.Init_SkillLibrary(_race, null, null);

        if (!_player._isHostPlayer)
        {
            _pCast.Target_Client_InitSkillLibrary(_race._raceName, null, null);
        }

        // One default slot is added per library entry, then the profile overwrites the leading
        // slots. Example: a library of 6 skills and a profile of 4 structs leaves slots 0–3 from
        // the profile and slots 4–5 at rank 0, outside the loadout (index -1). The profile must
        // not hold more structs than the library has skills.
        for (int i = 0; i < _pCast._skillLibrary.Count; i++)
        {
            SkillStruct _baseSlot = new SkillStruct
            {
                _skillLibraryIndex = i,
                _rank = 0,
                _loadoutIndex = -1,
                _isAppliedToLoadout = false
            };

            _pCast._syncSkills.Add(_baseSlot);
        }

        PlayerCasting_SkillsProfile _cProfile = _message._skillsProfile;

        for (int i = 0; i < _cProfile._skillStructs.Length; i++)
        {
            _pCast._syncSkills[i] = _cProfile._skillStructs[i];
        }
    }

    void Assign_PlayerInventory(PlayerInventory _pInventory, PlayerProfileDataMessage _message)
    {
        /// <summary>
        ///     Inventory profile assignment.
        /// </summary>
        _pInventory.Network_currentCurrency = _message._currency;

        // The slot limit comes from the game's stat logic, not from the client's profile.
        _pInventory.Network_maxInventoryStruct = GameManager._current._statLogics._maxInventorySlotStruct;

        // Items are appended in profile order, each copied field by field into a new ItemStruct.
        for (int i = 0; i < _message._inventoryProfile.Length; i++)
        {
            ItemStruct _newItem = new ItemStruct
            {
                _itemName = _message._inventoryProfile[i]._itemName,
                _quantity = _message._inventoryProfile[i]._quantity,
                _maxQuantity = _message._inventoryProfile[i]._maxQuantity,
                _isEquipped = _message._inventoryProfile[i]._isEquipped,
                _isAltWeapon = _message._inventoryProfile[i]._isAltWeapon,
                _slotNumber = _message._inventoryProfile[i]._slotNumber,
                _statStruct = _message._inventoryProfile[i]._statStruct
            };

            _pInventory._syncInventory.Add(_newItem);
        }
    }

    void Assign_PlayerVisual(PlayerVisual _pVisual, PlayerProfileDataMessage _message)
    {
        /// <summary>
        ///     Visual profile assignment.
        /// </summary>
        PlayerAppearance_Profile _profile = _message._appearanceProfile;

        // The skin colour profile is flattened into the four body colour fields, and setter names
        // such as _setEar map to the matching ID fields.
        PlayerAppearanceStruct _struct = new PlayerAppearanceStruct
        {
            _setRaceTag = _profile._setRaceTag,
            _armWeight = _profile._armWeight,
            _bellyWeight = _profile._bellyWeight,
            _bodyColorBrightness = _profile._setSkinColorProfile._brightness,
            _bodyColorContrast = _profile._setSkinColorProfile._contrast,
            _bodyColorHue = _profile._setSkinColorProfile._hue,
            _bodyColorSaturation = _profile._setSkinColorProfile._saturation,
            _helmDyeIndex = _profile._helmDyeIndex,
            _chestDyeIndex = _profile._chestDyeIndex,
            _capeDyeIndex = _profile._capeDyeIndex,
            _legsDyeIndex = _profile._legsDyeIndex,
            _boobWeight = _profile._boobWeight,
            _bottomWeight = _profile._bottomWeight,
            _displayBoobs = _profile._displayBoobs,
            _earID = _profile._setEar,
            _eyeID = _profile._setEye,
            _hairStyleHue = _profile._hairStyleHue,
            _hairStyleID = _profile._setHairStyle,
            _headWidth = _profile._headWidth,
            _heightWeight = _profile._heightWeight,
            _miscHue = _profile._miscHue,
            _miscID = _profile._setMisc,
            _mouthID = _profile._setMouth,
            _muzzleWeight = _profile._muzzleWeight,
            _tailID = _profile._setTail,
            _textureID = _profile._setTexture,
            _torsoWeight = _profile._torsoWeight,
            _voicePitch = _profile._voicePitch,
            _widthWeight = _profile._widthWeight,
        };

        _pVisual.Network_playerAppearanceStruct = _struct;

        PlayerSound _sound = _pVisual.GetComponent<PlayerSound>();

        /// <summary>
        ///     Below variables are server-synced. Any fields below will sync the details to spectator that observes the client.
        /// </summary>
        _sound.Network_voicePitch = _profile._voicePitch;
    }
    #endregion
}
