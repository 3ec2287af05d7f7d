/*
 * Keeps a player's level, experience, skill and attribute points, class IDs and derived combat
 * stats in Mirror sync variables so the server owns them and clients receive them. The server
 * grants experience in GainExp, which can call OnLevelUp, and both feed Apply_StatCalculations.
 * That method rebuilds the stat struct from base values, per-attribute scripts, level-scaled
 * experience and equipped items. Clients spend attribute points through Cmd_ApplyAttributePoints,
 * which the server checks before updating the synced attribute list. Hooks on the synced values
 * refresh the local tab menu's phantom projection, and the attribute SyncList is mirrored into a
 * plain list used for calculations and saving.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Mirror;
using Mirror.RemoteCalls;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerStats : NetworkBehaviour
{
    /// <summary>
    /// Sibling components cached in Awake; _pVisual is used by the level-up effect and _pCombat
    /// decides which weapon slot counts toward stats.
    /// </summary>
    PlayerVisual _pVisual;
    PlayerSound _pSound;
    PlayerCombat _pCombat;


    /// <summary>
    /// Level starts at zero until Apply_StatCalculations raises it to 1; every synced field below
    /// carries its own dirty bit, in declaration order, in the serialize and deserialize methods.
    /// </summary>
    [Header("Player Stats Parameters")]
    [SyncVar] public int _currentLevel;
    [SyncVar] public int _currentExp;
    /// <summary>
    /// The hook re-projects the tab menu's phantom stats whenever the server pushes a new stat
    /// struct.
    /// </summary>
    [SyncVar(hook = nameof(OnStatStructChange))] public StatStruct _statStruct;
    [SyncVar] public StatStruct _bonusStatStruct;
    [SyncVar] public StatStruct _baseStatStruct;
    /// <summary>
    /// Working copy that Apply_StatCalculations builds and then publishes through
    /// Network_statStruct; it is not synced by itself.
    /// </summary>
    public StatStruct _newStatStruct;

    [Header("Player Class")]
    [SyncVar] public string _currentBaseClassID = string.Empty;
    [SyncVar] public string _currentSubClassID = string.Empty;
    public ScriptablePlayerBaseClass _baseClass = null;
    public ScriptablePlayerSubClass _subClass = null;


    /// <summary>
    /// Skill points are capped each server frame to level times the configured per-level amount.
    /// </summary>
    [Header("Skill Points")]
    [SyncVar(hook = nameof(OnSkillPointChange))] public int _currentSkillPoints;

    /// <summary>
    /// Attribute points are capped the same way, and the hook keeps the tab menu's phantom count in
    /// step while points are being applied.
    /// </summary>
    [Header("Attributes")]
    [SyncVar(hook = nameof(OnAttributePointChange))] public int _currentAttributePoints;
    /// <summary>
    /// Plain copy of _syncAttributes, kept in the same order by OnAttributesUpdated, so index i
    /// here matches stat attribute i in the stat logics.
    /// </summary>
    public List<AttributeStruct> _playerAttributes = new List<AttributeStruct>();
    /// <summary>
    /// Server-authoritative attribute list; it must be registered in the constructor so Mirror
    /// serializes it.
    /// </summary>
    public readonly SyncList<AttributeStruct> _syncAttributes = new SyncList<AttributeStruct>();
    
    
    
    /// <summary>
    /// Snapshot filled by Apply_ToStatProfile and handed to the profile manager's character file.
    /// </summary>
    [Header("Player Stats Profile")]
    public PlayerStats_Profile _playerStatsProfile;

    
    #region - Attribute Modification Methods -
    /// <summary>
    /// While the stats cell is applying points, the phantom count shifts by the synced change, e.g.
    /// 5 to 3 subtracts 2, so the preview matches what the server accepted.
    /// </summary>
    void OnAttributePointChange(int oldValue, int newValue)
    {
        if (isLocalPlayer)
        {
            if (TabMenu._current._statsCell._globalApplyingAttributePoints)
            {
                TabMenu._current._statsCell._phantomAtbPoints += newValue - oldValue;
            }
        }
    }
    /// <summary>
    /// Registered as the skill-point hook in the setter and deserializer; it does nothing when
    /// called.
    /// </summary>
    void OnSkillPointChange(int oldValue, int newValue)
    {
        
    }
    #endregion

    #region - Stat Struct Synchronization -
    /// <summary>
    /// Runs on every client that receives a new stat struct, but only the local player's menu
    /// re-projects, and only while it is in applying mode.
    /// </summary>
    void OnStatStructChange(StatStruct oldValue, StatStruct newValue)
    {
        if (isLocalPlayer)
        {
            if (TabMenu._current._statsCell._globalApplyingAttributePoints)
            {
                TabMenu._current._statsCell.Project_PhantomAttributeStats();
            }
        }
    }
    #endregion

    #region - Start & Stop -
    /// <summary>
    /// Components are resolved here so the RPC handlers and Apply_EquipmentStats can use them
    /// without lookups.
    /// </summary>
    private void Awake()
    {
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pCombat = GetComponent<PlayerCombat>();
    }
    /// <summary>
    /// The callback is attached after initial sync, so entries already in the list are replayed as
    /// adds to build _playerAttributes and the local stat rows.
    /// </summary>
    private void Start()
    {
        _syncAttributes.Callback += OnAttributesUpdated;

        for (int i = 0; i < _syncAttributes.Count; i++)
        {
            OnAttributesUpdated(SyncList<AttributeStruct>.Operation.OP_ADD, i, new AttributeStruct(), _syncAttributes[i]);
        }
    }

    /// <summary>
    /// Add inserts at the same index and, for the local player, creates a stats-cell row; set
    /// replaces in place; every other operation is treated as a removal at that index.
    /// </summary>
    void OnAttributesUpdated(SyncList<AttributeStruct>.Operation _op, int _index, AttributeStruct _oldAttribute, AttributeStruct _newAttribute)
    {
        if (_op == SyncList<AttributeStruct>.Operation.OP_ADD)
        {
            _playerAttributes.Insert(_index, _newAttribute);
            if (isLocalPlayer) TabMenu._current._statsCell.Create_StatListData(_newAttribute);
        }
        else if (_op == SyncList<AttributeStruct>.Operation.OP_SET) _playerAttributes[_index] = _newAttribute;
        else _playerAttributes.RemoveAt(_index);
    }
    #endregion

    #region - Update Logic -
    /// <summary>
    /// Runs each frame, but the body only acts on the server.
    /// </summary>
    void Update() => Handle_RuntimeStats();
    /// <summary>
    /// The F7 key triggers a level up on the server, and the remaining steps clamp exp to at least
    /// zero and keep points between zero and level times the per-level grant.
    /// </summary>
    [ServerCallback]
    void Handle_RuntimeStats()
    {
        if (!NetworkServer.active) return;

        if (Input.GetKeyDown(KeyCode.F7))
        {
            OnLevelUp();
        }

        // Variable Declarations
        int attributePointsEachLevel = GameManager._current._statLogics._attributePointsEachLevel;
        // Example: at level 4 with 2 attribute points per level, anything above 8 is cut to 8 and
        // anything negative is raised to 0.
        int skillPointsEachLevel = GameManager._current._statLogics._skillPointsEachLevel;


        // Constant Resets
        if (_currentExp <= 0)
            Network_currentExp = 0;

        if (_currentAttributePoints > _currentLevel * attributePointsEachLevel)
        {
            Network_currentAttributePoints = _currentLevel * attributePointsEachLevel;
        }
        if (_currentSkillPoints > _currentLevel * skillPointsEachLevel)
        {
            Network_currentSkillPoints = _currentLevel * skillPointsEachLevel;
        }
        if (_currentAttributePoints < 0)
        {
            Network_currentAttributePoints = 0;
        }
        if (_currentSkillPoints < 0)
        {
            Network_currentSkillPoints = 0;
        }
    }
    #endregion

    #region - Command Methods -

    #region - Attribute Methods -
    /// <summary>
    /// Builds one synced attribute per configured stat attribute, with its index as the ID and a
    /// starting value of 3; each call appends, so calling it twice duplicates the list.
    /// </summary>
    [ServerCallback]
    public void Init_AttributeListing()
    {
        if (!NetworkServer.active) return;

        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeStruct _struct = new AttributeStruct
            {
                _attributeName    = GameManager._current._statLogics._statAttributes[i]._attributeName,
                _attributeID      = i,
                _attributeValue   = 3
            };
            _syncAttributes.Add(_struct);
        }
    }
    #endregion

    #region - Stat Struct Calculations -
    /// <summary>
    /// Scales experience by how far the source level is from the player's level, adds it, reports
    /// it to the client and levels up once when the threshold is crossed; players at max level gain
    /// nothing.
    /// </summary>
    [ServerCallback]
    public void GainExp(int _expGain, int _passedLevel)
    {
        if (!NetworkServer.active) return;
        #region - Local Variables -
        int maxLevel = GameManager._current._statLogics._maxMainLevel;
        int expGain = _expGain;
        int passedLevel = _passedLevel;
        string finalMessage = string.Empty;
        #endregion

        if (_currentLevel >= maxLevel)
        {
            return;
        }
        #region - Experience Gain Penalties & Bonuses -
        // A lower source level loses 30% per level of difference, e.g. 100 exp from 2 levels below
        // becomes 100 × 0.4 = 40, 3 below gives 10, 4 below goes negative and is clamped to 0.
        if (passedLevel < _currentLevel)
        {
            int levelDifference = _currentLevel - passedLevel;
            float _penaltyMultiplier = 0.3f;
            float experienceMultiplier = 1f + (passedLevel - _currentLevel) * _penaltyMultiplier;
            int finalAmount = (int)(expGain * experienceMultiplier);

            
            // Five or more levels below always gives zero, whatever the multiplier produced.
            if (levelDifference >= 5)
                finalAmount = 0;
            
            if (finalAmount <= 0)
                finalAmount = 0;


            expGain = finalAmount;
        }
        // A higher source level uses the largest tier reached: 1 level up gives ×1.02, 2 to 4 give
        // ×1.35, 5 or more give ×1.45, e.g. 100 becomes 102, 135 or 145.
        if (passedLevel > _currentLevel)
        {
            int levelDifference = passedLevel - _currentLevel;
            int finalExpAmount = 0;

            if (levelDifference >= 1)
            {
                finalExpAmount = (int)(expGain * 1.02f);
            }
            if (levelDifference >= 2)
            {
                finalExpAmount = (int)(expGain * 1.35f);
            }
            if (levelDifference >= 5)
            {
                finalExpAmount = (int)(expGain * 1.45f);
            }
            // Beyond 5 levels the ×1.45 amount is capped at 35% of the current max exp, e.g. 145
            // against a 300 threshold becomes 105.
            if (levelDifference > 5)
            {
                float experienceBonus = Mathf.Clamp(finalExpAmount, 0, 0.35f * _statStruct._maxExp);
                expGain = (int)experienceBonus;
            }
            else
            {
                expGain = finalExpAmount;
            }
        }
        #endregion

        // Equal source and player levels skip both branches, so the exp arrives unchanged.
        Network_currentExp += expGain;

        if (expGain > 0)
        {
            finalMessage = $"Gained experience. (+{expGain})";
            Rpc_DisplayExpFloatText(expGain);
        }

        // The message is set only when exp was positive, so zero gains send no chat line.
        if (finalMessage != string.Empty)
        {
            GetComponent<ChatBehaviour>().Target_GameLogicMessage(finalMessage);
        }

        // The threshold is subtracted before leveling, so overflow carries into the new level;
        // only one level is granted per call even if the remainder still exceeds the new
        // threshold.
        if (_currentExp >= _statStruct._maxExp)
        {
            Network_currentExp -= _statStruct._maxExp;
            OnLevelUp();
        }
    }
    /// <summary>
    /// Raises the level by one, grants the configured attribute and skill points, rebuilds stats,
    /// refills health and mana to the new maxima, announces it in chat and the host console, plays
    /// the effect on clients and asks the owner to save.
    /// </summary>
    [ServerCallback]
    public void OnLevelUp()
    {
        if (!NetworkServer.active) return;
        if (_currentLevel >= GameManager._current._statLogics._maxMainLevel)
        {
            return;
        }

        // Variable Declarations
        Player player = GetComponent<Player>();
        StatusEntity _status = GetComponent<StatusEntity>();
        ChatBehaviour chat = GetComponent<ChatBehaviour>();


        // The level must rise before Apply_StatCalculations so the new max exp and attribute
        // scaling use the new level.
        Network_currentLevel += 1;
        
        int apForLevel = GameManager._current._statLogics._attributePointsEachLevel;
        int skpForLevel = GameManager._current._statLogics._skillPointsEachLevel;

        Network_currentAttributePoints += apForLevel;
        Network_currentSkillPoints += skpForLevel;

        // Health and mana are filled from the struct this call just published, so this must run
        // before the refill.
        Apply_StatCalculations();

        // Health & Mana Fill
        _status.Network_currentHealth = _statStruct._maxHealth;
        _status.Network_currentMana = _statStruct._maxMana;


        // Local Effects & Messages
        chat.Target_GameLogicMessage($"<color=yellow><b>You are now level {_currentLevel}!</b></color>");
        chat.Target_GameLogicMessage($"Obtained ATP. (+{apForLevel})");
        chat.Target_GameLogicMessage($"Obtained SKP. (+{skpForLevel})");


        // Console Message
        HostConsole._current.New_LogMessage($"{player._nickname} leveled up to {_currentLevel}.");




        // Sent to all clients, each of which plays the effect unless that player is buffering.
        Rpc_LevelUpEffect();

        // Auto-Apply
        Apply_StatCalculations();
        player.Target_SaveProfile(); // Save to Profile
    }
    /// <summary>
    /// The body serializes the call and sends it to clients; Mirror routes it by this exact
    /// signature string to InvokeUserCode_Rpc_LevelUpEffect.
    /// </summary>
    [ClientRpc]
    void Rpc_LevelUpEffect()
    {
        NetworkWriterPooled writer = NetworkWriterPool.Get();
        SendRPCInternal("System.Void PlayerStats::Rpc_LevelUpEffect()", writer, 0, true);
        NetworkWriterPool.Return(writer);
    }
    /// <summary>
    /// Carries the gained amount as an int, read back by the handler in the same order.
    /// </summary>
    [ClientRpc]
    void Rpc_DisplayExpFloatText(int _value)
    {
        NetworkWriterPooled writer = NetworkWriterPool.Get();
        writer.WriteInt(_value);
        SendRPCInternal("System.Void PlayerStats::Rpc_DisplayExpFloatText(System.Int32)", writer, 0, true);
        NetworkWriterPool.Return(writer);
    }
    /// <summary>
    /// Builds a fresh stat struct from config base values and clamped base combat stats, applies
    /// per-attribute scripts and level-scaled experience above level 1, adds equipment and
    /// publishes the result to clients.
    /// </summary>
    [ServerCallback]
    public void Apply_StatCalculations()
    {
        if (!NetworkServer.active) return;

        // Variable Declarations
        GameManager manager = GameManager._current;
        StatLogics stats = manager._statLogics;

        int attackValue = _baseStatStruct._attack;
        int defenseValue = _baseStatStruct._defense;
        int magicAtkValue = _baseStatStruct._magicAttack;
        int rangedAtkValue = _baseStatStruct._rangedAttack;

        // Each base combat value is limited to the range 1 to 5, e.g. 8 becomes 5 and 0 or a
        // negative becomes 1.
        if (attackValue > 5)
        {
            attackValue = 5;
        }

        if (defenseValue > 5)
        {
            defenseValue = 5;
        }

        if (magicAtkValue > 5)
        {
            magicAtkValue = 5;
        }

        if (rangedAtkValue > 5)
        {
            rangedAtkValue = 5;
        }



        if (attackValue <= 0)
        {
            attackValue = 1;
        }

        if (defenseValue <= 0)
        {
            defenseValue = 1;
        }

        if (magicAtkValue   <= 0)
        {
            magicAtkValue = 1;
        }
        
        if (rangedAtkValue  <= 0)
        {
            rangedAtkValue = 1;
        }

        _newStatStruct = new StatStruct
        {
            _maxHealth                  = manager._statLogics._baseMaxHealth,
            _maxMana                    = manager._statLogics._baseMaxMana,
            _maxStamina                 = manager._statLogics._baseMaxStamina,
            _maxExp                     = manager._statLogics._mainLevel_BaseExperience,
            _attack                     = attackValue,
            _defense                    = defenseValue,
            _magicAttack                = magicAtkValue,
            _rangedAttack               = rangedAtkValue,
            _critChance                 = 1.5f,
            _evasionChance              = 0.1f,
            _criticalAttackBonus        = 2.65f,
            _criticalMagicAttackBonus   = 2.65f,
            _criticalRangedAttackBonus  = 2.65f
        };

        // A level of zero or below is raised to 1 here, and the level-1 branch below then applies.
        if (_currentLevel <= 0)
        {
            Network_currentLevel = 1;
        }


        // At level 1 the base struct is published directly and all unspent points are reset to
        // zero; exp stays at the base threshold.
        if (_currentLevel == 1)
        {
            Network_statStruct = _newStatStruct;
            Network_currentSkillPoints = 0;
            Network_currentAttributePoints = 0;
        }
        else
        {
            // Attribute i in the config is paired with _playerAttributes[i], so both lists must be
            // the same length and order.
            for (int i = 0; i < stats._statAttributes.Length; i++)
            {
                ScriptableStatAttribute _attribute = stats._statAttributes[i];
                _attribute.Apply_AttributeCalculation(this, _playerAttributes[i]._attributeValue, _newStatStruct);
            }

            // The threshold grows geometrically, e.g. base 100 with modifier 1.2 at level 3 gives
            // floor(100 × 1.728) = 172.
            float levelPow = Mathf.Pow(stats._mainLevel_GrowthModifier, _currentLevel);
            int finalExperience = (int)Mathf.Floor(stats._mainLevel_BaseExperience * levelPow);

            _newStatStruct._maxExp = finalExperience;
        }

        // Equipment is added last, so its bonuses sit on top of attribute effects and are not
        // clamped to 1 to 5.
        Apply_EquipmentStats(_newStatStruct);
        Network_statStruct = _newStatStruct;
    }
    /// <summary>
    /// Adds attack, defense, magic and ranged bonuses from every filled slot except the weapon slot
    /// not in use, then stores the result in _newStatStruct and in the local stats-cell projection.
    /// </summary>
    public void Apply_EquipmentStats(StatStruct _statStruct)
    {
        // Variable Declarations
        PlayerEquipment _equipment = GetComponent<PlayerEquipment>();

        for (int i = 0; i < _equipment._equips.Length; i++)
        {
            if (_equipment._equips[i]._scriptableEquip)
            {
                // With the alternate weapon active, the slot tagged "Weapon" is skipped; otherwise
                // the slot tagged "Alt Weapon" is skipped, so only one weapon counts.
                if (_pCombat._isUsingAltWeapon)
                {
                    if (_equipment._equips[i]._equipTag != "Weapon")
                    {
                        Update_EquipStats(_equipment._equips[i]._heldItem);
                    }
                }
                else
                {
                    if (_equipment._equips[i]._equipTag != "Alt Weapon")
                    {
                        Update_EquipStats(_equipment._equips[i]._heldItem);
                    }
                }
            }
        }
        


        _newStatStruct = _statStruct;

        if (isLocalPlayer)
            TabMenu._current._statsCell._projectionStatStruct = _statStruct;

        // Adds to the method's own copy of the struct, which is why the copy is written back to
        // _newStatStruct after the loop.
        void Update_EquipStats(ItemData _Idata)
        {
            _statStruct._attack += _Idata._statStruct._attack;
            _statStruct._defense += _Idata._statStruct._defense;
            _statStruct._magicAttack += _Idata._statStruct._magicAttack;
            _statStruct._rangedAttack += _Idata._statStruct._rangedAttack;
        }
    }
    #endregion
    
    #endregion
    
    #region - Save & Load Profile Methods -
    /// <summary>
    /// Copies level, exp, class IDs, base stats, unspent points and attributes into the profile and
    /// attaches it to the character file; it does nothing when no profile manager exists.
    /// </summary>
    public void Apply_ToStatProfile()
    {
        if (!ProfileDataManager._current) return;

        #region #1 - Stats
        _playerStatsProfile._currentLevel       = _currentLevel;
        _playerStatsProfile._currentExp         = _currentExp;
        _playerStatsProfile._baseClassID        = _currentBaseClassID;
        _playerStatsProfile._subClassID         = _currentSubClassID;
        _playerStatsProfile._baseStatStruct     = _baseStatStruct;
        _playerStatsProfile._skillPoints        = _currentSkillPoints;
        _playerStatsProfile._attributePoints    = _currentAttributePoints;
        _playerStatsProfile._attributes         = _playerAttributes.ToArray();
        #endregion

        ProfileDataManager._current._characterFile._statsProfile = _playerStatsProfile;
    }
    #endregion

    #region - Mirror Genetrated Codes -
    /// <summary>
    /// Runs at subsystem registration, before scenes load, so the command and both RPCs are known
    /// by their signature strings before any message arrives.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void InitializeOnce()
    {
        RemoteProcedureCalls.RegisterCommand(typeof(PlayerStats), "System.Void PlayerStats::Cmd_ApplyAttributePoints(System.Int32[],System.Int32[])", new RemoteCallDelegate(InvokeUserCode_Cmd_ApplyAttributePoints__Int32Array__Int32Array), true);
        RemoteProcedureCalls.RegisterRpc(typeof(PlayerStats), "System.Void PlayerStats::Rpc_LevelUpEffect()", new RemoteCallDelegate(InvokeUserCode_Rpc_LevelUpEffect));
        RemoteProcedureCalls.RegisterRpc(typeof(PlayerStats), "System.Void PlayerStats::Rpc_DisplayExpFloatText(System.Int32)", new RemoteCallDelegate(InvokeUserCode_Rpc_DisplayExpFloatText__Int32));
    }

    /// <summary>
    /// Each Network_ property reads its field directly and writes through GeneratedSyncVarSetter
    /// with a unique bit, 1 through 256 in field order, which marks the field dirty and runs the
    /// hook if one is given.
    /// </summary>
    public int Network_currentLevel
    {
        get
        {
            return _currentLevel;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _currentLevel, 1uL, null);
        }
    }

    public int Network_currentExp
    {
        get
        {
            return _currentExp;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _currentExp, 2uL, null);
        }
    }

    public StatStruct Network_statStruct
    {
        get
        {
            return _statStruct;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _statStruct, 4uL, OnStatStructChange);
        }
    }

    public StatStruct Network_bonusStatStruct
    {
        get
        {
            return _bonusStatStruct;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _bonusStatStruct, 8uL, null);
        }
    }

    public StatStruct Network_baseStatStruct
    {
        get
        {
            return _baseStatStruct;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _baseStatStruct, 16uL, null);
        }
    }

    public string Network_currentBaseClassID
    {
        get
        {
            return _currentBaseClassID;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _currentBaseClassID, 32uL, null);
        }
    }

    public string Network_currentSubClassID
    {
        get
        {
            return _currentSubClassID;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _currentSubClassID, 64uL, null);
        }
    }

    public int Network_currentSkillPoints
    {
        get
        {
            return _currentSkillPoints;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _currentSkillPoints, 128uL, OnSkillPointChange);
        }
    }

    public int Network_currentAttributePoints
    {
        get
        {
            return _currentAttributePoints;
        }
		[param: In]
        set
        {
            GeneratedSyncVarSetter(value, ref _currentAttributePoints, 256uL, OnAttributePointChange);
        }
    }

	/// <summary>
	/// Registering the SyncList in the constructor lets Mirror track and send its changes alongside
	/// the sync variables.
	/// </summary>
	public PlayerStats()
	{
		InitSyncObject(_syncAttributes);
	}

    /// <summary>
    /// Client-side stub that writes both arrays and sends them to the server; requiresAuthority
    /// means only the owning client may send it.
    /// </summary>
    [Command]
    public void Cmd_ApplyAttributePoints(int[] _attributeValues, int[] _pointsSpent)
    {
        NetworkWriterPooled writer = NetworkWriterPool.Get();
        GeneratedNetworkCode._Write_System_Int32_Array(writer, _attributeValues);
        GeneratedNetworkCode._Write_System_Int32_Array(writer, _pointsSpent);
        SendCommandInternal("System.Void PlayerStats::Cmd_ApplyAttributePoints(System.Int32[],System.Int32[])", writer, 0, requiresAuthority: true);
        NetworkWriterPool.Return(writer);
    }

    /// <summary>
    /// Applies each entry only when the points spent are between zero and the remaining points and
    /// the new value equals the old value plus spent, e.g. old 3 with 2 spent must send 5;
    /// mismatched entries are skipped and stats are rebuilt afterwards.
    /// </summary>
    protected void UserCode_Cmd_ApplyAttributePoints__Int32Array__Int32Array(int[] _attributeValues, int[] _pointsSpent)
    {
        if (_currentAttributePoints <= 0)
        {
            return;
        }
        if (_attributeValues == null || _pointsSpent == null)
        {
            return;
        }
        ScriptableStatAttribute[] statAttributes = GameManager._current._statLogics._statAttributes;
        // The loop covers only indexes present in both arrays, the config and the synced list, so
        // shorter client arrays cannot index past either list.
        int count = Mathf.Min(Mathf.Min(_attributeValues.Length, _pointsSpent.Length), Mathf.Min(statAttributes.Length, _syncAttributes.Count));
        for (int i = 0; i < count; i++)
        {
            // Points are deducted entry by entry, so once they run out the remaining entries are
            // ignored.
            if (_currentAttributePoints <= 0)
            {
                break;
            }
            int spent = _pointsSpent[i];
            if (spent < 0 || spent > _currentAttributePoints)
            {
                continue;
            }
            // The sum is taken as long so a large spent value cannot overflow int and match by
            // wraparound.
            if ((long)_attributeValues[i] != (long)_syncAttributes[i]._attributeValue + spent)
            {
                continue;
            }
            ScriptableStatAttribute scriptableStatAttribute = statAttributes[i];
            AttributeStruct attributeStruct = new AttributeStruct
            {
                _attributeName = scriptableStatAttribute._attributeName,
                _attributeID = i,
                _attributeValue = _attributeValues[i]
            };
            _syncAttributes[i] = attributeStruct;
            Network_currentAttributePoints -= spent;
        }
        Apply_StatCalculations();
    }

    /// <summary>
    /// Reads both arrays in the order the client wrote them, and runs the command only on an active
    /// server.
    /// </summary>
    protected static void InvokeUserCode_Cmd_ApplyAttributePoints__Int32Array__Int32Array(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("Command Cmd_ApplyAttributePoints called on client.");
        }
        else
        {
            ((PlayerStats)obj).UserCode_Cmd_ApplyAttributePoints__Int32Array__Int32Array(GeneratedNetworkCode._Read_System_Int32_Array(reader), GeneratedNetworkCode._Read_System_Int32_Array(reader));
        }
    }

    /// <summary>
    /// Shows and plays the level-up visual, first setting the LerpScale child's x scale to 0.
    /// </summary>
    protected void UserCode_Rpc_LevelUpEffect()
    {
        Player player = GetComponent<Player>();
        if (!player._bufferingStatus)
        {
            _pVisual._levelupEffect.gameObject.SetActive(value: true);
            _pVisual._levelupEffect.gameObject.GetComponentInChildren<LerpScale>().gameObject.transform.localScale = new Vector3(0f, 1f, 1f);
            _pVisual._levelupEffect.Play();
        }
    }

    /// <summary>
    /// Client-side dispatcher; when no client is active it logs an error instead of running the
    /// effect.
    /// </summary>
    protected static void InvokeUserCode_Rpc_LevelUpEffect(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC Rpc_LevelUpEffect called on server.");
        }
        else
        {
            ((PlayerStats)obj).UserCode_Rpc_LevelUpEffect();
        }
    }
    /// <summary>
    /// Spawns "+N EXP" floating text in the experience color over this player's network identity.
    /// </summary>
    protected void UserCode_Rpc_DisplayExpFloatText__Int32(int _value)
    {
        GameManager._current.Spawn_FloatingText($"+{_value} EXP", GetComponent<NetworkIdentity>(), FloatTextColor.Exp, 2.85f);
    }

    protected static void InvokeUserCode_Rpc_DisplayExpFloatText__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC Rpc_DisplayExpFloatText called on server.");
        }
        else
        {
            ((PlayerStats)obj).UserCode_Rpc_DisplayExpFloatText__Int32(reader.ReadInt());
        }
    }


    /// <summary>
    /// A full write sends all nine fields in declaration order; a delta writes the dirty mask first
    /// and then only flagged fields, in the same bit order.
    /// </summary>
    public override bool SerializeSyncVars(NetworkWriter writer, bool forceAll)
    {
        bool result = base.SerializeSyncVars(writer, forceAll);
        if (forceAll)
        {
            writer.WriteInt(_currentLevel);
            writer.WriteInt(_currentExp);
            GeneratedNetworkCode._Write_StatStruct(writer, _statStruct);
            GeneratedNetworkCode._Write_StatStruct(writer, _bonusStatStruct);
            GeneratedNetworkCode._Write_StatStruct(writer, _baseStatStruct);
            writer.WriteString(_currentBaseClassID);
            writer.WriteString(_currentSubClassID);
            writer.WriteInt(_currentSkillPoints);
            writer.WriteInt(_currentAttributePoints);
            return true;
        }
        writer.WriteULong(base.syncVarDirtyBits);
        if ((base.syncVarDirtyBits & 1L) != 0L)
        {
            writer.WriteInt(_currentLevel);
            result = true;
        }
        if ((base.syncVarDirtyBits & 2L) != 0L)
        {
            writer.WriteInt(_currentExp);
            result = true;
        }
        if ((base.syncVarDirtyBits & 4L) != 0L)
        {
            GeneratedNetworkCode._Write_StatStruct(writer, _statStruct);
            result = true;
        }
        if ((base.syncVarDirtyBits & 8L) != 0L)
        {
            GeneratedNetworkCode._Write_StatStruct(writer, _bonusStatStruct);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x10L) != 0L)
        {
            GeneratedNetworkCode._Write_StatStruct(writer, _baseStatStruct);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x20L) != 0L)
        {
            writer.WriteString(_currentBaseClassID);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x40L) != 0L)
        {
            writer.WriteString(_currentSubClassID);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x80L) != 0L)
        {
            writer.WriteInt(_currentSkillPoints);
            result = true;
        }
        if ((base.syncVarDirtyBits & 0x100L) != 0L)
        {
            writer.WriteInt(_currentAttributePoints);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Must read in exactly the order SerializeSyncVars writes, passing each hook so client
    /// callbacks fire on initial and delta updates.
    /// </summary>
    public override void DeserializeSyncVars(NetworkReader reader, bool initialState)
    {
        base.DeserializeSyncVars(reader, initialState);
        if (initialState)
        {
            GeneratedSyncVarDeserialize(ref _currentLevel, null, reader.ReadInt());
            GeneratedSyncVarDeserialize(ref _currentExp, null, reader.ReadInt());
            GeneratedSyncVarDeserialize(ref _statStruct, OnStatStructChange, GeneratedNetworkCode._Read_StatStruct(reader));
            GeneratedSyncVarDeserialize(ref _bonusStatStruct, null, GeneratedNetworkCode._Read_StatStruct(reader));
            GeneratedSyncVarDeserialize(ref _baseStatStruct, null, GeneratedNetworkCode._Read_StatStruct(reader));
            GeneratedSyncVarDeserialize(ref _currentBaseClassID, null, reader.ReadString());
            GeneratedSyncVarDeserialize(ref _currentSubClassID, null, reader.ReadString());
            GeneratedSyncVarDeserialize(ref _currentSkillPoints, OnSkillPointChange, reader.ReadInt());
            GeneratedSyncVarDeserialize(ref _currentAttributePoints, OnAttributePointChange, reader.ReadInt());
            return;
        }
        // The mask read here is the dirty bits the server wrote, so each bit decides whether its
        // field's value follows in the stream.
        long num = (long)reader.ReadULong();
        if ((num & 1L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _currentLevel, null, reader.ReadInt());
        }
        if ((num & 2L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _currentExp, null, reader.ReadInt());
        }
        if ((num & 4L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _statStruct, OnStatStructChange, GeneratedNetworkCode._Read_StatStruct(reader));
        }
        if ((num & 8L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _bonusStatStruct, null, GeneratedNetworkCode._Read_StatStruct(reader));
        }
        if ((num & 0x10L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _baseStatStruct, null, GeneratedNetworkCode._Read_StatStruct(reader));
        }
        if ((num & 0x20L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _currentBaseClassID, null, reader.ReadString());
        }
        if ((num & 0x40L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _currentSubClassID, null, reader.ReadString());
        }
        if ((num & 0x80L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _currentSkillPoints, OnSkillPointChange, reader.ReadInt());
        }
        if ((num & 0x100L) != 0L)
        {
            GeneratedSyncVarDeserialize(ref _currentAttributePoints, OnAttributePointChange, reader.ReadInt());
        }
    }
    #endregion
}
