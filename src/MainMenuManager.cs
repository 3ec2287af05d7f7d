/*
 * Owns the main menu's state machine. Set_MenuCondition is the one switch: it turns UI roots and
 * the menu camera on or off, sets fog and ambient light per screen, and seeds the select or
 * creation screens. The rest of the class saves and loads host settings, starts a solo host, a
 * listening host or a dedicated server, and connects as a client. A successful connection hands
 * over to CharacterSelectManager.Send_CharacterFile.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Mirror;

public class MainMenuManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake with no check, so the last MainMenuManager to wake becomes the shared instance.
	/// </summary>
	public static MainMenuManager _current { get; private set; }
	private CharacterSelectManager _characterSelectManager = null;

	[Header("Main Menu Management")]
	public MainMenuCondition _mainMenuCondition = MainMenuCondition.MainMenu;
	public NetworkInitCondition _networkInitCondition = NetworkInitCondition.Singleplayer;
	[SerializeField] private Camera _mainMenuCamera = null;
	[SerializeField] private Text _versionDisplayText = null;

	[Header("UI Canvas Objects")]
	[SerializeField] private GameObject _mainMenuParentObject = null;
	[SerializeField] private GameObject _mainMenuCanvasObject = null;
	[SerializeField] private GameObject _mainMenuSelectionBarObject = null;

	[Header("Server Host Window")]
	[SerializeField] private InputField _serverNameInput = null;
	[SerializeField] private InputField _serverPasswordInput = null;
	[SerializeField] private InputField _serverPortInput = null;
	[SerializeField] private InputField _serverMaxConnectionsInput = null;

	[SerializeField] private InputField _serverMotd1Input = null;
	[SerializeField] private InputField _serverMotd2Input = null;
	[SerializeField] private InputField _serverMotd3Input = null;

	[Header("Server Join Prompt")]
	public MenuElement _joinServerElement = null;
	/// <summary>
	/// Copied from the password field only after a connection succeeds, and cleared whenever the
	/// main menu is shown.
	/// </summary>
	public string _inputPassword = string.Empty;
	[SerializeField] private InputField _ipAddressField = null;
	[SerializeField] private InputField _passwordField = null;

	[Header("Effects")]
	[SerializeField] private Color _mainMenuFogColor = Color.white;
	[SerializeField] private Color _mainMenuAmbientColor = Color.white;
	[SerializeField] private float _mainMenuFogDensity = 0.025f;

	[Space]
	[SerializeField] private Color _characterSelectFogColor = Color.white;
	[SerializeField] private Color _characterSelectAmbientColor = Color.white;
	[SerializeField] private float _characterSelectFogDensity = 0.025f;

	public GameObject _inGameUIObject;
	public GameObject _inGameMenuUIObject;
	public GameObject _characterMenuParentObject;
	public GameObject _characterSelectUIObject;
	public GameObject _characterCreationUIObject;


	private void Awake()
	{
		_characterSelectManager = GetComponent<CharacterSelectManager>();
		_current = this;
	}

	private void Start() => Set_MenuCondition((int)MainMenuCondition.MainMenu);

	public void Reset_MainMenuConditions() => Set_MenuCondition((int)MainMenuCondition.MainMenu);

	public void Quit_Game() => Application.Quit();

	public void Set_MenuCondition(int _index)
	{
		// The int comes straight from callers, often UI events, and is cast to the enum without a
		// range check.
		_mainMenuCondition = (MainMenuCondition)_index;
		_mainMenuCamera.enabled = _mainMenuCondition == MainMenuCondition.MainMenu;

		_mainMenuParentObject.SetActive(_mainMenuCondition == MainMenuCondition.MainMenu);
		_inGameUIObject.SetActive(_mainMenuCondition == MainMenuCondition.In_Game);
		_inGameMenuUIObject.SetActive(_mainMenuCondition == MainMenuCondition.In_Game);
		_characterMenuParentObject.SetActive(_mainMenuCondition == MainMenuCondition.CharacterSelect || _mainMenuCondition == MainMenuCondition.CharacterCreation);
		_characterSelectUIObject.SetActive(_mainMenuCondition == MainMenuCondition.CharacterSelect);
		_characterCreationUIObject.SetActive(_mainMenuCondition == MainMenuCondition.CharacterCreation);

		// Returning to the main menu resets fog, frees the cursor, clears the join fields and
		// reloads the saved host settings.
		if (_mainMenuCondition == MainMenuCondition.MainMenu)
		{
			RenderSettings.fog = this.enabled;
			RenderSettings.fogDensity = _mainMenuFogDensity;
			RenderSettings.fogColor = _mainMenuFogColor;
			RenderSettings.ambientMode = AmbientMode.Trilight;
			RenderSettings.ambientSkyColor = _mainMenuAmbientColor;

			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			_mainMenuCanvasObject.SetActive(true);
			_mainMenuSelectionBarObject.SetActive(true);

			_versionDisplayText.text = Application.version;
			_ipAddressField.text = string.Empty;
			_passwordField.text = string.Empty;
			_inputPassword = string.Empty;

			ProfileDataManager._current.Load_HostSettingsData();
		}
		else
		{
			_mainMenuCanvasObject.SetActive(false);
			_mainMenuSelectionBarObject.SetActive(false);
		}

		if (_mainMenuCondition == MainMenuCondition.CharacterSelect)
		{
			RenderSettings.fog = this.enabled;
			RenderSettings.fogDensity = _characterSelectFogDensity;
			RenderSettings.fogColor = _characterSelectFogColor;
			RenderSettings.ambientMode = AmbientMode.Trilight;
			RenderSettings.ambientSkyColor = _characterSelectAmbientColor;

			// Re-applies the stored file index so the selected slot's data is loaded again on
			// entry.
			ProfileDataManager._current.Set_FileIndex(ProfileDataManager._current._SelectedFileIndex);

			_characterSelectManager.Reset_CameraRotation();
		}

		if (_mainMenuCondition == MainMenuCondition.CharacterCreation)
		{
			CharacterCreationManager i_createManager = GetComponent<CharacterCreationManager>();
			i_createManager.SelectCustomizationTab(0);
			// Random.Range with ints leaves out the upper bound, so the race index lies between 0
			// and Length-1.
			i_createManager.SelectRace(UnityEngine.Random.Range(0, i_createManager._raceDisplayModels.Length));
			i_createManager.ClearCharacterNameInputField();
			i_createManager.Randomize_BodySliders();
			i_createManager.Randomize_ColorSliders();
		}
	}

	/// <summary>
	/// If a number field fails to parse, including when it is empty, the stored value is kept. For
	/// example, a port of "abc" keeps the saved port.
	/// </summary>
	public void Save_HostSettingsToProfile()
	{
		ServerHostSettings_Profile i_data = new ServerHostSettings_Profile()
		{
			_serverName = this._serverNameInput.text,
			_serverPassword = this._serverPasswordInput.text,
			_maxAllowedConnections = int.TryParse(this._serverMaxConnectionsInput.text, out int i_maxConnections) ? i_maxConnections : ProfileDataManager._current._hostSettingsProfile._maxAllowedConnections,
			_serverPort = int.TryParse(this._serverPortInput.text, out int i_port) ? i_port : ProfileDataManager._current._hostSettingsProfile._serverPort,
			_motd_1 = this._serverMotd1Input.text,
			_motd_2 = this._serverMotd2Input.text,
			_motd_3 = this._serverMotd3Input.text
		};

		ProfileDataManager._current.Save_HostSettingsData(i_data);
	}

	public void Load_HostSettings()
	{
		ServerHostSettings_Profile i_data = ProfileDataManager._current._hostSettingsProfile;

		this._serverNameInput.text = i_data._serverName;
		this._serverPasswordInput.text = i_data._serverPassword;
		// Ints are shown as text with no format, so the fields parse back in
		// Save_HostSettingsToProfile.
		this._serverPortInput.text = string.Format("{0}", i_data._serverPort);
		this._serverMaxConnectionsInput.text = string.Format("{0}", i_data._maxAllowedConnections);
		this._serverMotd1Input.text = i_data._motd_1;
		this._serverMotd2Input.text = i_data._motd_2;
		this._serverMotd3Input.text = i_data._motd_3;
	}

	/// <summary>
	/// The int is cast to NetworkInitCondition, which selects the header text and the branch taken
	/// in Select_CharacterFile.
	/// </summary>
	public void Set_HostMode(int _value) => _networkInitCondition = (NetworkInitCondition)_value;

	public void Init_SingleplayerHost()
	{
		if (NetworkServer.active) return;
		// With dontListen set, the server takes no remote connections and only the local host
		// client joins.
		NetworkServer.dontListen = true;
		AtlyssNetworkManager._current._inSoloMode = true;
		AtlyssNetworkManager._current._inServerMode = false;
		AtlyssNetworkManager._current.StartHost();
	}

	public void Init_MultiplayerHost()
	{
		if (NetworkServer.active) return;
		AtlyssNetworkManager._current._inSoloMode = false;
		AtlyssNetworkManager._current._inServerMode = false;
		AtlyssNetworkManager._current.StartHost();
	}

	/// <summary>
	/// A dedicated server has no local player, so the menu moves to ServerMenu rather than
	/// character select.
	/// </summary>
	public void Init_MultiplayerServer()
	{
		if (NetworkServer.active) return;
		AtlyssNetworkManager._current._inSoloMode = false;
		AtlyssNetworkManager._current._inServerMode = true;
		AtlyssNetworkManager._current.StartServer();
		Set_MenuCondition((int)MainMenuCondition.ServerMenu);
	}

	/// <summary>
	/// Any connected, connecting or active client state blocks a new attempt, so only one
	/// Attempt_Connection runs at a time.
	/// </summary>
	public void Connect_ToServer()
	{
		if (NetworkClient.isConnected) return;
		if (NetworkClient.isConnecting) return;
		if (NetworkClient.active) return;
		StartCoroutine(this.Attempt_Connection());
	}

	private IEnumerator Attempt_Connection()
	{
		string _setAddress = this._ipAddressField.text;
		// An empty address falls back to localhost.
		if (string.IsNullOrEmpty(_setAddress)) _setAddress = "localhost";

		HostConsole._current.Init_NetworkStatusMessage(string.Concat("Attempting to connect to ", _setAddress, " (F2 Cancels)"));
		// The short wait lets the status message show before StartClient.
		yield return new WaitForSeconds(0.35f);

		// Checked again after the wait so an address of only spaces also falls back to localhost.
		if (string.IsNullOrWhiteSpace(this._ipAddressField.text)) _setAddress = "localhost";
		AtlyssNetworkManager._current.networkAddress = _setAddress;
		AtlyssNetworkManager._current.StartClient();

		// Checked once per frame until Mirror finishes connecting; F2 stops the client and ends
		// the attempt with no further message.
		while (NetworkClient.isConnecting)
		{
			if (Input.GetKeyDown(KeyCode.F2))
			{
				AtlyssNetworkManager._current.StopClient();
				NetworkClient.Disconnect();
				yield break;
			}
			yield return null;
		}

		if (NetworkClient.isConnected)
		{
			HostConsole._current.Init_NetworkStatusMessage("Connection successful! Verifying...");
			// The password is captured only now, just before the character file is sent.
			this._inputPassword = this._passwordField.text;
			this._characterSelectManager.Send_CharacterFile();
		}
		else
		{
			// A failed connection shows the address tried and returns to the main menu.
			HostConsole._current.Init_NetworkStatusMessage("Connection to server failed. (" + _setAddress + ")");
			this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
		}
	}
}
