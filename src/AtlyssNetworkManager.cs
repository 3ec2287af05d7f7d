/*
 * Extends Mirror's NetworkManager and acts as a singleton that reacts to server and client start,
 * stop and connect callbacks. On these callbacks it reports status to HostConsole, registers
 * profile messaging and spawnable prefabs, and resets menus and scenes on shutdown. Each frame,
 * Update handles F12 to stop hosting or disconnect and fades audio on a dedicated server. It also
 * reads keystrokes from the system console into a line buffer, which is handed to HostConsole when
 * Enter is pressed. Console reading stays off until Clear_ConsoleInit runs 1.35 seconds after
 * Awake and finds a server active.
 */
using System;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class AtlyssNetworkManager : NetworkManager
{
	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance wins.
	/// </summary>
	public static AtlyssNetworkManager _current;

	public override void Awake()
	{
		base.Awake();
		_current = this;
		
		// Both components are read from this GameObject; OnStartServer and OnStopServer
		// dereference them without null checks.
		this._mapInstanceManager = base.GetComponent<MapInstancingManager>();
		this._profileDataSender = base.GetComponent<ProfileDataSender>();

		// Runs once. If no server is active at that moment, _allowConsoleInput is never set and
		// console input stays disabled for this instance.
		Invoke(nameof(Clear_ConsoleInit), 1.35f);
	}
	
	[HideInInspector]
	public MapInstancingManager _mapInstanceManager = null;
	[HideInInspector]
	public ProfileDataSender _profileDataSender = null;

	[Header("Server Information")]
	public string _serverName = "ATLYSS Server";
	public string _serverPassword = string.Empty;
	
	public string _serverMotd1 = string.Empty;
	public string _serverMotd2 = string.Empty;
	public string _serverMotd3 = string.Empty;

	public bool _inSoloMode = false;
	public bool _inServerMode = false;
	/// <summary>
	/// Compared by exact string match against the connection address in OnServerConnect.
	/// </summary>
	public System.Collections.Generic.List<string> _bannedAddresses = new System.Collections.Generic.List<string>();

	[Header("Network Object Registry")]
	public NetworkObjectLibrary _networkObjectLibrary;

	public void Update()
	{
		Handle_NetworkManagerControl();
		Console_GetInput();
	}

	private void Handle_NetworkManagerControl()
	{
		// A host (server plus connected client) stops both sides; a plain client only disconnects.
		// A dedicated server with no client is not affected by F12.
		if (Input.GetKeyDown(KeyCode.F12))
		{
			if(NetworkServer.active && NetworkClient.isConnected)
			{
				base.StopHost();
			}

			else if(NetworkClient.isConnected)
			{
				base.StopClient();
			}
		}

		// Only on a server with no local client in server mode: volume eases toward zero each
		// frame. At 60 fps the factor is 12.5 × 0.0167 ≈ 0.21, so about a fifth of the remaining
		// volume is removed per frame.
		if(NetworkServer.active && !NetworkClient.active && _inServerMode)
        {
			AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0F,  12.5F * Time.deltaTime);
        }
	}

	[Header("Headless Console")]

	private string _consoleInputBuffer = "";
	private bool _allowConsoleInput = false;

    private void Clear_ConsoleInit()
	{
		if(!NetworkServer.active)
		{
			return;
		}
		
		Console.Clear();

		HostConsole._current.New_InitializeServerMessage();
		this._allowConsoleInput = true;
	}

	private void ProcessInput() => HostConsole._current.Init_ServerMessage(_consoleInputBuffer);

	private void Console_GetInput()
	{
		// KeyAvailable is checked before ReadKey so the frame loop never blocks waiting for a key.
		if(!Console.KeyAvailable)
		{
			return;
		}

		if(!this._allowConsoleInput)
        {
			return;
        }

		// Any console keystroke forces volume to zero at once.
		AudioListener.volume = 0F;

		ConsoleKeyInfo keyInfo = Console.ReadKey();
        switch (keyInfo.Key)
        {
            case ConsoleKey.Backspace:
                if (_consoleInputBuffer.Length > 0)
                {
                    // Moves back, overwrites with a space and moves back again to erase the echoed
                    // character; does nothing on an empty buffer.
                    Console.Write("\b \b");
					_consoleInputBuffer = _consoleInputBuffer.Substring(0, _consoleInputBuffer.Length - 1);
                }
                break;
            case ConsoleKey.Enter:
                // Empty lines are ignored. A line of only spaces passes this check and reaches
                // ProcessInput as an empty string after trimming.
                if (_consoleInputBuffer.Length > 0)
                {
                    Console.WriteLine();
					_consoleInputBuffer = _consoleInputBuffer.Trim();
                    ProcessInput();
					_consoleInputBuffer = "";
                }
                break;
            default:
                // Accepts only printable ASCII from space to tilde; tabs or accented letters are
                // dropped without echo.
                if (System.Text.RegularExpressions.Regex.IsMatch(keyInfo.KeyChar.ToString(), @"[ -~]")) // Writable char regex
                {
                    Console.Write(keyInfo.KeyChar);
                    _consoleInputBuffer += keyInfo.KeyChar.ToString();
                }
                break;
        }
    }

    public override void OnStartServer()
    {
		base.OnStartServer();
		this._profileDataSender.Init_RegisterProfileMessage();
		
		HostConsole._current.New_InitializeServerMessage();

		if(!this._inSoloMode)
		{
			HostConsole._current.Init_NetworkStatusMessage(this._serverName + " succesfully hosted!");
		}
    }

    public override void OnStopServer()
    {
        base.OnStopServer();

		if(!this._inSoloMode)
		{
			HostConsole._current.Init_NetworkStatusMessage("Stopped hosting " + this._serverName + ".");
		}
		
		// Unloads sub-scenes, resets the menu and restores volume to 1, undoing the server-mode
		// fade. It then clears the log and every server message handler.
		this._mapInstanceManager.Init_UnloadAllSubScenes();
		MainMenuManager._current.Reset_MainMenuConditions();

		AudioListener.volume = 1F;
		HostConsole._current.Clear_Log(); NetworkServer.ClearHandlers();
    }

	public override void OnStartClient()
    {
        base.OnStartClient();
		this.Register_NetworkPrefabs();
    }

	/// <summary>
	/// Runs on every client start and reads both prefabs from _networkObjectLibrary, which must be
	/// assigned.
	/// </summary>
	private void Register_NetworkPrefabs()
	{
		NetworkObjectLibrary library = this._networkObjectLibrary;
		NetworkClient.RegisterPrefab(library._itemObject);
		NetworkClient.RegisterPrefab(library._creepObject);
	}

    public override void OnStopClient()
    {
        base.OnStopClient();

		if(!this._inSoloMode)
		{
			HostConsole._current.Init_NetworkStatusMessage("Disconnected.");
		}

		MainMenuManager._current.Reset_MainMenuConditions();
		
		// Spawners and client objects are cleared before loading build index 1.
		NetworkClient.ClearSpawners();
		NetworkClient.DestroyAllClientObjects();
		SceneManager.LoadScene(1);
    }

    public override void OnClientConnect()
    {
        base.OnClientConnect();
    }

    public override void OnServerConnect(NetworkConnectionToClient _conn)
    {
        base.OnServerConnect(_conn);
		// The base handler has already run before a banned address is disconnected.
		if (_bannedAddresses.Contains(_conn.address)) _conn.Disconnect();
    }

    public override void OnServerDisconnect(NetworkConnectionToClient _conn)
    {
        base.OnServerDisconnect(_conn);
		HostConsole._current.Destroy_PeerListEntry(_conn.connectionId);
    }
}
