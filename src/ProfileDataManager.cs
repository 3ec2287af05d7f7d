// The character files (one a slot, empty slots marked) and the host settings, saved as JSON under Application.dataPath.
using System.IO;
using Mirror;
using UnityEngine;

public class ProfileDataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last ProfileDataManager to wake is the one others reach.
    /// </summary>
    public static ProfileDataManager _current { get; private set; }

    string _dataPath = string.Empty;
    CharacterSelectManager _characterSelectManager = null;

    [Header("Character Files")]
    public CharacterFile[] _characterFiles = new CharacterFile[7];
    public CharacterFile _characterFile = null;
    /// <summary>
    /// Starts at 0, so the first load selects slot 0.
    /// </summary>
    int _selectedFileIndex = 0;
    public int _SelectedFileIndex => _selectedFileIndex;

    [Header("Host Settings")]
    public ServerHostSettings_Profile _hostSettingsProfile = null;

    void Awake()
    {
        _current = this;
        _dataPath = Application.dataPath + "/profileCollections/";
        // Does nothing when the folder already exists.
        Directory.CreateDirectory(_dataPath);
    }

    void Start()
    {
        // Needs MainMenuManager._current to be assigned by the time Start runs.
        _characterSelectManager = MainMenuManager._current.GetComponent<CharacterSelectManager>();
        Load_ProfileData();
    }

    void Load_ProfileData()
    {
        for (int i = 0; i < _characterFiles.Length; i++)
        {
            string _filePath = _dataPath + "atl_characterProfile_" + i;
            // A missing slot file is written as an empty placeholder, so the read below always
            // finds a file.
            if (!File.Exists(_filePath))
                File.WriteAllText(_filePath, JsonUtility.ToJson(new CharacterFile { _isEmptySlot = true }, true));

            _characterFiles[i] = JsonUtility.FromJson<CharacterFile>(File.ReadAllText(_filePath));
        }

        // _characterFile is the same object as the array entry. Each reload builds new objects, so
        // this reference has to be taken again.
        _characterFile = _characterFiles[_selectedFileIndex];
        _characterSelectManager.Clear_SelectEntries();
        _characterSelectManager.Initialize_CharacterFiles(_characterFiles);
    }

    public void Set_FileIndex(int _index)
    {
        _selectedFileIndex = _index;
        _characterFile = _characterFiles[_index];
        _characterSelectManager.Apply_CharacterSelectDisplay();
    }

    public void Save_ProfileData()
    {
        // Without a local player, only the data already in _characterFile is written.
        if (Player._mainPlayer)
        {
            PlayerInventory _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();
            PlayerCasting _pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

            _characterFile._currency = _pInventory._currentCurrency;
            _characterFile._inventoryProfile = _pInventory._heldItems.ToArray();
            _characterFile._isAltWeaponEquipped = Player._mainPlayer.GetComponent<PlayerCombat>()._isUsingAltWeapon;

            // The stats and skill profiles are refreshed from the live components first, so the
            // skills copied on the next lines are current.
            Player._mainPlayer.GetComponent<PlayerStats>().Apply_ToStatProfile();
            _pCasting.Apply_ToSkillProfile();
            _characterFile._skillsProfile = _pCasting._playerCastProfile;

            // Loops over the saved quick slot array's length, so the action bar must have at least
            // that many slots.
            for (int i = 0; i < _characterFile._quickItemSlotProfile.Length; i++)
                _characterFile._quickItemSlotProfile[i] = QuickItemActionBarGUI._current._quickItemSlots[i]._setItemName;
        }

        // Any save marks the slot as used, even one made without a player.
        _characterFile._isEmptySlot = false;
        File.WriteAllText(_dataPath + "atl_characterProfile_" + _selectedFileIndex, JsonUtility.ToJson(_characterFile, true));
    }

    public void Delete_ProfileData()
    {
        File.Delete(_dataPath + "atl_characterProfile_" + _selectedFileIndex);
        // Reloading writes the deleted slot back as an empty placeholder. Set_FileIndex then
        // points _characterFile at that new object and refreshes the display.
        Load_ProfileData();
        Set_FileIndex(_selectedFileIndex);
    }

    public void Save_HostSettingsData(ServerHostSettings_Profile _hostSettings)
    {
        File.WriteAllText(_dataPath + "atl_hostSettingsProfile", JsonUtility.ToJson(_hostSettings, true));
        // The settings are written and then read back, so the values applied to the network
        // manager are the ones from the file.
        Load_HostSettingsData();
    }

    public void Load_HostSettingsData()
    {
        AtlyssNetworkManager _nM = AtlyssNetworkManager._current;
        TelepathyTransport _transport = _nM.GetComponent<TelepathyTransport>();
        string _filePath = _dataPath + "atl_hostSettingsProfile";

        // On the first run, the file is seeded from the network manager's current values.
        if (!File.Exists(_filePath))
        {
            ServerHostSettings_Profile _defaults = new ServerHostSettings_Profile
            {
                _serverName = _nM._serverName,
                _serverPassword = _nM._serverPassword,
                _motd_1 = _nM._serverMotd1,
                _motd_2 = _nM._serverMotd2,
                _motd_3 = _nM._serverMotd3,
                _maxAllowedConnections = _nM.maxConnections,
                _serverPort = _transport.port
            };
            File.WriteAllText(_filePath, JsonUtility.ToJson(_defaults, true));
        }

        _hostSettingsProfile = JsonUtility.FromJson<ServerHostSettings_Profile>(File.ReadAllText(_filePath));

        _nM._serverName = _hostSettingsProfile._serverName;
        _nM._serverPassword = _hostSettingsProfile._serverPassword;
        _nM._serverMotd1 = _hostSettingsProfile._motd_1;
        _nM._serverMotd2 = _hostSettingsProfile._motd_2;
        _nM._serverMotd3 = _hostSettingsProfile._motd_3;
        _nM.maxConnections = _hostSettingsProfile._maxAllowedConnections;
        // The cast keeps the low 16 bits: 7777 stays 7777, while 70000 becomes 4464.
        _transport.port = (ushort)_hostSettingsProfile._serverPort;

        // The main menu is refreshed after the values are applied.
        MainMenuManager._current.Load_HostSettings();
    }
}
