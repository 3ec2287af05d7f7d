/*
 * Runs the character-select screen. Each frame it sets the mode header, lets the right mouse
 * button spin the preview camera, and sets which buttons work, based on the selected profile slot
 * and the delete prompt. Apply_CharacterSelectDisplay copies the selected file's looks and
 * equipped items onto the matching race model held by the CharacterCreationManager on the same
 * object. Choosing a file starts a host or opens the join element through MainMenuManager.
 * Send_CharacterFile then waits, switches the menu to In_Game and hands the file to the network
 * manager's profile sender, with _isSendingCharacterFile blocking repeat sends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mirror;

public class CharacterSelectManager : MonoBehaviour
{
	private MainMenuManager _mainMenuManager = null;

	[Header("Character Select Manager")]
	[SerializeField] private Transform _cameraTransform = null;
	[SerializeField] private GameObject _characterSelectPrefab = null;
	[SerializeField] private Transform _characterSelectListContent = null;
	[SerializeField] private Vector3 _defaultCameraRotation = Vector3.zero;
	[SerializeField] private float _cameraSensitivity = 12.25f;
	/// <summary>
	/// Set once a send begins; from then on Handle_CameraControl eases the preview camera toward a
	/// fixed steep angle every frame.
	/// </summary>
	private bool _loadCameraEffect = false;

	[Header("UI")]
	[SerializeField] private GameObject _characterSelectCanvasObject = null;
	[SerializeField] private Button _enterGameButton = null;
	[SerializeField] private Button _returnButton = null;
	[SerializeField] private Text _gameModeTypeHeader = null;

	[Header("Character Delete Prompt")]
	[SerializeField] private InputField _characterDeleteConfirmInput = null;
	[SerializeField] private Button _characterCreateButton = null;
	[SerializeField] private Button _characterDeleteButton = null;
	[SerializeField] private Button _characterDeleteConfirmButton = null;
	/// <summary>
	/// While true, every frame turns off all other buttons and enables confirm only when the typed
	/// name matches.
	/// </summary>
	private bool _deleteCharacterPrompt = false;

	/// <summary>
	/// Filled by Create_CharacterSelectList and emptied by Clear_SelectEntries; the control loops
	/// change the buttons of every entry here.
	/// </summary>
	private List<CharacterSelectListDataEntry> _characterSelectEntries = new List<CharacterSelectListDataEntry>();
	/// <summary>
	/// True from Send_CharacterFile until 0.85 s after the file is sent, or until the connection
	/// check fails; while set, button state is left untouched.
	/// </summary>
	private bool _isSendingCharacterFile = false;


	/// <summary>
	/// Both managers sit on the same GameObject, so GetComponent finds the MainMenuManager whose
	/// conditions drive every frame's logic.
	/// </summary>
	private void Awake() => _mainMenuManager = GetComponent<MainMenuManager>();

	/// <summary>
	/// All three handlers check the menu condition themselves, so Update can run on every menu
	/// screen.
	/// </summary>
	private void Update()
	{
		this.Handle_CameraControl();
		this.Handle_CharacterSelectControl();

		this.Handle_HeaderText();
	}

	/// <summary>
	/// Rewritten every frame, so a change made through Set_HostMode shows at once; any other
	/// condition leaves the old text.
	/// </summary>
	private void Handle_HeaderText()
	{
		switch (_mainMenuManager._networkInitCondition)
		{
			case NetworkInitCondition.Singleplayer:
				_gameModeTypeHeader.text = "Singleplayer";
				break;

			case NetworkInitCondition.Host_Multiplayer:
				_gameModeTypeHeader.text = "Host Game";
				break;

			case NetworkInitCondition.Join_Multiplayer:
				_gameModeTypeHeader.text = "Join Game";
				break;
		}
	}

	public void Reset_CameraRotation() => _cameraTransform.eulerAngles = _defaultCameraRotation;
	/// <summary>
	/// Works on both the select and creation screens, and stops as soon as the menu reaches
	/// In_Game.
	/// </summary>
	private void Handle_CameraControl()
	{
		if (_mainMenuManager._mainMenuCondition == MainMenuCondition.In_Game) return;
		if ((_mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect) && (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)) return;
		InputControlManager i_cm = InputControlManager.current;
		float _inputX = i_cm.altHoriz_input;
		float _inputY = i_cm.altVert_input;

		// While apart of Main Menu, This is the camera effect
		if (_loadCameraEffect)
			_cameraTransform.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Lerp(_cameraTransform.GetComponentInChildren<Camera>().transform.localRotation, Quaternion.Euler(new Vector3(-80.12f, 180f, 0f)), 3.65f * Time.deltaTime);

		// Cancel controls if not null
		if (EventSystem.current.currentSelectedGameObject != null)
			return;

		//If right mouse button is held
		if (Input.GetKey(KeyCode.Mouse1))
		{
			// Only yaw turns: for example, an input of 0.5 at the default sensitivity of 12.25
			// turns the rig 6.125 degrees this frame.
			_cameraTransform.Rotate(new Vector3(0, _inputX * _cameraSensitivity, 0));
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			return;
		}
		// Reached when the right button is up, so the cursor is freed on the first frame after
		// release.
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
	}

	private void Handle_CharacterSelectControl()
	{
		// Leaves the buttons alone while a character file is being sent, so the
		// Refresh_EnterGameButton lockout and the send are not overridden.
		if (_mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect || _isSendingCharacterFile) return;

		#region Delete Prompt
		if (_deleteCharacterPrompt)
		{
			_characterCreateButton.interactable = false;
			_characterDeleteButton.interactable = false;
			_enterGameButton.interactable = false;
			_returnButton.interactable = false;

			// Only buttons still on are set, so this runs each frame without writing the same
			// value twice.
			for (int i = 0; i < _characterSelectEntries.Count; i++)
				if (_characterSelectEntries[i]._characterFileSelectButton.interactable)
					_characterSelectEntries[i]._characterFileSelectButton.interactable = false;

			// A plain string compare, so case and spaces must match the nickname exactly; an empty
			// field only matches an empty nickname.
			_characterDeleteConfirmButton.interactable = _characterDeleteConfirmInput.text == ProfileDataManager._current._characterFile._nickName;
			return;
		}
		#endregion

		// Reached only when no prompt is open, and it undoes the lockout set by the prompt branch
		// above.
		_returnButton.interactable = true;

		for (int i = 0; i < _characterSelectEntries.Count; i++)
			if (!_characterSelectEntries[i]._characterFileSelectButton.interactable)
				_characterSelectEntries[i]._characterFileSelectButton.interactable = true;

		// Cleared every frame outside the prompt, so reopening it always starts with an empty
		// field.
		_characterDeleteConfirmInput.text = string.Empty;

		// An empty slot can only be created; a filled slot can be deleted or entered, so create is
		// never on at the same time as the other two.
		_characterCreateButton.interactable = (true == ProfileDataManager._current._characterFile._isEmptySlot);
		_characterDeleteButton.interactable = (false == ProfileDataManager._current._characterFile._isEmptySlot);
		_enterGameButton.interactable = (false == ProfileDataManager._current._characterFile._isEmptySlot);
	}

	/// <summary>
	/// Does nothing outside CharacterSelect. All race models are hidden first, then the one whose
	/// race name matches the file's race tag is shown. If no name matches, no model shows.
	/// </summary>
	public void Apply_CharacterSelectDisplay()
	{
		if (this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect) return;
		ProfileDataManager i_pdm = ProfileDataManager._current;
		PlayerAppearance_Profile i_pap = i_pdm._characterFile._appearanceProfile;
		CharacterCreationManager i_ccm = GetComponent<CharacterCreationManager>();

		for (int i = 0; i < i_ccm._raceDisplayModels.Length; i++)
			i_ccm._raceDisplayModels[i].gameObject.SetActive(false);

		// Race entry i and display model i are paired by index, so both arrays must keep the same
		// order.
		for (int i = 0; i < i_ccm._scriptablePlayerRaces.Length; i++)
		{
			if (i_pdm._characterFile._appearanceProfile._setRaceTag != i_ccm._scriptablePlayerRaces[i]._raceName) continue;
			i_ccm._raceDisplayModels[i].gameObject.SetActive(true);

			PlayerRaceModel i_prm = i_ccm._raceDisplayModels[i];
			RaceModelEquipDisplay i_prmed = i_ccm._raceDisplayModels[i].GetComponent<RaceModelEquipDisplay>();

			i_prm._isCharacterCreationDisplay = false;
			// Width and height weights scale the whole armature on x and y; depth stays at 1.
			i_prm._armatureTransform.localScale = new Vector3(i_pap._widthWeight, i_pap._heightWeight, 1f);
			i_prm._headBoneTransform.localScale = new Vector3(i_pap._headWidth, 1f, 1f);
			i_prm._displayBoobs = i_pap._displayBoobs;
			i_prm._muzzleWeight = i_pap._muzzleWeight;
			i_prm._bellyWeight = i_pap._bellyWeight;
			i_prm._bottomWeight = i_pap._bottomWeight;
			i_prm._torsoWeight = i_pap._torsoWeight;
			i_prm._boobWeight = i_pap._boobWeight;
			i_prm._armWeight = i_pap._armWeight;
			i_prm._SetTextureIndex = i_pap._setTexture;

			i_prm._setSkinColorProfile._hue = i_pap._setSkinColorProfile._hue;
			i_prm._setSkinColorProfile._brightness = i_pap._setSkinColorProfile._brightness;
			i_prm._setSkinColorProfile._contrast = i_pap._setSkinColorProfile._contrast;
			i_prm._setSkinColorProfile._saturation = i_pap._setSkinColorProfile._saturation;
			i_prm._setHairStyleHue = i_pap._hairStyleHue;
			i_prm._setMiscHue = i_pap._miscHue;

			i_prmed._helmDyeIndex = i_pap._helmDyeIndex;
			i_prmed._chestDyeIndex = i_pap._chestDyeIndex;
			i_prmed._legsDyeIndex = i_pap._legsDyeIndex;
			i_prmed._capeDyeIndex = i_pap._capeDyeIndex;

			i_prm._SetEarIndex = i_pap._setEar;
			i_prm._SetMiscIndex = i_pap._setMisc;
			i_prm._SetTailIndex = i_pap._setTail;
			i_prm._SetHairIndex = i_pap._setHairStyle;
			i_prm._SetEyeIndex = i_pap._setEye;
			i_prm._SetMouthIndex = i_pap._setMouth;
			// The index setters run before Reset_Expression, so the face is reset with the file's
			// eye and mouth.
			i_prm.Reset_Expression();

			// Old gear is removed first, so a character with nothing equipped shows bare and does
			// not keep the last file's items.
			i_prmed.Remove_HelmDisplay();
			i_prmed.Remove_ChestPieceDisplay();
			i_prmed.Remove_LeggingsDisplay();
			i_prmed.Remove_WeaponDisplay();

			for (int e = 0; e < i_pdm._characterFile._inventoryProfile.Length; e++)
			{
				if (!i_pdm._characterFile._inventoryProfile[e]._isEquipped) continue;
				// Items are looked up by name; a name GameManager cannot find is skipped rather
				// than cast.
				ScriptableItem i_itemData = GameManager._current.LocateItem(i_pdm._characterFile._inventoryProfile[e]._itemName);
				if (i_itemData == null) continue;
				if (i_itemData._isArmor)
				{
					ScriptableArmor _convertedItem = (ScriptableArmor)i_itemData;
					i_prmed.Apply_ArmorDisplay(_convertedItem);
				}
				// An exact type check, so only objects whose type is ScriptableWeapon itself go on
				// to the weapon checks.
				if (i_itemData.GetType() != typeof(ScriptableWeapon)) continue;
				// Only the weapon in the active set is shown: alt items when the alt set is
				// equipped, main items otherwise.
				if (i_pdm._characterFile._inventoryProfile[e]._isAltWeapon && i_pdm._characterFile._isAltWeaponEquipped)
				{
					ScriptableWeapon _convertedItem = (ScriptableWeapon)i_itemData;
					i_prmed.Apply_WeaponDisplay(_convertedItem);
				}
				if (!i_pdm._characterFile._inventoryProfile[e]._isAltWeapon && !i_pdm._characterFile._isAltWeaponEquipped)
				{
					ScriptableWeapon _convertedItem = (ScriptableWeapon)i_itemData;
					i_prmed.Apply_WeaponDisplay(_convertedItem);
				}
			}

			// Runs after every field and equipment change above, so the model is rebuilt once with
			// the full profile.
			i_prm.Apply_CharacterDisplay();

			// The sound is stopped before Play, so quick refreshes restart it from the beginning.
			i_ccm._characterRefreshEffect.Play();
			i_ccm._characterRefreshSound.Stop();
			i_ccm._characterRefreshSound.Play();
		}
	}

	/// <summary>
	/// Focuses the confirm field only when opening; the per-frame prompt branch in
	/// Handle_CharacterSelectControl does the rest.
	/// </summary>
	public void Init_DeleteCharacterPrompt(bool isTrue)
	{
		if (isTrue) _characterDeleteConfirmInput.ActivateInputField();
		_deleteCharacterPrompt = isTrue;
	}

	/// <summary>
	/// Closes the prompt and redraws straight away so the slot shows its new state.
	/// </summary>
	public void Init_DeleteCharacter()
	{
		ProfileDataManager._current.Delete_ProfileData();
		_deleteCharacterPrompt = false;
		this.Apply_CharacterSelectDisplay();
	}

	/// <summary>
	/// Entries are added to any already listed, so Clear_SelectEntries must run first for a fresh
	/// list; each entry's _dataID is its array index.
	/// </summary>
	public void Initialize_CharacterFiles(CharacterFile[] _characterFiles)
	{
		if (_characterFiles.Length < 1) return;
		for (int i = 0; i < _characterFiles.Length; i++)
		{
			CharacterSelectListDataEntry _characterEntry = this.Create_CharacterSelectList(_characterFiles[i]);
			_characterEntry._dataID = i;
		}
	}

	public void Clear_SelectEntries()
	{
		for (int i = 0; i < _characterSelectEntries.Count; i++)
			Destroy(_characterSelectEntries[i].gameObject);

		_characterSelectEntries.Clear();
	}

	/// <summary>
	/// Makes one list row under the list content, gives it the file and keeps it in
	/// _characterSelectEntries for later button updates and clearing.
	/// </summary>
	private CharacterSelectListDataEntry Create_CharacterSelectList(CharacterFile _characterFile)
	{
		GameObject i_clientFile = Instantiate(_characterSelectPrefab);
		i_clientFile.transform.SetParent(_characterSelectListContent);
		i_clientFile.transform.position = Vector3.zero;
		// The scale is reset after parenting so the row ends up at normal size in the list.
		i_clientFile.transform.localScale = Vector3.one;
		CharacterSelectListDataEntry i_csle = i_clientFile.GetComponent<CharacterSelectListDataEntry>();
		i_csle._characterFileData = _characterFile;

		this._characterSelectEntries.Add(i_csle);
		return i_csle;
	}

	/// <summary>
	/// Refuses while a client is already running, so a second click cannot start another host.
	/// </summary>
	public void Select_CharacterFile()
	{
		if (NetworkClient.active) return;
		StartCoroutine(Refresh_EnterGameButton());
		switch (this._mainMenuManager._networkInitCondition)
		{
			case NetworkInitCondition.Singleplayer:
				this._mainMenuManager.Init_SingleplayerHost();
				// Invoke calls Send_CharacterFile by name after 0.15 s, giving StartHost time to
				// make the local client active, which that method requires.
				base.Invoke("Send_CharacterFile", 0.15f);
				break;

			case NetworkInitCondition.Host_Multiplayer:
				this._mainMenuManager.Init_MultiplayerHost();
				base.Invoke("Send_CharacterFile", 0.15f);
				break;

			case NetworkInitCondition.Join_Multiplayer:
				// Joining only opens the join element; the file is sent later by
				// MainMenuManager.Attempt_Connection once connected.
				this._mainMenuManager._joinServerElement.isEnabled = true;
				break;
		}

		this._characterSelectCanvasObject.SetActive(false);
	}

	/// <summary>
	/// Blocks enter and return for 0.95 s so a double click cannot start a second session.
	/// </summary>
	private IEnumerator Refresh_EnterGameButton()
	{
		_enterGameButton.interactable = false;
		_returnButton.interactable = false;
		yield return new WaitForSeconds(0.95f);
		_enterGameButton.interactable = true;
		_returnButton.interactable = true;
	}


	/// <summary>
	/// Called from the delayed Invoke when hosting and from Attempt_Connection when joining; the
	/// flag makes any second call in flight do nothing.
	/// </summary>
	public void Send_CharacterFile()
	{
		if (!NetworkClient.active || _isSendingCharacterFile) return;
		_isSendingCharacterFile = true;
		StartCoroutine(this.Process_SendCharacterFile());
	}

	private IEnumerator Process_SendCharacterFile()
	{
		// Clears the flag on the way out, so a failed check does not leave button updates frozen.
		if (!NetworkClient.isConnected) { _isSendingCharacterFile = false; yield break; }
		_loadCameraEffect = true;
		// The 1.6 s wait lets the camera effect play before the menu switches to In_Game.
		yield return new WaitForSeconds(1.6f);
		this._mainMenuManager.Set_MenuCondition((int)MainMenuCondition.In_Game);
		AtlyssNetworkManager._current._profileDataSender.Client_SendCharacterFileData();

		yield return new WaitForSeconds(0.85f);
		// Kept set for 0.85 s after sending, so no new send can start straight away.
		_isSendingCharacterFile = false;
	}

	/// <summary>
	/// When a host is running, StopHost stops the local server too; the client is then disconnected
	/// in any case and the menu goes back to MainMenu.
	/// </summary>
	public void Init_DisconnectClient()
	{
		if (NetworkServer.active && NetworkClient.isConnected)
			AtlyssNetworkManager._current.StopHost();

		NetworkClient.Disconnect();
		this._mainMenuManager.Set_MenuCondition((int)MainMenuCondition.MainMenu);
	}
}
