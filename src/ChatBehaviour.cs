/*
 * Per-player chat component. The instance the local client has authority over becomes _current and
 * the sole target of the static _onChatMessage. Because of this, RPCs arriving on any player's
 * object end up in the local chatbox. Return focuses the input, and Send passes text to
 * Cmd_SendMessage. The server rejects angle brackets, logs the line and broadcasts it with
 * RpcHandleMessage, which sets the overhead text, feeds the chatbox and plays a voice clip. A
 * separate game-logic feed shares the same fade timer, and a 0.25-second input buffer suppresses
 * repeated Return handling.
 */
using Mirror;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
public class EmoteCommand
{
	public string emoteCommand;
	public int emoteAnimNum = 0;
}

public class ChatBehaviour : NetworkBehaviour
{
	private Player player = null;

	[SerializeField]
	private GameObject _chatCanvasObject = null;

	[SerializeField]
	private GameObject _chatBubble = null;

	[SerializeField]
	private TextMesh _chatTm = null;
	public bool _focusedInChat = false;

	[Header("Chat Canvas Groups")]
	[SerializeField]
	private CanvasGroup[] _chatTextGroups;

	/// <summary>
	/// Shared countdown for both the chatbox and the game-logic fade; each new message in either
	/// feed resets it to 3.5 seconds.
	/// </summary>
	private float _textFadeTimer;

	public static ChatBehaviour _current
	{
		get;
		private set;
	}

	[SerializeField]
	private CanvasGroup _chatboxTextGroup = null;
	[SerializeField]
	private CanvasGroup _gameLogicGroup = null;

	[Header("UI Elements")]
	[SerializeField]
	private Text _chatText = null;
	
	[SerializeField]
	private Text inputPlaceHolderText = null;

	[SerializeField]
	private InputField _chatInput = null;

	[SerializeField]
	private int _maxChatboxLines = 6;

	public List<string> _chatMessages = new List<string>();

	private string
		_lastMessage = string.Empty;

	private bool
		_hideChat = false,
		_inputBuffer = false;
	
	[Header("Game Logic Feed")]
	[SerializeField]
	private Text _gameMessageText = null;
	[SerializeField]
	private int _maxGameLogicLines = 6;

	public List<string> _gameLogicMessages = new List<string>();

	[SerializeField]
	private AudioClip _loginSfx;
	[SerializeField]
	private AudioClip _focusInputSfx;
	[SerializeField]
	private AudioClip _msgSfx;

	[Header("Audio")]
	public AudioSource aSrc = null;

	[SerializeField]
	private AudioClip _typeSfx;

	public AudioSource _pVoiceASrc = null;

	/// <summary>
	/// Static and assigned rather than added, so only one handler exists at a time: the instance
	/// that most recently gained authority.
	/// </summary>
	private static event Action<string> _onChatMessage;

	private void Awake()
    {
        this.player = GetComponent<Player>();
		
		this._chatCanvasObject.SetActive(false);
		this._chatBubble.SetActive(false);
		this.Display_Chat(false);

		this._chatText.text = string.Empty;
		this._chatTm.text = string.Empty;

		this._gameMessageText.text = string.Empty;
    }

	public override void OnStartAuthority()
	{
		_current = this;
		_onChatMessage = new Action<string>(this.New_ChatMessage);

		this.New_ChatMessage("<b>Welcome to ATLYSS. (version: " + Application.version + ")</b>");
		
		// Server broadcasts arrive here and are shown in yellow with a [SERVER] prefix.
		NetworkClient.RegisterHandler<ServerMessage>(OnServerMessage, requireAuthentication: true);
	}

	private void OnServerMessage(ServerMessage _message)
    {
		string message = "<color=yellow><b>[SERVER]</b>: " + _message.servMsg + "</color>";
		this.New_ChatMessage(message);
    }

    private void Update() => this.Handle_ChatboxParams();

	[ClientCallback]
	public void Display_Chat(bool _isTrue)
    {
		if(!NetworkClient.active)
        {
			return;
        }

		float alpha = 1F;

		if(!_isTrue)
        {
			alpha = 0F;
        }
		
		for(int i = 0; i < this._chatTextGroups.Length; i++)
        {
			this._chatTextGroups[i].alpha = alpha;
        }
    }

	[ClientCallback]
	private void Handle_ChatboxParams()
    {
		if (!NetworkClient.active)
		{
			return;
		}

		if (!base.isLocalPlayer)
		{
			return;
		}

		// The canvas is hidden while the player is buffering or the host console is open.
		this._chatCanvasObject.SetActive(!this.player._bufferingStatus && !HostConsole._current._isOpen);
		
		// Compares current focus with last frame's _focusedInChat, so the bubble command is sent
		// once per focus change rather than every frame.
		if(this._chatInput.isFocused && !this._focusedInChat)
        {
			this.Cmd_DisplayChatBubble(true);
            this.Display_Chat(true);
        }

		if(!this._chatInput.isFocused && this._focusedInChat)
        {
			this.Cmd_DisplayChatBubble(false);
            this.Display_Chat(false);
		}
		
		if(!this._focusedInChat)
        {
			this.inputPlaceHolderText.text = "Press enter to chat...";
        }

		// Updated after the edge checks and before fade and input handling, so those see this
		// frame's focus.
		this._focusedInChat = this._chatInput.isFocused;

		this.Handle_ChatTextFade();
		this.Handle_ChatInput();
    }

	[Command(channel = 0)]
	private void Cmd_DisplayChatBubble(bool _isTrue) => this.Rpc_DisplayChatBubble(_isTrue);

	[ClientRpc]
	private void Rpc_DisplayChatBubble(bool _isTrue) => this._chatBubble.SetActive(_isTrue);

	[ClientCallback]
	public void Play_TypeSfx()
	{
		if(!NetworkClient.active)
        {
			return;
        }
			
		if (this._typeSfx)
		{
			this.aSrc.PlayOneShot(this._typeSfx, 0.45F);
		}
	}

	[ClientCallback]
	private void Reset_InputBuffer()
	{
		if(!NetworkClient.active)
        {
			return;
        }

		this._inputBuffer = false;
	}

	private void Handle_ChatTextFade()
    {
		if(this._textFadeTimer > 0F)
        {
			this._textFadeTimer -= Time.deltaTime;
        }

		// Fades only after the timer expires and chat is unfocused. The chatbox text fades only
		// while the first chat group is not fully shown, but the game log always fades. At 60 fps
		// the chatbox loses about 22% of its alpha per frame and the game log about 11%.
		if(this._textFadeTimer <= 0F && !this._focusedInChat)
        {
			this._textFadeTimer = 0F;

			if(this._chatTextGroups[0].alpha != 1F)
            {
				this._chatboxTextGroup.alpha = 
				Mathf.Lerp(this._chatboxTextGroup.alpha, 0F, 13.5F * Time.deltaTime);
            }

			this._gameLogicGroup.alpha = 
			Mathf.Lerp(this._gameLogicGroup.alpha, 0F, 6.5F * Time.deltaTime);
        }
    }

	private void Handle_ChatInput()
	{
		// Within 0.25 seconds of a Return that toggled focus or sent a message, further key
		// handling is skipped.
		if(this._inputBuffer)
        {
			return;
        }

		// Recalls _lastMessage, which Send stores before the angle-bracket check, so a rejected
		// message can still be recalled.
		if (this._focusedInChat && Input.GetKeyDown(KeyCode.UpArrow))
        {
            this._chatInput.text = this._lastMessage;
        }

		if(this._focusedInChat)
        {
			this._chatboxTextGroup.alpha = 1F;
        }

		if(Input.GetKeyDown(KeyCode.Return))
		{
			this._hideChat = false;

			if(!this._focusedInChat)
			{
				if(this._focusInputSfx)
                {
					this.aSrc.PlayOneShot(this._focusInputSfx, 0.55F);
                }
				this._chatInput.ActivateInputField();
			}

			else
			{
				this._chatInput.DeactivateInputField();
				EventSystem.current.SetSelectedGameObject(null);
			}
			this.Init_InputBuffer();
		}
	}

	private void Init_InputBuffer()
    {
        // Cancelling first leaves a single pending reset, timed from the latest Return.
        if (IsInvoking("Reset_InputBuffer"))
        {
            CancelInvoke("Reset_InputBuffer");
        }

        Invoke("Reset_InputBuffer", 0.25f);
    }

	[ClientCallback]
	public void Send(string message)
	{
		if (!NetworkClient.active)
		{
			return;
		}

		// Acts only on the frame Return is pressed.
		if (!Input.GetKeyDown(KeyCode.Return))
			return;

		if (string.IsNullOrWhiteSpace(message))
            return;

        EventSystem.current.SetSelectedGameObject(null);
		
		this._lastMessage = message;

		// A message with angle brackets is not sent, but the bubble is still hidden and the input
		// cleared.
		if (message.Contains('<') || message.Contains('>'))
		{
			message = string.Empty;
		}

		if(message != string.Empty)
		{
			this.Cmd_SendMessage(message);
		}

		this.Cmd_DisplayChatBubble(false);

        this._chatInput.text = string.Empty;
		this._focusedInChat = false;

		this._inputBuffer = true;

		if(IsInvoking("Reset_InputBuffer"))
        {
			CancelInvoke("Reset_InputBuffer");
        }

		Invoke("Reset_InputBuffer", 0.25F);
	}

    /// <summary>
    /// Returns without a PlayerVisual or race model; PlayerSound is not checked. With a voice pitch
    /// of 1.0, the pitch is drawn from about 0.9403 to 1.0595.
    /// </summary>
    private void Handle_VoicePitch()
    {
		PlayerVisual pVisual = 
		GetComponent<PlayerVisual>();

		PlayerSound pSound = 
		GetComponent<PlayerSound>();

		if(!pVisual)
        {
			return;
        }

		if(!pVisual._playerRaceModel)
        {
			return;
        }

		ScriptablePlayerRace raceData = 
		pVisual._playerRaceModel._scriptablePlayerRace;
		
		this._pVoiceASrc.pitch = pSound._voicePitch;
        this._pVoiceASrc.pitch = UnityEngine.Random.Range(this._pVoiceASrc.pitch - 0.059684F, this._pVoiceASrc.pitch + 0.059473F);
        this._pVoiceASrc.PlayOneShot(raceData._chatVoiceClips[UnityEngine.Random.Range(0, raceData._chatVoiceClips.Length)]);

		pVisual._playerRaceModel.Set_MouthCondition(MouthCondition.Open, 0.45F);
	}

	[Command(channel = 0)]
    public void Cmd_SendMessage(string _message)
    {
		// The server repeats the bracket check, so the client-side filter is not the only one.
		if(_message.Contains('<') || _message.Contains('>'))
        {
            _message = string.Empty;
        }

		if(_message == string.Empty)
        {
			return;
        }

		// Colour tags are added after the check, so they are the only tags that reach clients.
		string message = "<color=yellow>" + _message + "</color>";
		this.RpcHandleMessage(message);
		
		string consoleMessage = this.player._nickname + ": " + _message;
        HostConsole._current.New_LogMessage(consoleMessage);
    }

	[ClientRpc]
    private void RpcHandleMessage(string message)
	{
		this._chatTm.text = message;
		// On every client, this goes to the local player's chatbox, prefixed with the sending
		// player's nickname.
		_onChatMessage?.Invoke(player._nickname + ": " + message);

		this.Handle_VoicePitch();
		
		// Restarting the timer means an earlier message's timer cannot clear a newer overhead
		// message.
		if (IsInvoking("Hide_TmChatMessage"))
		{
			CancelInvoke("Hide_TmChatMessage");
		}

		Invoke("Hide_TmChatMessage", 3.5F);
	}

	private void Hide_TmChatMessage() => this._chatTm.text = string.Empty;

	[TargetRpc(channel = 0)]
    public void Target_GameLogicMessage(string _message)
    {
		this.Init_GameLogicMessage(_message);
    }

	public void Init_GameLogicMessage(string _message)
	{
		if (this._gameMessageText == null)
		{
			return;
		}

		// Drops the oldest entry when the feed is at or above capacity, so a full feed of 6 stays
		// at 6.
		if (!(this._gameLogicMessages.Count < this._maxGameLogicLines))
		{
			this._gameLogicMessages.RemoveAt(0);
		}

		this._gameLogicMessages.Add(_message);
		this._gameMessageText.text = string.Empty;

		foreach (string text in this._gameLogicMessages)
		{
			// Rebuilt from every entry, each prefixed with a newline, so the text starts with a
			// blank line.
			this._gameMessageText.text = this._gameMessageText.text + "\n" + text;
		}

		this._gameLogicGroup.alpha = 1F;
		this._textFadeTimer = 3.5F;
	}

	[TargetRpc(channel = 0)]
    public void Target_RecieveMessage(string _message)
    {
		// Sent only to this object's owning client; yellow text without a nickname prefix.
		string text = "<color=yellow>" + _message + "</color>";
		this.New_ChatMessage(text);
    }

	private void New_ChatMessage(string _message)
    {
		if(this._chatText == null)
		{
			return;
		}

		// Trims only when the count exactly equals the maximum; for example, 6 of 6 drops the
		// oldest before adding.
		if(this._chatMessages.Count == this._maxChatboxLines)
        {
			this._chatMessages.RemoveAt(0);
        }

		this._chatMessages.Add(_message);
		this._chatText.text = string.Empty;

		foreach (string text in this._chatMessages)
		{
			this._chatText.text = this._chatText.text + "\n" + text;
		}

		this._chatboxTextGroup.alpha = 1f;
		this._textFadeTimer = 3.5f;

		if (this._msgSfx)
		{
			this.aSrc.PlayOneShot(this._msgSfx, 0.95F);
		}
	}
	
	[ClientCallback]
	private void OnDestroy()
	{
		if(!NetworkClient.active)
        {
			return;
        }

		if(!base.hasAuthority)
		{
			return;
		}

		// Delegates for the same method and target compare equal, so this removes the handler
		// assigned in OnStartAuthority. If another instance has replaced it since, the field is
		// left unchanged.
		_onChatMessage -= new Action<string>(this.New_ChatMessage);
    }
}
