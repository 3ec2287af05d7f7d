/*
 * Runs the host's server console as a single instance that persists across scene loads. Each frame
 * it gates and toggles the console panel, fades a short-lived network status banner, refreshes the
 * server name, password, port and connection labels, and drops stale instance rows. Typed text
 * goes from Send_ServerMessage to Init_ServerMessage. That method passes slash commands to the
 * ConsoleCommandManager on the same object, or broadcasts the text as a ServerMessage to every
 * client. Both paths append a timestamped line through New_LogMessage. Peer and instance rows are
 * built from prefabs, tracked in two lists and destroyed on disconnect.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mirror;

public class HostConsole : MonoBehaviour
{
	public static HostConsole _current { get; private set;}
	private void Awake()
	{
		// The first instance claims the singleton and survives scene loads. Later duplicates
		// destroy themselves and return before touching any fields.
		if(_current == null)
		{
			_current = this;
			DontDestroyOnLoad(this.gameObject);
		} else { Destroy(this.gameObject); return; }
		_dataPath = Application.dataPath + "/AuditLogs/";
		_cmdManager = this.GetComponent<ConsoleCommandManager>();
	}
//============================================================================//
	private AtlyssNetworkManager _nM = null;
//============================================================================//
	[Header("Host Console")]
	[SerializeField] private MenuElement _hostConsoleElement = null;
	[SerializeField] private Camera _hostConsoleCamera = null;
	/// <summary>
	/// _focusedInInput is true only while the input field has focus and the console is open.
	/// </summary>
	public bool _isOpen = false,
				_focusedInInput = false;
//============================================================================//
	[Header("Network Status Message")]
	[SerializeField] private CanvasGroup _networkStatusGroup = null;
	[SerializeField] private Text _networkStatusMessage = null;
	/// <summary>
	/// Seconds the status banner stays fully opaque after Init_NetworkStatusMessage.
	/// </summary>
	[SerializeField] private float _networkStatusTimer = 3.5f;
	/// <summary>
	/// Countdown for the banner. Above zero it holds alpha at 1, and at zero or below the fade
	/// runs.
	/// </summary>
	private float _currentNetworkStatusTimer = 0f;
//============================================================================//
	[Header("Console Log")]
	[SerializeField] private Text _consoleTextField = null;
	[SerializeField] private InputField _consoleInputField = null;
	[SerializeField] private ScrollRect _consoleLogContent = null;
	[SerializeField] private Button _consoleClearFieldButton = null,
									_consoleAuditSaveButton = null;
	private string _dataPath = string.Empty;
//============================================================================//
	[SerializeField] private Text _serverNameText = null;
	[SerializeField] private Text _serverPasswordText = null,
									_serverPortText = null,
									_serverConnectionsText = null;
//============================================================================//
	[SerializeField] private Transform _peerListContent = null;
	[SerializeField] private Transform _instanceListContent = null;
//============================================================================//
	[Header("Data Entry Lists")]
	[SerializeField] private GameObject _peerListDataEntryPrefab = null;
	[SerializeField] private GameObject _instanceListDataEntryPrefab = null;
	public List<HC_PeerListEntry> _peerListEntries = new List<HC_PeerListEntry>();
	public List<HC_InstanceListEntry> _instanceListEntries = new List<HC_InstanceListEntry>();
//============================================================================//
	private ConsoleCommandManager _cmdManager = null;
	/// <summary>
	/// A ScrollRect vertical value of 0 is the bottom of the content, so the newest log lines are
	/// shown.
	/// </summary>
	private void ScrollToBottom() => this._consoleLogContent.verticalScrollbar.value = 0.0f;
//============================================================================//
	private void Update()
	{
		this._nM = AtlyssNetworkManager._current;
		// Nothing below runs until a network manager exists, because the later steps read it.
		if(!this._nM) { return; }
//============================================================================//
		this._hostConsoleCamera.enabled = (MainMenuManager._current._mainMenuCondition == (MainMenuCondition.ServerMenu));
		this._consoleClearFieldButton.interactable = (!string.IsNullOrWhiteSpace(this._consoleTextField.text));
		this._consoleAuditSaveButton.interactable = (!string.IsNullOrWhiteSpace(this._consoleTextField.text));
		this._focusedInInput = ((this._consoleInputField.isFocused) && (_isOpen));
//============================================================================//
	 	if(this._currentNetworkStatusTimer > 0.0f) { this._networkStatusGroup.alpha = 1.0f; this._currentNetworkStatusTimer -= Time.deltaTime; } else
		{
			this._currentNetworkStatusTimer = 0.0f;
			// Eases alpha toward zero by 12.5 × deltaTime of the remaining amount per frame. At 60
			// fps that is about 21% per frame, so the banner is nearly gone within a quarter
			// second.
			this._networkStatusGroup.alpha = Mathf.Lerp( this._networkStatusGroup.alpha, 0.0f, 12.5f * Time.deltaTime );
		}
//============================================================================//
		this.Iterate_DataListEntries();
		this.Handle_HostConsoleControl();
		this.Handle_ServerInfo();
		// _isOpen is refreshed last, so Handle_HostConsoleControl sees the previous frame's state.
		// A backquote toggle therefore reaches _isOpen one frame later.
		this._isOpen = this._hostConsoleElement.isEnabled;
//============================================================================//
	}
	public void Init_NetworkStatusMessage(string _msg)
	{
		this._networkStatusMessage.text = _msg;
		this._currentNetworkStatusTimer = this._networkStatusTimer;
	}
	private void Handle_HostConsoleControl()
	{
		// Solo mode skips all console control, so in that mode the panel state is left as it is.
		if(AtlyssNetworkManager._current._inSoloMode) { return; }
		this._consoleInputField.interactable = this._isOpen;
		// Without an active server the panel is forced shut and the log is wiped.
		if(!NetworkServer.active) { this._hostConsoleElement.isEnabled = false; this._consoleTextField.text = string.Empty; return; }
		if(this._isOpen)
		{
			// Return focuses the input only if it isn't already focused. Otherwise the keypress
			// that submits text would immediately refocus the field.
			if(Input.GetKeyDown(KeyCode.Return))
			{ if(!this._consoleInputField.isFocused){ this._consoleInputField.ActivateInputField(); } }
		} else { this._consoleInputField.text = string.Empty; }
		// In server mode the panel is pinned open. Otherwise backquote toggles it, and closing it
		// resets the scroll to the bottom.
		if(this._nM._inServerMode)
		{ this._hostConsoleElement.isEnabled = true; } else
		{
			if(Input.GetKeyDown(KeyCode.BackQuote)) { this._hostConsoleElement.isEnabled = !this._hostConsoleElement.isEnabled; }
			if(!this._hostConsoleElement.isEnabled) { this._consoleLogContent.verticalScrollbar.value = 0.0f; }
		}
	}
	private void Handle_ServerInfo()
	{
		_serverNameText.text = ($"{ _nM._serverName }");
		// The password is shown in plain text. Null, empty or whitespace shows "No password".
		if(!string.IsNullOrWhiteSpace(_nM._serverPassword)) { _serverPasswordText.text = ($"Password: { _nM._serverPassword }"); }
		else { _serverPasswordText.text = ($"No password"); }
		// The port is read from the TelepathyTransport on the network manager's object.
		_serverPortText.text = ($"Port: { _nM.GetComponent<TelepathyTransport>().port } (TCP)");
		_serverConnectionsText.text = ($"Connections: { NetworkServer.connections.Count } / { NetworkServer.maxConnections }");
	}
	public void Init_ServerDisconnect()
	{
		if(!NetworkServer.active) { return; }
		this.Clear_DataEntryLists();
		// With a local client connected this is a host, so StopHost ends both sides. Otherwise
		// only the server is stopped.
		if(NetworkClient.isConnected) { _nM.StopHost(); } else _nM.StopServer();
	}
//============================================================================//
	public void Clear_Log() => this._consoleTextField.text = string.Empty;
	public void New_InitializeServerMessage()
	{
		this.New_LogMessage( $"Server ({ this._nM._serverName }) Initialized. Port: { this._nM.GetComponent<TelepathyTransport>().port }." );
		this.New_LogMessage("Type '/help' for listing of console commands.");
	} 
	public void New_LogMessage(string _message)
	{
		// Auto-scroll happens only when the view is already within 0.15 of the bottom, so a user
		// reading older lines isn't pulled down.
		bool _allowScrollInvoke = ( this._consoleLogContent.verticalScrollbar.value <= 0.15f);
		// Fields are not zero-padded: 9:05 prints as "[9:5] ".
		string _msgTimeLabel = $"[{ System.DateTime.Now.Hour }:{ System.DateTime.Now.Minute }] ";
		string _sendMessage = ($"{ _msgTimeLabel }{ _message }\n");
		this._consoleTextField.text += _sendMessage;
//============================================================================//
		Console.ForegroundColor = ConsoleColor.Yellow; Console.WriteLine($"{ _sendMessage }");
		Console.ResetColor();
//============================================================================//
		if(_allowScrollInvoke)
		{ if(IsInvoking(nameof(ScrollToBottom))) { CancelInvoke(nameof(ScrollToBottom)); } Invoke(nameof(ScrollToBottom), 0.085f); }
	}
	public void Save_AuditFile()
	{
		if(string.IsNullOrWhiteSpace(_consoleTextField.text)) { return; }
		if(!Directory.Exists(_dataPath)) { Directory.CreateDirectory(_dataPath); }
//============================================================================//
		string _dataSet = $"AuditLog_[{ System.DateTime.Now.Month }-{ System.DateTime.Now.Day }-{ System.DateTime.Now.Hour }-{ System.DateTime.Now.Minute }].rtf";
		File.WriteAllText( _dataPath + _dataSet, _consoleTextField.text );
//============================================================================//
		this.New_LogMessage( "Audit log saved. (" + _dataSet + ")." );
	}
//============================================================================//
	public void Send_ServerMessage(string _message)
	{
		// The method only acts on the frame Return goes down. A call at any other moment sends
		// nothing.
		bool _failSend = (!Input.GetKeyDown(KeyCode.Return));
		if(_failSend) { return; }
		if(!string.IsNullOrWhiteSpace(_message))
		{
			// Clearing the UI selection takes focus off the input field after sending.
			EventSystem.current.SetSelectedGameObject(null);
			bool _checkedMsg = ((_message.Contains('<')) || (_message.Contains('>')));
			// Text containing '<' or '>' is blanked, and Init_ServerMessage then returns on the
			// empty string, so such text is never sent or logged. The input field is still
			// cleared.
			if(_checkedMsg) { _message = string.Empty; }
			this.Init_ServerMessage(_message);
			this._consoleInputField.text = string.Empty;
		}
	}
	public void Init_ServerMessage(string _message)
	{
		if(_message == string.Empty) { return; }
//============================================================================//
		string[] _commandSplit = _message.Split(new char[2] { '/', ' ' });
		string[] _messageSplit = _message.Split(new char[1] { ' ' });
		string _cmdParent = string.Empty,
				_cmdChild = string.Empty;
//============================================================================//
		if(_commandSplit.Length > 1) { _cmdParent = _commandSplit[1]; }
		if(_messageSplit.Length > 1) { _cmdChild = _messageSplit[1]; }
//============================================================================//
		bool _consoleCommand = ((_cmdParent != string.Empty) && (_message.StartsWith('/')));
//============================================================================//
		if(_consoleCommand) { this.New_LogMessage(_message); _cmdManager.Init_ConsoleCommand(_cmdParent, _cmdChild); } else
		{
			ServerMessage _sendMessage = new ServerMessage { servMsg = _message };
			// Non-command text goes to every connected client as a ServerMessage and is also
			// logged locally.
			NetworkServer.SendToAll(_sendMessage);
			string _dataContent = _message ?? "";
			this.New_LogMessage(_dataContent);
		}
	}
	private void Iterate_DataListEntries()
	{
		if(!NetworkServer.active) { return; }
		// An entry is dropped when its component is gone or its NetworkIdentity has been
		// destroyed. Unity's null check treats a destroyed identity as null.
		for(int i=0;i<this._instanceListEntries.Count;i++)
		{
			if( (this._instanceListEntries[i] == null) || (this._instanceListEntries[i]._netId == null) )
			{
				if(this._instanceListEntries[i] != null) { Destroy(this._instanceListEntries[i].gameObject); }
				this._instanceListEntries.RemoveAt(i);
			}
		}
	}
	public void Clear_DataEntryLists()
	{
		// Row GameObjects are destroyed before the lists are cleared. Clearing first would lose
		// the references and leave the rows in the UI.
		for(int i=0;i<this._peerListEntries.Count;i++) { Destroy(this._peerListEntries[i].gameObject); }
		for(int i=0;i<this._instanceListEntries.Count;i++) { Destroy(this._instanceListEntries[i].gameObject); }
		this._peerListEntries.Clear();
		this._instanceListEntries.Clear();
	}
//============================================================================//
	public void Create_PeerListEntry(int _connID, Player _playerObject)
	{
		GameObject _newEntry = Instantiate(_peerListDataEntryPrefab);
		_newEntry.transform.SetParent(_peerListContent);
		// Scale is reset because SetParent keeps world-space values by default. Without this the
		// row could take on an unexpected scale under the canvas content.
		_newEntry.transform.position = Vector3.zero; _newEntry.transform.localScale = Vector3.one;
		HC_PeerListEntry _entryPointer = _newEntry.GetComponent<HC_PeerListEntry>();
		// The connection ID is the key Destroy_PeerListEntry matches on when that peer leaves.
		_entryPointer._dataID = _connID;
		_entryPointer._peerPlayer = _playerObject;
		_entryPointer._netId = _playerObject.netIdentity;
		_entryPointer.Apply_PeerDataEntry();
		this._peerListEntries.Add(_entryPointer);
	}
	public void Destroy_PeerListEntry(int _connID)
	{
		for(int i=0;i<this._peerListEntries.Count;i++)
		{
			if(this._peerListEntries[i]._dataID == _connID)
			{
				// The disconnect notice goes through Init_ServerMessage, so it is broadcast to all
				// clients and logged. The player's nickname is read before the row is destroyed.
				HostConsole._current.Init_ServerMessage(this._peerListEntries[i]._peerPlayer._nickname + " disconnected from the server.");
				Destroy(this._peerListEntries[i].gameObject);
				this._peerListEntries.RemoveAt(i);
			}
		}
	}
//============================================================================//
	public void Create_InstanceListEntry(NetworkIdentity _netId)
	{
		// A missing or destroyed identity creates no row.
		if(!_netId) { return; }
		GameObject _newEntry = Instantiate(_instanceListDataEntryPrefab);
		_newEntry.transform.SetParent(_instanceListContent);
		_newEntry.transform.position = Vector3.zero; _newEntry.transform.localScale = Vector3.one;
		HC_InstanceListEntry _entryPointer = _newEntry.GetComponent<HC_InstanceListEntry>();
		_entryPointer._netId = _netId;
		// Data is applied before the entry is registered, so Iterate_DataListEntries only ever
		// sees rows with their _netId set.
		_entryPointer.Apply_MapInstanceData();
		this._instanceListEntries.Add(_entryPointer);
	}
//============================================================================//
}
