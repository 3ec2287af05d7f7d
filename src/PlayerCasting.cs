/*
 * Runs a networked player's skills: the server keeps each learned skill's rank and action-bar
 * placement in a synced list, and every instance copies that list locally and rebuilds six loadout
 * slots from it each frame. Pressing a slot key checks the cast locally and sends a command, and
 * the server checks it again before starting a channel. When the channel time passes, the server
 * fires the skill, sets the slot cooldown and tells clients to do the same. Rank upgrades, loadout
 * moves and clears go through server commands that only write the synced list, so clients pick up
 * the changes through its callback.
 */
using UnityEngine;
using Mirror;
using System.ComponentModel.Design;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public partial class PlayerCasting : NetworkBehaviour
{
    Player _player = null;
    StatusEntity _pStatus = null;
    PlayerCombat _pCombat = null;
    PlayerStats _pStats = null;
    PlayerMove _pMove = null;
    PlayerTargeting _pTargeting = null;
    PlayerVisual _pVisual = null;

    /// <summary>
    /// Filled from _playerSkillStructs by Apply_ToSkillProfile, and only on the local player.
    /// </summary>
    [HideInInspector] public PlayerCasting_SkillsProfile _playerCastProfile; //Add this profile to the Matchmaking_PlayerProfile for saving

    /// <summary>
    /// Filled in order: general skills first, then racial skills. Positions in this list are what
    /// _skillLibraryIndex values point at.
    /// </summary>
    public List<ScriptableSkill> _skillLibrary = new List<ScriptableSkill>();

    [Header("Player Caster Loadout")]
    public SkillLoadOutSlot[] _skillLoadoutSlots = new SkillLoadOutSlot[6];

    /// <summary>
    /// Non-null while a channel is running; Handle_ChannelCasting keys off this to advance
    /// _castTimer.
    /// </summary>
    public ScriptableSkill _currentCastSkill = null;
    /// <summary>
    /// Loadout slot index (0 to 5) of the skill being cast, used to pick which entry of
    /// _skillCoolDowns gets the cooldown.
    /// </summary>
    public int _currentCoolDownIndex = 0;
    /// <summary>
    /// Zero-based index into _skillRanks, so it is one less than the struct's rank: a struct rank
    /// of 1 gives 0 here.
    /// </summary>
    public int _currentCastRank = 0;
    public bool _isCasting = false;
    /// <summary>
    /// Latch that allows one interrupt request per channel; Reset_CastConditions clears it.
    /// </summary>
    bool _initCastInterruptInput = false;
    float _castTimer = 0f;

    [Header("Casting Effect")]
    public PlayerCastEffect _playerCastEffect = null;

    [Header("Ability Global Cooldown")]
    public float _globalCooldown = 0.25f;
    /// <summary>
    /// Seconds left on the global cooldown. Each instance counts down its own copy.
    /// </summary>
    public float _cooldownTimer = 0f;
    public bool _underGlobalCooldown = false;
    /// <summary>
    /// Seconds left per loadout slot, in the same order as _skillLoadoutSlots.
    /// </summary>
    public float[] _skillCoolDowns = new float[6];

    [Header("Player Casting Profile / Sync")]
    public List<SkillStruct> _playerSkillStructs = new List<SkillStruct>();
    public readonly SyncList<SkillStruct> _syncSkills = new SyncList<SkillStruct>();

    void Awake()
    {
        _player = GetComponent<Player>();
        _pStatus = GetComponent<StatusEntity>();
        _pCombat = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pVisual = GetComponent<PlayerVisual>();
        _pStats = GetComponent<PlayerStats>();
        _pMove = GetComponent<PlayerMove>();
    }

    void Start()
    {
        // /*Setup Skill Loadout*/
        _syncSkills.Callback += OnSkillsUpdated;
        // Entries that arrived before the callback was attached are replayed as adds, so the local
        // copy and the tab menu also fill on an instance that joins late.
        for (int i = 0; i < _syncSkills.Count; i++) { OnSkillsUpdated(SyncList<SkillStruct>.Operation.OP_ADD, i, new SkillStruct(), _syncSkills[i]); }
    }

    /// <summary>
    /// Mirrors each synced-list change into _playerSkillStructs at the same index. Any operation
    /// other than add or set is handled as a removal at _index.
    /// </summary>
    void OnSkillsUpdated(SyncList<SkillStruct>.Operation _op, int _index, SkillStruct _oldSkill, SkillStruct _newSkill)
    {
        if (_op == SyncList<SkillStruct>.Operation.OP_ADD)
        {
            _playerSkillStructs.Insert(_index, _newSkill);
            // Only the owning client builds a tab-menu row, using the library entry that the
            // struct's _skillLibraryIndex points at.
            if (isLocalPlayer) { TabMenu._current._skillsCell.Create_SkillListData(_skillLibrary[_newSkill._skillLibraryIndex], _newSkill); }
        }
        else if (_op == SyncList<SkillStruct>.Operation.OP_SET)
        {
            _playerSkillStructs[_index] = _newSkill;
            // Updates the existing menu row in place. The bounds check skips rows that have not
            // been created yet.
            if (isLocalPlayer && _index < TabMenu._current._skillsCell._listDataEntries.Count) { ((SkillListDataEntry)TabMenu._current._skillsCell._listDataEntries[_index])._skillStruct = _newSkill; }
        }
        else { _playerSkillStructs.RemoveAt(_index); }
    }

    void Update()
    {
        // Slots are rebuilt before input is read, so a key press in this frame sees the placements
        // from the latest sync.
        Iterate_SkillLoadout();
        Handle_SkillControl();
        Handle_ChannelCasting();
        Handle_GlobalCoolDown();
    }

    public void Init_SkillLibrary(ScriptablePlayerRace _scriptRace, ScriptablePlayerBaseClass _scriptBaseClass, ScriptablePlayerSubClass _scriptSubClass)
    {
        StatLogics statLogics = GameManager._current._statLogics;

        // Each call appends to the library, so calling it a second time on the same instance would
        // list the skills twice.
        for (int i = 0; i < statLogics._freelancerGeneralSkills.Length; i++) { _skillLibrary.Add(statLogics._freelancerGeneralSkills[i]); }
        for (int i = 0; i < _scriptRace._racialFreelancerSkills.Length; i++) { _skillLibrary.Add(_scriptRace._racialFreelancerSkills[i]); }
    }

    [TargetRpc]
    public void Target_Client_InitSkillLibrary(string _raceTag, string _classTag, string _subClassTag)
    {
        // Skipped when this instance is also the server. The client resolves only the race, which
        // gives the same general-then-racial order.
        if (isServer) { return; }
        ScriptablePlayerRace _scriptRace = GameManager._current.LocateRace(_raceTag);
        Init_SkillLibrary(_scriptRace, null, null);
    }

    //EXTERNAL / FOR EACH CLIENT - PLAYER CASTING PROFILE
    [ClientCallback]
    public void Apply_ToSkillProfile()
    {
        if (!NetworkClient.active) { return; }
        if (!isLocalPlayer) { return; } //ONLY APPLY TO LOCAL PLAYER

        // Takes a snapshot array; later changes to the list are not carried into the profile.
        _playerCastProfile._skillStructs = _playerSkillStructs.ToArray();
    }

    //INTERNAL / UPDATES ON SERVER'S (Applies To Client Updates)
    [Command]
    public void Cmd_UpgradeSkillRank(int _index)
    {
        if (_pStats._currentSkillPoints <= 0) { return; } //LEVEL UP SKILL POINTS
        // The same index is used for the library, the local copy and the synced list, so the three
        // are taken to line up position by position.
        if (_index < 0 || _index >= _skillLibrary.Count || _index >= _playerSkillStructs.Count || _index >= _syncSkills.Count) { return; }
        ScriptableSkill _upgradedSkill = _skillLibrary[_index];
        int _rankAccumulator = _playerSkillStructs[_index]._rank + 1;
        // Worked case: a skill with 3 ranks at rank 2 moves to 3; at rank 3 the accumulator is 4,
        // which is more than 3, so the call stops before a point is spent.
        if (_rankAccumulator > _upgradedSkill._skillRanks.Length) { return; }
        SkillStruct _upgradedSkillStruct = new SkillStruct
        {
            _skillLibraryIndex = _playerSkillStructs[_index]._skillLibraryIndex,
            _rank = _rankAccumulator,
            _loadoutIndex = _playerSkillStructs[_index]._loadoutIndex,
            _isAppliedToLoadout = _playerSkillStructs[_index]._isAppliedToLoadout
        };
        // Learning the first rank puts the skill in the first empty slot and makes that icon glow.
        // If every slot is full, the struct keeps its earlier placement fields.
        if (_rankAccumulator == 1) { for (int i = 0; i < _skillLoadoutSlots.Length; i++) { if (_skillLoadoutSlots[i]._scriptSkill == null) { _upgradedSkillStruct._loadoutIndex = i; _upgradedSkillStruct._isAppliedToLoadout = true; Target_GlowActionBarIcon(i); break; } } }
        // Writing the synced list is what sends the change to clients, and OnSkillsUpdated then
        // fixes their local copies.
        _syncSkills[_index] = _upgradedSkillStruct;
        _pStats.Network_currentSkillPoints -= 1;
    }

    //INTERNAL / UPDATES ON SERVER'S (Applies To Client Updates) - STRUCTS LIST IS MIRROR SPECIFIC (AND LAG FREE)
    //AKA DRAG, SWAP AND ICON GLOW EFFECTS (SPAWNED IN ACTIONBARMANAGER.CS)
    [Command]
    public void Cmd_AssignSkillToLoadout(int _libIndex, SkillStruct _newSkillStruct)
    {
        //CAN'T UPDATE LOADOUT IN ZONES
        if (_player._playerZoneType != ZoneType.Safe) { return; }
        // Before the placement is written, it is checked against the slot range.
        if (_libIndex < 0 || _libIndex >= _syncSkills.Count) { return; }
        if (_newSkillStruct._isAppliedToLoadout && (_newSkillStruct._loadoutIndex < 0 || _newSkillStruct._loadoutIndex >= _skillLoadoutSlots.Length)) { return; }
        // A skill left off the bar may carry -1, which is the "no slot" value used throughout.
        if (!_newSkillStruct._isAppliedToLoadout && (_newSkillStruct._loadoutIndex < -1 || _newSkillStruct._loadoutIndex >= _skillLoadoutSlots.Length)) { return; }
        // Library index and rank are always taken from the server's copy, so the client's struct
        // can only choose placement.
        _newSkillStruct._skillLibraryIndex = _syncSkills[_libIndex]._skillLibraryIndex;
        _newSkillStruct._rank = _syncSkills[_libIndex]._rank;

        //GIVE ITEM BACK TO LOADOUT...
        for (int i=0; i<_skillLoadoutSlots.Length; i++)
        {
            // Looks for another skill already in the target slot. A slot's _skillLibraryIndex is
            // compared with the synced-list position, so the two numbers are treated as the same.
            if (_skillLoadoutSlots[i]._skillStruct._skillLibraryIndex == _libIndex) { continue; }
            if (_skillLoadoutSlots[i]._skillStruct._isAppliedToLoadout == false) { continue; }
            if (_skillLoadoutSlots[i]._skillStruct._loadoutIndex != _newSkillStruct._loadoutIndex) { continue; }
            if (_skillLoadoutSlots[i]._scriptSkill == null) { continue; }
            SkillStruct _newSkillLibrarySlot = new SkillStruct
            {
                _skillLibraryIndex = _skillLoadoutSlots[i]._skillStruct._skillLibraryIndex,
                _rank = _skillLoadoutSlots[i]._skillStruct._rank,
                _loadoutIndex = -1, 
                _isAppliedToLoadout = false
            };
            // The displaced skill goes back to the library with slot -1 and keeps its rank. At
            // most one skill is displaced, because the loop breaks after the first.
            _syncSkills[_skillLoadoutSlots[i]._skillStruct._skillLibraryIndex] = _newSkillLibrarySlot; break;
        }

        //APPLY NEW CHANGES FROM CLIENT
        _syncSkills[_libIndex] = _newSkillStruct;
    }

    /// <summary>
    /// Runs on the owning client to reset the slot icon to full opacity and the 0.35 scale.
    /// </summary>
    [TargetRpc]
    void Target_GlowActionBarIcon(int _index)
    {
        ActionBarManager._current._actionSlotTransforms[_index].GetComponentInChildren<CanvasGroup>().alpha = 1;
        ActionBarManager._current._actionSlotTransforms[_index].localScale = new Vector2(0.35f, 0.35f);
    }

    [Command]
    public void Cmd_ClearSkillLoadout()
    {
        // Like assignment, clearing only works in a safe zone.
        if (_player._playerZoneType != ZoneType.Safe) { return; }

        for (int i = 0; i < _syncSkills.Count; i++)
        {
            //REMOVE ANY COOLDOWN
            if (_syncSkills[i]._loadoutIndex >= 0)
            {
                // Zeroes the cooldown of any slot an entry points at, even an entry not on the bar
                // that still has a slot index of 0 or more.
                if (_skillCoolDowns[_syncSkills[i]._loadoutIndex] > 0)
                {
                    _skillCoolDowns[_syncSkills[i]._loadoutIndex] = 0;
                }
            }

            if (_syncSkills[i]._isAppliedToLoadout == false) { continue; }
            SkillStruct _structClear = new SkillStruct
            {
                _skillLibraryIndex = _syncSkills[i]._skillLibraryIndex,
                _loadoutIndex = -1,
                _rank = _syncSkills[i]._rank,
                _isAppliedToLoadout = false
            };
            // Ranks survive; only the placement is reset.
            _syncSkills[i] = _structClear;
        }
        // Clears the owner's slots and icons right away, without waiting for the list sync to
        // reach the per-frame rebuild.
        Target_ClearSkillLoadout();
    }

    [TargetRpc]
    public void Target_ClearSkillLoadout()
    {
        for (int i = 0; i < _skillLoadoutSlots.Length; i++) 
        { 
            // Empty slots are left as they are, including their cooldown value.
            if (_skillLoadoutSlots[i]._scriptSkill == null) { continue; }
            if (_skillCoolDowns[i] > 0) { _skillCoolDowns[i] = 0; }
            _skillLoadoutSlots[i]._scriptSkill = null;
            _skillLoadoutSlots[i]._skillStruct = new SkillStruct();
            ActionBarManager._current._actionSlotTransforms[i].GetComponentInChildren<CanvasGroup>().alpha = 1;
            ActionBarManager._current._actionSlotTransforms[i].localScale = new Vector2(0.35f, 0.35f);
        }
    }

    /// <summary>
    /// Rebuilds the six slots from scratch each frame, on the server and on the owning client only.
    /// </summary>
    void Iterate_SkillLoadout()
    {
        if (isClientOnly && !isLocalPlayer) { return; }
        for (int i = 0; i < _playerSkillStructs.Count; i++)
        {
            if (_playerSkillStructs[i]._isAppliedToLoadout == true)
            {
                // The skill is placed at the slot its struct names.
                _skillLoadoutSlots[_playerSkillStructs[i]._loadoutIndex]._scriptSkill = _skillLibrary[_playerSkillStructs[i]._skillLibraryIndex];
                _skillLoadoutSlots[_playerSkillStructs[i]._loadoutIndex]._skillStruct = _playerSkillStructs[i];

                for (int j = 0; j < _skillLoadoutSlots.Length; j++)
                {
                    // If the same skill also sits in a different slot, for example after being
                    // dragged from slot 1 to slot 4, the old slot is emptied.
                    if (_skillLoadoutSlots[j]._skillStruct._skillLibraryIndex == _playerSkillStructs[i]._skillLibraryIndex) 
                    { 
                        if (_playerSkillStructs[i]._loadoutIndex != _skillLoadoutSlots[j]._skillStruct._loadoutIndex)
                        {
                            _skillLoadoutSlots[j]._scriptSkill = null;
                            _skillLoadoutSlots[j]._skillStruct = new SkillStruct();
                        }
                    }        
                }
            } 
            else //SET NULL
            {
                // A skill that is off the bar is removed from any slot that still holds it.
                for (int j = 0; j < _skillLoadoutSlots.Length; j++)
                {
                    if (_skillLoadoutSlots[j]._skillStruct._skillLibraryIndex == _playerSkillStructs[i]._skillLibraryIndex) 
                    { 
                        _skillLoadoutSlots[j]._scriptSkill = null;
                        _skillLoadoutSlots[j]._skillStruct = new SkillStruct();
                    }
                }
            }
        }
    }

    #region SKILL INPUT / CAST SKILL
    [ClientCallback]
    public void Handle_SkillControl()
    {
        // Input is read only on the owning client; on other players this method returns at once.
        if (!NetworkClient.active) { return; }
        if (!_player.isLocalPlayer) { return; }

        if (_player._bufferingStatus) { return; }            // - LOADING SCENES
        if (_player._inChat) { return; }
        if (_player._inUI) { return; }

        // Each of the six action-bar keys maps to the slot with the same number.
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0)) { Client_SelectSkill(0); }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_1)) { Client_SelectSkill(1); }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_2)) { Client_SelectSkill(2); }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_3)) { Client_SelectSkill(3); }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_4)) { Client_SelectSkill(4); }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_5)) { Client_SelectSkill(5); }
    }

    /// <summary>
    /// Checks the cast locally in order and shows the first failing reason. The server checks again
    /// in Cmd_InitSkill.
    /// </summary>
    [ClientCallback]
    public void Client_SelectSkill(int _index)
    {
        if (!NetworkClient.active) { return; }
        if (_player._currentPlayerCondition == PlayerCondition.Dead) { Show_ErrorPrompt("You're Dead"); return; }
        if (_underGlobalCooldown || _skillCoolDowns[_index] > 0) { Show_ErrorPrompt("On Cooldown"); return; }
        if (_pMove._movementLockType != MovementLockType.None) { Show_ErrorPrompt("Stunned"); return; }
        if (_pMove._currentMovementAction == MovementAction.Climbing || _pMove._currentMovementAction == MovementAction.OnLedge) { Show_ErrorPrompt("Busy"); return; }
        if (_skillLoadoutSlots[_index]._scriptSkill == null) { Show_ErrorPrompt("No Skill"); return; }
        if (_player._currentPlayerAction != PlayerAction.Idle) { Show_ErrorPrompt("Not Ready"); return; }
        if (_pCombat._isChargingWeapon) { Show_ErrorPrompt("Busy"); return; }
        if (_skillLoadoutSlots[_index]._scriptSkill._requireTarget)
        { 
            if (!_pTargeting.Network_syncSelectedEntity) { Show_ErrorPrompt("No Target"); return; } 
        }
        // The struct rank is one-based, so rank 2 reads _skillRanks[1] for the mana cost.
        if (_pStatus._currentMana < _skillLoadoutSlots[_index]._scriptSkill._skillRanks[_skillLoadoutSlots[_index]._skillStruct._rank-1]._manaCost) { Show_ErrorPrompt("Not Enough Mana"); return; }

        // Local cast state and the global cooldown start before the server has accepted the cast.
        // If the server rejects it, these fields are not reset by anything shown in this method.
        _currentCastSkill = _skillLoadoutSlots[_index]._scriptSkill;
        _currentCastRank = _skillLoadoutSlots[_index]._skillStruct._rank -1;
        _currentCoolDownIndex = _index;
        _isCasting = true;
        Cmd_InitSkill(_skillLoadoutSlots[_index]._scriptSkill._skillName, _currentCastRank, _currentCoolDownIndex);
        _cooldownTimer = _globalCooldown;
        _underGlobalCooldown = true;
    }

    static void Show_ErrorPrompt(string _errorString)
    {
        ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString ?? "");
    }

    /// <summary>
    /// Checks the request against the server's own slot: same name, same rank, no cooldown, enough
    /// mana and an idle player. Any mismatch drops the cast without a reply.
    /// </summary>
    [Command]
    public void Cmd_InitSkill(string _skillName, int _rank, int _cooldownIndex)
    {
        if (_cooldownIndex < 0 || _cooldownIndex >= _skillLoadoutSlots.Length || _cooldownIndex >= _skillCoolDowns.Length) { return; }
        ScriptableSkill _slotSkill = _skillLoadoutSlots[_cooldownIndex]._scriptSkill;
        if (!_slotSkill || _slotSkill._skillName != _skillName) { return; }
        // The client sends the zero-based rank, so it must equal the slot's struct rank minus one.
        if (_rank != _skillLoadoutSlots[_cooldownIndex]._skillStruct._rank - 1) { return; }
        if (_rank < 0 || _rank >= _slotSkill._skillRanks.Length) { return; }
        if (_player._currentPlayerCondition == PlayerCondition.Dead) { return; }
        if (_cooldownTimer > 0 || _skillCoolDowns[_cooldownIndex] > 0) { return; }
        if (_pStatus._currentMana < _slotSkill._skillRanks[_rank]._manaCost) { return; }
        if (_player._currentPlayerAction != PlayerAction.Idle) { return; }
        _currentCastRank = _rank;
        _currentCoolDownIndex = _cooldownIndex;
        // The skill that runs is looked up by name from the game manager, not taken from the slot.
        ScriptableSkill _skill = GameManager._current.LocateSkill(_skillName);
        if (!_skill) { return; }
        // The network property moves the player into the Casting action; Server_CastSkill and
        // Server_InterruptCast set it back to Idle.
        _player.Network_currentPlayerAction = PlayerAction.Casting;
        _cooldownTimer = _globalCooldown;
        _pCombat.Network_currentSheathCondition = WeaponSheathCondition.Sheathed;
        _skill.Init_SkillInput(_pStatus, _currentCastRank);
        Cast_Skill(_skill);
        // Every client starts the channel visual. Reset_CastConditions stops it when the cast ends
        // either way.
        Rpc_StartCastChannelEffect(_skillName);
    }

    [ClientRpc]
    void Rpc_StartCastChannelEffect(string _skillName)
    {
        ScriptableSkill _skill = GameManager._current.LocateSkill(_skillName);
        if (!_skill) { return; }
        _playerCastEffect.Play_ChannelEffect(_skill);
    }

    [ServerCallback]
    public void Cast_Skill(ScriptableSkill _skill)
    {
        if (!NetworkServer.active) { return; }
        _currentCastSkill = _skill;
        _isCasting = true;

    }

    // - Constants
    void Handle_GlobalCoolDown()
    {
        // The global cooldown length is reloaded from stat logics every frame, so the value set in
        // the inspector is replaced.
        _globalCooldown = GameManager._current._statLogics._skillGlobalCooldown;
        _underGlobalCooldown = _cooldownTimer > 0 ? true : false;
        
        //Handle GCD Timer
        if (_underGlobalCooldown)
        {
            if (_cooldownTimer > 0)
            {
                _cooldownTimer -= Time.deltaTime;
            }
            // Clamps an overshoot such as -0.01 back to exactly 0.
            if (_cooldownTimer <= 0)
            {
                _cooldownTimer = 0;
            }
        }

        //Handle Skills Cooldown Timer
        for (int i=0; i<_skillCoolDowns.Length; i++)
        {
            if (_skillCoolDowns[i] > 0)
            {
                _skillCoolDowns[i] -= Time.deltaTime;
            }
            // A slot cooldown of 8 seconds reaches 0 after about 8 seconds of frame time and then
            // stays at 0.
            if (_skillCoolDowns[i] < 0) { _skillCoolDowns[i] = 0; }
        }
    }

    void Handle_ChannelCasting()
    {
        if (_player._bufferingStatus) { return; }            // - LOADING SCENES
        // The timer is only kept while a cast is flagged, so each new channel starts from 0.
        if (!_isCasting) { _castTimer = 0; }
        if (_currentCastSkill) { _castTimer += Time.deltaTime; }
        else { return; }

        //CANCEL CASTING ANIMATION
        if (_pStatus._currentHealth <= 0) { Server_InterruptCast(); }
        // Checked again because the interrupt above may have cleared the skill.
        if (!_currentCastSkill) { return; }

        // Worked case: with a 1.5 second cast time, interrupt input is polled until the timer
        // reaches 1.5, and then the cast fires.
        if (_castTimer < _currentCastSkill._skillRanks[_currentCastRank]._castTime)
        {
            Handle_CastingControl();
        }
        else
        {
            // On a client this does nothing; the client's channel ends when Rpc_Client_CastSkill
            // or Rpc_Client_InterruptCast arrives.
            Server_CastSkill();
        }
    }

    [ClientCallback]
    void Handle_CastingControl()
    {
        if (!NetworkClient.active) { return; }
        if (!isLocalPlayer) { return; }

        if (_initCastInterruptInput) { return; }
        InputControlManager _inputConMan = InputControlManager.current;
        // An attack, dash or interact key press outside the UI counts as an interrupt, and only
        // with the mouse axis type.
        bool _castInterruptInput = (Input.GetKeyDown(_inputConMan.attack) || Input.GetKeyDown(_inputConMan.dash) || Input.GetKeyDown(_inputConMan.interact)) && !_player._inUI;
        
        if (_inputConMan.axisType == AnalogAxisType.Axis_Mouse & _castInterruptInput)
        {
            Cmd_InitCastInterrupt();
            // Set after the command is sent, so later presses in the same channel send nothing
            // more.
            _initCastInterruptInput = true;
        }
    }

    [Command]
    public void Cmd_InitCastInterrupt()
    {
        Server_InterruptCast();
    }

    [ServerCallback]
    public void Server_InterruptCast()    
    {
        // An interrupt leaves the slot cooldown unset; only the global cooldown that has already
        // started stays.
        if (!NetworkServer.active) { return; }
        //INTERRUPT CASTING ANIMATION - RETRIGGER TO RETURN TO AIMING IN MOVEMENT ANIM STATE
        _player.Network_currentPlayerAction = PlayerAction.Idle;
        // The RPC goes out before the server resets its own state. On a host the reset runs again
        // in the RPC, which does no harm.
        Rpc_Client_InterruptCast();
        Reset_CastConditions();
    }

    [ClientRpc]
    void Rpc_Client_InterruptCast()
    {
        if (isLocalPlayer) { ErrorPromptTextManager.current.Init_ErrorPrompt("Interrupted"); }
        _playerCastEffect.Play_InterruptEffect();
        Reset_CastConditions();
    }

    /// <summary>
    /// Fires the channelled skill on the server, starts its slot cooldown and sends the same result
    /// to clients.
    /// </summary>
    [ServerCallback]
    public void Server_CastSkill()
    {
        if (!NetworkServer.active) { return; }
        if (!_currentCastSkill) { return; }
        _player.Network_currentPlayerAction = PlayerAction.Idle;        // - Reset Player action
        _currentCastSkill.Init_SkillBehavior(_pStatus, _currentCastRank);
        _playerCastEffect.Play_CastEffect();
        // The cooldown length comes from the rank's data and is stored under the slot the cast
        // started from.
        _skillCoolDowns[_currentCoolDownIndex] = _currentCastSkill._skillRanks[_currentCastRank]._coolDown;
        Rpc_Client_CastSkill(_currentCastSkill._skillName, _currentCastRank, _currentCoolDownIndex);
        Reset_CastConditions();
    }

    [ClientRpc]
    void Rpc_Client_CastSkill(string _skillName, int _rankValue, int _cooldownIndex)
    {
        // A host already did this work in Server_CastSkill, so it returns here to avoid running
        // the behaviour twice.
        if (isServer) { return; }
        ScriptableSkill _skill = GameManager._current.LocateSkill(_skillName);
        if (!_skill) { return; }
        _skill.Init_SkillBehavior(_pStatus, _rankValue);
        _playerCastEffect.Play_CastEffect();
        // Gives the client its own copy of the slot cooldown, so its UI and the local check in
        // Client_SelectSkill match the server.
        _skillCoolDowns[_cooldownIndex] = _skill._skillRanks[_rankValue]._coolDown;
        Reset_CastConditions();
    }

    /// <summary>
    /// Shared ending for casts and interrupts: clears the latch, the channel visual, the skill and
    /// the timer, so the next Update treats the player as not casting.
    /// </summary>
    void Reset_CastConditions()
    {
        _initCastInterruptInput = false;
        _playerCastEffect.Stop_ChannelEffect();
        _currentCastSkill = null;
        _isCasting = false;
        _castTimer = 0f; 
    }
    #endregion
}
