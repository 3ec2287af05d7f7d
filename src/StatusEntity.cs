/*
 * Tracks an entity's health, mana and stamina, keeps them and a list of condition names in sync
 * over Mirror, and turns incoming damage into health loss, blocking, knockback, pain animations
 * and client visuals. Awake decides whether the object is a player or a creep, and most later
 * branches pick player or creep stats from that cached role. Each frame the server clamps values,
 * runs regen and detects death, while every peer ticks conditions; LateUpdate then redraws the
 * health bar and stamina wheel on clients. Damage enters through TakeDamage on the server, and
 * results reach clients through SyncVar hooks, the synced condition list and ClientRpc effect
 * calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public partial class StatusEntity : NetworkBehaviour, ITakeDamage
{
    #region Values
    //NetworkBehaviours
    [HideInInspector] public Player _isPlayer;
    /// <summary>
    /// Set in Awake only when a Creep component exists; while it stays null, every creep branch
    /// below is skipped.
    /// </summary>
    [HideInInspector] public Creep _isCreep;
    /// <summary>
    /// Cached only for players; player branches read max health, mana, stamina and level from it,
    /// so it must be present whenever _isPlayer is set.
    /// </summary>
    PlayerStats _pStats;

    [Header("Status Entity Params")]
    [SyncVar(hook = nameof(OnHealthChange))] public int _currentHealth;
    [SyncVar(hook = nameof(OnManaChange))] public int _currentMana;
    /// <summary>
    /// Stamina is synced without a hook, so clients read the raw value directly in the stamina
    /// wheel and the block hit effect.
    /// </summary>
    [SyncVar] public int _currentStamina;

    [Header("Health / Mana Regen")] //Regen
    //Regen Rates
    [SyncVar] public float _healthRegenRate = 3.25f;
    /// <summary>
    /// Seconds per point: once regen has started, 1 mana is added each time the accumulator passes
    /// this value, so the default gives 1 mana every 1.25 s.
    /// </summary>
    [SyncVar] public float _manaRegenRate = 1.25f;
    /// <summary>
    /// Seconds per stamina point; at 0.65 s a player regains about 15 stamina over 10 s of active
    /// regen.
    /// </summary>
    [SyncVar] public float _stamRegenRate = 0.65f;

    /// <summary>
    /// Accumulators of elapsed seconds toward the next single point; each resets to 0 when a point
    /// is added and whenever regen is off.
    /// </summary>
    private float _currentManaRegenRate;
    private float _currentHealthRegenRate;
    private float _currentStamRegenRate;

    //Regen Buffers
    private float _regenHealthBuffer;
    /// <summary>
    /// Seconds waited since the last Change_ call, block or full refill; regen turns on only after
    /// this passes its threshold, 7.5 s for mana and 2 s for stamina.
    /// </summary>
    private float _regenManaBuffer;
    private float _regenStamBuffer;

    //Can Regen
    bool _canRegenHealth = false;
    /// <summary>
    /// Set by the regen handlers once the waiting buffer is full; cleared by the Change_ methods,
    /// by blocking for stamina, and on reaching max.
    /// </summary>
    bool _canRegenMana = false;
    bool _canRegenStamina = false;
    #endregion

    #region Conditions
    [Header("Conditions / Buffs")]
    //List
    public List<ConditionData> _appliedConditions = new List<ConditionData>();
    /// <summary>
    /// Server-owned list of condition names. Its indices line up with _appliedConditions because
    /// OnConditionsUpdated appends on add and removes the same index on remove, and index-based
    /// removals in this class rely on that alignment.
    /// </summary>
    public readonly SyncList<string> _syncConditions = new SyncList<string>(); 
    #endregion

    #region Visual
    [Header("UI")]
    [SerializeField] private GameObject _healthBarObject = null;
    [SerializeField] private Image _healthBarFill = null;
    [SerializeField] private CanvasGroup _stamWheelGroup = null;
    [SerializeField] private Image _stamWheelFill = null;
    [SerializeField] private Image _stamWheelGhostFill = null;
    [SerializeField] private Image _stamWheelBackdrop = null;

    /// <summary>
    /// Fill values kept between frames so the stamina fills can ease toward their target instead of
    /// jumping.
    /// </summary>
    private float _healthFillAmount;
    private float _stamFillAmount;
    private float _stamGhostFillAmount;
    #endregion

    #region Targeting/Buff System
    [Header("Targeting")]
    public bool _isTargeted = false;
    /// <summary>
    /// Health SyncVar hook. For players a drop shows floating damage text. For creeps a value at or
    /// above max plays the spawn effect unless RenderModify's _RefreshScale is set, and a drop
    /// plays hurt or death visuals on pure clients and shows damage text.
    /// </summary>
    void OnHealthChange(int oldValue, int newValue)
    {
        if(_isPlayer && newValue < oldValue)
        {
            // A drop that starts above max, such as the regen clamp bringing an overfilled value
            // back to max, prints no text.
            if(oldValue <= _pStats._statStruct._maxHealth)
                DisplayFloatText(FloatTextColor.PlayerTakeDamage, oldValue, newValue);
        }

        if (_isCreep)
        {
            RenderModify _rMod = _isCreep.GetComponent<RenderModify>();

            if (newValue >= _isCreep._creepStatStruct._maxHealth && !_rMod._RefreshScale)
            {
                _isCreep.SpawnInEffect();
            }

            if (newValue < oldValue)
            {
                //Show Client Anim
                if (isClientOnly)
                {
                    // Gated on isClientOnly because on a host the server path in
                    // Process_CreepTakeDamage already calls BaseCreep_OnHurt and
                    // BaseCreep_OnDeath.
                    _isCreep.BaseCreep_OnHurt();
                    _isCreep._creepBehavior.Behavior_OnHurt();

                    if (newValue <= 0)
                    {
                        _isCreep.BaseCreep_OnDeath();
                    }
                }


                //Display Float Text
                if (oldValue <= _isCreep._creepStatStruct._maxHealth)
                    DisplayFloatText(FloatTextColor.Damage, oldValue, newValue);
            }
        }
    }
    /// <summary>
    /// Mana hook with an empty body; mana changes trigger nothing on clients.
    /// </summary>
    void OnManaChange(int oldValue, int newValue)
    {

    }
    #endregion

    //END OF VARIABLES
    //START OF ENGINE

    #region Engine
    private void Awake()
    {

        // TryGetComponent leaves a role null when its component is missing. An object with neither
        // component runs only the shared paths, and one with both would run both branches wherever
        // they appear.
        if (gameObject.TryGetComponent<Player>(out Player player))
        {
            _isPlayer = player;

            _pStats = GetComponent<PlayerStats>();
        }

        if (gameObject.TryGetComponent<Creep>(out Creep creep))
        {
            _isCreep = creep;
        }
    }
    private void Start()
    {
        // Subscribing and then replaying the entries present at Start as OP_ADD builds their local
        // ConditionData, effect objects and HUD rows the same way later adds do.
        _syncConditions.Callback += OnConditionsUpdated;

        for (int i = 0; i < _syncConditions.Count; i++)
        {
            OnConditionsUpdated(SyncList<string>.Operation.OP_ADD, i, string.Empty, _syncConditions[i]);
        }
    }

    private void Update()
    {
        // Handle_ServerParams is a ServerCallback and does nothing on pure clients. Condition
        // ticking runs on every peer, so durations, effect positions and repeat effects advance
        // locally too.
        Handle_ServerParams();
        Handle_AppliedConditions();
    }
    #endregion
    //START OF SERVERCALLBACK 

    #region  ServerCallback
    //SERVER
    [ServerCallback]
    void Handle_ServerParams()
    {
        //~~~MANA~~~~
        //Cast Fail
        if(_currentMana <= 0)
        {
            // Floors mana and stamina at 0 on every server frame, so direct subtractions such as
            // the block stamina costs can stay negative only until the next server frame.
            _currentMana = 0;
        } 

        //Stamina
        if(_currentStamina <= 0)
        {
            _currentStamina = 0;
        } 

        //SERVER/HOST UPDATE
        if (_isPlayer)
        {
            //Player Update
            Handle_Networked_Hp_Mp_Regen();
        }

        // Creeps get only clamping plus death and spawn handling here; no creep regen runs in this
        // class.
        if (_isCreep)
        {
            //Creep Update
            Handle_Networked_CreepHp_Mp();
        }
    }

    /// <summary>
    /// Change Health Value
    /// </summary>
    [ServerCallback]
    public void Change_Health(int _value)
    {
        //Cancel Health Regen
        Network_currentHealth = _value;
        // Writing through Network_currentHealth runs the OnHealthChange hook. The regen flag and
        // buffer reset here in the same way as in Change_Mana and Change_Stamina.
        _canRegenHealth = false;
        _regenHealthBuffer = 0;
    }

    /// <summary>
    /// Change Mp Value
    /// </summary>
    [ServerCallback]
    public void Change_Mana(int _value)
    {
        //Cancel Mana Regen
        _currentMana = _value;
        // Restarts the 7.5 s wait: a call that sets 40 of 100 mana gives nothing back for 7.5 s,
        // then 1 point per _manaRegenRate seconds.
        _canRegenMana = false;
        _regenManaBuffer = 0;
    }

    /// <summary>
    /// Change Stam Value
    /// </summary>
    [ServerCallback]
    public void Change_Stamina(int _value)
    {
        //Cancel Stamina Regen
        _currentStamina = _value;
        // Restarts the 2 s wait before stamina regen begins.
        _canRegenStamina = false;
        _regenStamBuffer = 0;
    }
    #endregion

    #region LateUpdate
    private void LateUpdate()
    {
        // Runs after Update, so on a host the bars see the values that were clamped and
        // regenerated this frame.
        Handle_HealthBar();
    }

    /// <summary>
    /// Enemy Hppeak
    /// </summary>
    [ClientCallback]
    void Handle_HealthBar()
    {
        // Client-only. Needs a GameManager, the local player and a bar object, and hides the bar
        // for entities in a different scene from the local player.
        if (GameManager._current == null)
            return;

        if (Player._mainPlayer == null)
            return;

        if (_healthBarObject == null)
            return;

        if (gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            _healthBarObject.SetActive(false);
            return;
        }
            
        //Get Max Health Child Class
        int maxHealth = 0;

        //Get Max Health Algor by Classification
        if (_isPlayer)
        {
            // The local player's own bar stays hidden. Because maxHealth is left at 0, any health
            // value passes one side of the hide test below.
            if (isLocalPlayer)
            {
                _healthBarObject.SetActive(false);
            }
            else
            {
                maxHealth = _pStats._statStruct._maxHealth;
            }

            //Stamina Wheel
            Handle_StaminaWheel();
        }

        // Without _scriptCreep, maxHealth stays 0 and the hide test below keeps the bar hidden.
        if (_isCreep && _isCreep._scriptCreep)
        {
            maxHealth = _isCreep._creepStatStruct._maxHealth;

            // Creeps with _showHealthBar take their bar height and scale from _scriptCreep each
            // frame. A dead creep or one without a bar hides it and skips the fill update.
            if (_isCreep._scriptCreep._showHealthBar && _currentHealth > 0)
            {
                Transform _hbt = _healthBarObject.transform;

                //Y Position
                _hbt.localPosition = new Vector3(_hbt.localPosition.x, _isCreep._scriptCreep._healthBarYPosition, _hbt.localPosition.z);

                //Set Size
                _hbt.localScale = _isCreep._scriptCreep._healthBarSize; 
            }
            else
            {
                _healthBarObject.SetActive(false);
                return;
            }
        }
       

        // The bar shows only while the entity is damaged and alive: 120/120 hides it, 0 hides it,
        // and 45/120 shows it with a fill of 0.375.
        if (_currentHealth >= maxHealth || _currentHealth <= 0)
        {
            _healthBarObject.SetActive(false);
        }
        else { _healthBarObject.SetActive(true); }

        //Fill Amount
        _healthFillAmount = (float)_currentHealth / (float)maxHealth;
        _healthBarFill.fillAmount = _healthFillAmount;
    }

    /// <summary>
    /// Player Hudback
    /// </summary>
    [ClientCallback]
    void Handle_StaminaWheel()
    {
        // Client-only. The wheel is visible only for the local player, in the main player's scene
        // and in the Active condition. Each failing check sets alpha to 0, so the wheel vanishes
        // at once instead of fading.
        if (GameManager._current == null)
            return;

        if (Player._mainPlayer == null)
            return;

        if (_stamWheelGroup == null)
            return;

        if (_isPlayer == null)
            return;

        //Spectate Stuff
        if (!isLocalPlayer)
        {
            _stamWheelGroup.alpha = 0;
            return;
        }

        if (gameObject.scene != Player._mainPlayer.gameObject.scene || !isLocalPlayer)
        {
            _stamWheelGroup.alpha = 0;
            return;
        }

        if (_isPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            _stamWheelGroup.alpha = 0;
            return;
        }

        //Get Max Stamina Child Class
        int maxStamina = 0;

        //Get Max Health Algor by Classification
        maxStamina = _pStats._statStruct._maxStamina;

        //Stam Color
        if (_regenStamBuffer < 0)
        {
            // The backdrop eases toward red while _regenStamBuffer is below zero and toward grey
            // otherwise, closing 6.5 × deltaTime of the gap per frame, about 11% at 60 fps.
            _stamWheelBackdrop.color = Color.Lerp(_stamWheelBackdrop.color, Color.red, 6.5f * Time.deltaTime);
        }
        else { _stamWheelBackdrop.color = Color.Lerp(_stamWheelBackdrop.color, Color.grey, 6.5f * Time.deltaTime); }

        //Block/Char Lower
        if (_isPlayer.GetComponent<PlayerCombat>()._isBlocking)
        {
            // Blocking always fades the wheel in. Otherwise it fades out at full stamina and fades
            // in while stamina is below max.
            _stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 1f, 8.5f * Time.deltaTime);
        }
        else
        {
            if(_currentStamina >= maxStamina)
            {
                _stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 0f, 8.5f * Time.deltaTime);

                // Snapping both fills to 1 at full stamina keeps them at 1, because the full ratio
                // below pulls them nowhere else, so the next fade-in starts from a full wheel.
                _stamFillAmount = 1;
                _stamGhostFillAmount = 1;
            }
            else
            {
                _stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 1f, 8.5f * Time.deltaTime);
            }
        }

        //Fill Amount
        _stamFillAmount += (((float)_currentStamina / (float)maxStamina) - _stamFillAmount) * 0.2f;
        // The main fill moves 20% of the remaining gap each frame: going from 1.0 toward 50/100
        // stamina it reads 0.9, then 0.82. A 0/0 ratio when max stamina is 0 gives NaN, which is
        // reset to 0.
        if (float.IsNaN(_stamFillAmount)) { _stamFillAmount = 0; }

        _stamWheelFill.fillAmount = _stamFillAmount;


        //Ghost
        _stamGhostFillAmount += (((float)_currentStamina / (float)maxStamina) - _stamGhostFillAmount) * 0.045f;
        // The ghost moves only 4.5% of the gap per frame (1.0 to 0.9775 in the same case), so it
        // trails the main fill and shows recent stamina loss.
        if (float.IsNaN(_stamGhostFillAmount)) { _stamGhostFillAmount = 0; }

        _stamWheelGhostFill.fillAmount = _stamGhostFillAmount;
    }
    #endregion
    //START OF RPC COUNTERS

    #region  RPC Counters
    //RPC RC
    [ClientRpc]
    public void Rpc_DisplayGreyFloatText(string _string)
    {
        //Grey Float Text
        GameManager._current.Spawn_FloatingText(_string, GetComponent<NetworkIdentity>(), FloatTextColor.Miss, 6);
    }
    #endregion

    #region Condition Behavior
    /// <summary>
    /// Ticks conditions on every peer and returns early when either list is empty. At health 0 or
    /// below, each condition fires its effect once more and the server clears the synced list.
    /// Otherwise each condition follows the entity, counts down, expires on the server and fires
    /// its repeating effect.
    /// </summary>
    void Handle_AppliedConditions()
    {
        if (_appliedConditions.Count <= 0)
            return;

        if (_syncConditions.Count <= 0)
            return;

        //Creature Dies? Then clear conditions
        if (_currentHealth <= 0)
        {
            // Iterating from the end matters: each server RemoveAt fires OnConditionsUpdated,
            // which removes the same index from _appliedConditions, and lower indices stay valid.
            // Clients only run the effect here and wait for the synced removals.
            for (int i = _appliedConditions.Count - 1; i >= 0; i--)
            {
                ConditionData _condition = _appliedConditions[i];

                //Effect
                _condition._scriptableCondition.Init_ConditionEffect(this);

                //Server Remove From list Sycned
                if (isServer)
                {
                    _syncConditions.RemoveAt(i);
                }
            }

            return;
        }

        //Apply all conditions to self
        for (int i = _appliedConditions.Count - 1; i >= 0; i--)
        {
            ConditionData _condition = _appliedConditions[i];

            //Reposition Condition to Target
            if (_appliedConditions[i]._conditionEffectObject != null)
            {
                // Keeps the pooled effect object on the entity's position every frame.
                _appliedConditions[i]._conditionEffectObject.transform.position = transform.position;
            }

            // Permanent conditions never count down or expire here; they leave only through death,
            // cancel-on-hit or another removal from the synced list.
            if (!_condition._scriptableCondition._isPermanent)
            {
                //Process Durational Time
                if (_condition._currentDuration > 0 && !(_isPlayer && _isPlayer._bufferingStatus))
                {
                    // The countdown pauses while the player's _bufferingStatus is set.
                    _condition._currentDuration -= Time.deltaTime;
                }

                //Expire
                if (_condition._currentDuration <= 0 && isServer)
                {
                    // Only the server removes. A client's own countdown reaching 0 does nothing by
                    // itself, and the client learns of the expiry through the synced list.
                    _syncConditions.RemoveAt(i);
                }
            }

            if (_condition._currentRepeatRate < _condition._scriptableCondition._repeatRate)
            {
                //Process Fire Ticks
                if (!(_isPlayer && _isPlayer._bufferingStatus))
                {
                    _condition._currentRepeatRate += Time.deltaTime;
                }
            }

            // A repeat rate above 0 marks a repeating effect: when the accumulator reaches
            // _repeatRate, the effect fires and the accumulator resets to 0. Conditions with a
            // rate of 0 or less fire once on add, in OnConditionsUpdated.
            if (_condition._scriptableCondition._repeatRate > 0)
            {
                //Divert Success
                if (_condition._currentRepeatRate >= _condition._scriptableCondition._repeatRate)
                {
                    //Find Character
                    _condition._scriptableCondition.Init_ConditionEffect(this);
                    _condition._currentRepeatRate = 0;
                    continue;
                }
                else
                {
                    _condition._currentRepeatRate += Time.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Callback of _syncConditions, also replayed by Start. An add resolves the name, builds a
    /// ConditionData and appends it. A remove takes out the entry at the same index, ends its
    /// effect, returns its pooled object and removes its HUD row.
    /// </summary>
    void OnConditionsUpdated(SyncList<string>.Operation _op, int _index, string _oldCondition, string _newCondition)
    {
        if (_op == SyncList<string>.Operation.OP_ADD)
        {
            ScriptableCondition _scriptCondition = GameManager._current.LocateCondition(_newCondition);
            // An unknown name returns without appending anything to _appliedConditions.
            if (!_scriptCondition)
                return;

            ConditionData _condition = new ConditionData
            {
                _scriptableCondition = _scriptCondition,
                _currentDuration = _scriptCondition._duration
            };

            if (_scriptCondition._conditionEffectPrefab)
            {
                // The pooled effect object is requested by the prefab's name and placed on the
                // entity; Handle_AppliedConditions then keeps it following.
                _condition._conditionEffectObject = PoolManager._current.RequestObject(_scriptCondition._conditionEffectPrefab.name, 0f);
                _condition._conditionEffectObject.transform.position = transform.position;
            }

            _appliedConditions.Add(_condition);

            // Non-repeating conditions apply their effect once here; repeating ones wait for
            // Handle_AppliedConditions to fire them.
            if (_scriptCondition._repeatRate <= 0)
                _scriptCondition.Init_ConditionEffect(this);

            // Only the owning client lists the condition in its HUD, and only when
            // _displayConditionOnUI is set.
            if (isLocalPlayer && _scriptCondition._displayConditionOnUI)
                InGameUI._current.Add_ConditionListEntry(_condition);
        }

        // The bounds check skips a removal whose index has no local entry.
        if (_op == SyncList<string>.Operation.OP_REMOVEAT && _index < _appliedConditions.Count)
        {
            ConditionData _condition = _appliedConditions[_index];
            _appliedConditions.RemoveAt(_index);
            // The entry is already out of the list when End_ConditionEffect runs.
            _condition._scriptableCondition.End_ConditionEffect(this);

            if (_condition._conditionEffectObject)
                PoolManager._current.Init_ReturnObjectToContainer(_condition._conditionEffectObject);

            if (isLocalPlayer)
            {
                // The HUD row is found by reference to this ConditionData, the same object that
                // was passed to Add_ConditionListEntry on add.
                ConditionListDataEntry _entry = InGameUI._current._conditionDataEntries.Find(x => x._conditionData == _condition);
                if (_entry)
                {
                    InGameUI._current._conditionDataEntries.Remove(_entry);
                    Destroy(_entry.gameObject);
                }
            }
        }
    }
    #endregion

    #region Server RPC Counters
    /// <summary>
    /// Server-only refill to max from the role's stats. Players also get full stamina and a chat
    /// message; creeps get health and mana only. The fields are assigned directly rather than
    /// through the Network_ properties.
    /// </summary>
    [ServerCallback]
    public void Replenish_All()
    {
        if (_isPlayer)
        {
            _currentHealth = _pStats._statStruct._maxHealth;
            _currentMana = _pStats._statStruct._maxMana;
            _currentStamina = _pStats._statStruct._maxStamina;

            //Chat Message
            GetComponent<ChatBehaviour>().Target_GameLogicMessage("You feel completely revitalized.");
        }
        
        if (_isCreep)
        {
            _currentHealth = _isCreep._creepStatStruct._maxHealth;
            _currentMana = _isCreep._creepStatStruct._maxMana;
        }
    }

    /// <summary>
    /// Display Hit Color
    /// </summary>
    [ClientRpc]
    public void Rpc_DisplayHitEffect(DamageWeight _hitWeight, string _combatElement)
    {
        // Runs on every client. It looks up the element by name, takes a pooled hit effect named
        // after it, places it 2.5 units above the entity, and plays the element's clip for the hit
        // weight with slightly randomized pitch and volume.
        ScriptableCombatElement _cElement = GameManager._current.LocateCombatElement(_combatElement);
        GameObject _vfx = PoolManager._current.RequestObject("_hitEffect_" + _cElement._elementName, 1.25f);
        _vfx.transform.position = transform.position + new Vector3(0, 2.5f, 0);

        AudioSource _surf = _vfx.GetComponentInChildren<AudioSource>();

        _surf.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
        _surf.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);

        // A weight other than Light, Medium or Heavy keeps whatever clip the pooled audio source
        // already had.
        switch (_hitWeight)
        {
            case DamageWeight.Light:
                _surf.clip = _cElement._lightHitSfx;
                break;
            case DamageWeight.Medium:
                _surf.clip = _cElement._mediumHitSfx;
                break;
            case DamageWeight.Heavy:
                _surf.clip = _cElement._heavyHitSfx;
                break;
        }

        _surf.Play();
    }
    [ClientRpc]
    public void Rpc_DisplayBlockHitEffect()
    {
        GameObject _vfx = PoolManager._current.RequestObject("blockHit", 1.25f);
        _vfx.transform.position = transform.position + new Vector3(0, 2.5f, 0);

        AudioSource _surf = _vfx.GetComponentInChildren<AudioSource>();

        _surf.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
        _surf.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);

        _surf.Play();

        //Play Shatter On Break
        if (_currentStamina <= 0 && _isPlayer)
        {
            // Uses the client's synced stamina: if a block left stamina at 0 or below, the shatter
            // effect plays as well.
            _isPlayer.GetComponent<PlayerVisual>()._blockShatterEffect.Play();
        }
    }

    /// <summary>
    /// Display Hit Color
    /// </summary>
    [ClientRpc]
    public void Rpc_DisplayCritHitEffect(NetworkIdentity _parentNetID)
    {
        // Only the client whose main player is the attacker identity passed in shakes the camera;
        // every client sees the crit effect.
        if (Player._mainPlayer && Player._mainPlayer.netId == _parentNetID.netId)
        {
            //Shake
            CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset);
        }

        GameObject _vfx = PoolManager._current.RequestObject("critHit", 1.25f);
        _vfx.transform.position = transform.position + new Vector3(0, 2.5f, 0);

        AudioSource _surf = _vfx.GetComponentInChildren<AudioSource>();

        _surf.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
        _surf.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);

        _surf.Play();
    }
    #endregion

    #region Take Damage Interface
    // MAIN TAKEDAMAGE FUNCTIONFUNTION
    [ServerCallback]
    public virtual void TakeDamage(DamageStruct _dmgStruct)
    {
        //Creep Formulations
        if (_isCreep)
        {
            // Server entry point. The role handlers take the struct by ref, so a miss or i-frame
            // dodge that sets _damageValue to 0 also skips the critical and cancel-on-hit steps
            // below. An early return from Process_PlayerTakeDamage while _isHurt leaves the value
            // untouched, so those steps still run.
            Process_CreepTakeDamage(ref _dmgStruct);
        }

        //Player Formulations
        if (_isPlayer)
        {
            Process_PlayerTakeDamage(ref _dmgStruct);
        }

        //Critical Hit
        if (_dmgStruct._isCriticalHit && _dmgStruct._damageValue > 0)
        {
            // Critical feedback runs only for a hit that still carries damage. A critical that
            // left health at 0 or below sets it to -999, assigned directly to the field.
            Rpc_DisplayGreyFloatText("Critical!");
            Rpc_DisplayCritHitEffect(_dmgStruct._netObj);

            if (_currentHealth <= 0)
            {
                _currentHealth = -999;
            }
        }

        //Cancel Conditions On Hit
        if (_dmgStruct._damageValue > 0)
        {
            // Any hit that carries damage removes every condition marked _cancelOnHit. Each server
            // removal also drops the local entry through OnConditionsUpdated, and iterating
            // backwards keeps indices valid.
            if (_appliedConditions.Count <= 0)
                return;

            if (_syncConditions.Count <= 0)
                return;

            for (int i = _appliedConditions.Count - 1; i >= 0; i--)
            {
                if (_appliedConditions[i]._scriptableCondition._cancelOnHit)
                {
                    _syncConditions.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Creep damage. A de-aggroed creep takes nothing and shows "miss". A hit plays the effect and
    /// applies damage through the property so the hook runs. It then either kills the creep, or
    /// adds threat, takes aggro, rolls pain and knockback and calls BaseCreep_OnHurt.
    /// </summary>
    void Process_CreepTakeDamage(ref DamageStruct _dmgStruct)
    {
        //Passive
        if (_isCreep._isDeAggroed)
        {
            _dmgStruct._damageValue = 0;
        }

        //Miss
        if (_dmgStruct._damageValue <= 0)
        {
            Rpc_DisplayGreyFloatText("miss");
            return;
        }

        //Hit Effect
        Rpc_DisplayHitEffect(_dmgStruct._damageWeight, _dmgStruct._damageElement._elementName);

        //Find Ratio of dealt damage
        float _percentile = ((float)_dmgStruct._damageValue / (float)_isCreep._creepStatStruct._maxHealth) * 100;
        // _p is the damage as a rounded percent of max health: 30 damage against 200 max health
        // gives 15.
        int _p = Mathf.RoundToInt(_percentile);

        //Apply Damage
        Network_currentHealth -= _dmgStruct._damageValue;

        //Passive Mobs leave early
        if (_isCreep._isDeAggroed)
            return;

        //Dead
        if (_currentHealth <= 0)
        {
            //Creep End
            _isCreep.BaseCreep_OnDeath();
        }
        //Alives
        else
        {
            //Add Threat
            _isCreep.Add_Threat(_dmgStruct._netObj, 5);

            //Aggro if nobody did
            if (!_isCreep._aggroedNetObj)
            {
                // With no aggro target yet, the creep targets _playerTagged, not the attacker in
                // _netObj.
                _isCreep._aggroedNetObj = _isCreep._playerTagged.netIdentity;

                //Aggro Icon
                _isCreep.Rpc_PlayAggroIcon(1);
            }

            //Play Pain State
            Process_CreepPainStates(ref _dmgStruct);

            //Knockback Contingencies
            Handle_CreepKnockbackSystem(ref _dmgStruct, ref _p);

            //On Hurt
            _isCreep.BaseCreep_OnHurt();
        }
    }

    /// <summary>
    /// Player damage, skipped while _isHurt, which is set at the end of a hit. I-frames may zero
    /// the damage, then blocking takes over. Past 50% the block always shatters: stamina drops by
    /// its full max, and execution falls through so the hit still costs health, e.g. 120 of 200
    /// (60%). Health is written through Change_Health, which also resets health regen state.
    /// </summary>
    void Process_PlayerTakeDamage(ref DamageStruct _dmgStruct)
    {
        if (_isPlayer._isHurt)
            return;

        //Cache Components
        NetworkTransform _netTransform = _isPlayer.GetComponent<NetworkTransform>();
        PlayerVisual _pVisual = _isPlayer.GetComponent<PlayerVisual>();
        PlayerCombat _pCombat = _isPlayer.GetComponent<PlayerCombat>();
        PlayerCasting _pCasting = _isPlayer.GetComponent<PlayerCasting>();
        PlayerMove _pMove = _isPlayer.GetComponent<PlayerMove>();

        //Iframe Level Cost
        //If not ignoring Iframe sluff
        if (!_dmgStruct._ignoreIFrames)
        {
            //I Frame Dodge
            if (_isPlayer._inIFrame)
            {
                // I-frames dodge only attackers up to 3 levels above the player: at level 10, a
                // level-13 attacker deals 0 but a level-14 attacker still hits. _ignoreIFrames
                // bypasses this check.
                if (_dmgStruct._passedLevel <= (_pStats._currentLevel + 3))
                {
                    _dmgStruct._damageValue = 0;
                }
            }
        }

        //Miss
        if (_dmgStruct._damageValue <= 0)
        {
            Rpc_DisplayGreyFloatText("miss");
            return;
        }

        //Hit Effect
        Rpc_DisplayHitEffect(_dmgStruct._damageWeight, _dmgStruct._damageElement._elementName);

        //Find New SyncValue
        int _syncValue = _currentHealth - _dmgStruct._damageValue;

        // New health is floored at 0, so a 50-damage hit at 30 health sets 0 rather than -20.
        if (_syncValue <= 0)
            _syncValue = 0;

        //Find Ratio of dealt damage
        float _percentile = ((float)_dmgStruct._damageValue / (float)_pStats._statStruct._maxHealth) * 100;
        // _percentile stays a float for the block bands, so exactly 50.0 falls in the middle band;
        // _p is the rounded copy used by the pain system.
        int _p = Mathf.RoundToInt(_percentile);

        //Blocked?
        if (_pCombat._isBlocking)
        {
            //Light Hit (30%)
            if (_percentile <= 30)
            {
                //Lock Movement
                _pMove.Target_LockMovement(MovementLockType.Soft_lock, 0.45f);

                //Bounce
                _pMove.Target_InitJump(42.5f, -35.5f, 90.5f);

                //Durability Cost
                _currentStamina -= 10;

                //Is Out Of Stam
                if (_currentStamina <= 0)
                {
                    // A light blocked hit, 30% of max health or less, costs 10 stamina. The shield
                    // shatters if stamina reaches 0; otherwise the block succeeds.
                    Process_ShieldShatter(ref _dmgStruct, ref _pVisual, ref _netTransform);
                }
                //Still Good
                else
                {
                    Process_BlockSuccess(ref _dmgStruct, ref _pVisual, ref _netTransform);
                }


                // Returning here skips Change_Health, the pain system and the _isHurt flag, so a
                // light block never costs health or starts the hurt lockout.
                return;
            }
            //Medium Hit
            else
            {
                //Lock Movement
                _pMove.Target_LockMovement(MovementLockType.Soft_lock, 0.85f);

                //Bounce
                _pMove.Target_InitJump(12.5f, -35.5f, 40.5f);

                //Rot Player
                _netTransform.RpcTeleport(transform.position, Quaternion.LookRotation(-_dmgStruct._dir));

                //30%-50%
                if (_percentile > 30 && _percentile <= 50)
                {
                    //Durability Cost
                    _currentStamina -= 20;

                    //Is Out Of Stam
                    if (_currentStamina <= 0)
                    {
                        // Hits above 30% and up to 50% cost 20 stamina and also return without
                        // health loss: with 200 max health, 80 damage (40%) only drains stamina.
                        Process_ShieldShatter(ref _dmgStruct, ref _pVisual, ref _netTransform);
                    }
                    //Still Good
                    else
                    {
                        Process_BlockSuccess(ref _dmgStruct, ref _pVisual, ref _netTransform);
                    }


                    return;
                }

                //50%+
                if (_percentile >= 50)
                {
                    //Durability Cost
                    _currentStamina -= _pStats._statStruct._maxStamina;

                    //Default Success
                    Process_ShieldShatter(ref _dmgStruct, ref _pVisual, ref _netTransform);
                }
            }
        }

        //Apply Damage
        Change_Health(_syncValue);

        //Pain States
        Play_PlayerPainSystem(ref _dmgStruct, ref _pVisual, ref _netTransform, ref _pCombat, ref _pMove, ref _pCasting, ref _p);

        //Set Bool Status
        _isPlayer._isHurt = true;

        //Fire Buffer
        _isPlayer._currentHurtBuffer = 0.065f;
    }
    #endregion


    #region Support Engine
    /// <summary>
    /// Display Damages
    /// </summary>
    void DisplayFloatText(FloatTextColor _i, int _old, int _new)
    {
        // Shows the drop as text: a change from 120 to 95 prints 25. Nothing shows without a main
        // player or when the entity is in another scene.
        if (Player._mainPlayer == null)
            return;

        if (gameObject.scene != Player._mainPlayer.gameObject.scene)
            return;

        int _syncValueDifference = _old - _new;

        //Format Struct
        GameManager._current.Spawn_FloatingText(string.Format("{0}", _syncValueDifference), GetComponent<NetworkIdentity>(), _i, 9);
    }

    #region  Health/Mana Regen
    /// <summary>
    /// Regenerate Health/Mp over time.
    /// </summary>
    [ServerCallback]
    void Handle_Networked_Hp_Mp_Regen()
    {
        //Ensure Values are not overhealed
        if (_currentHealth >= _pStats._statStruct._maxHealth)
        {
            // Server-only player upkeep each frame: clamp to max, refill health and mana while
            // Connecting, detect death, and run mana and stamina regen only while not Dead.
            _currentHealth = _pStats._statStruct._maxHealth;
        }

        if (_currentMana >= _pStats._statStruct._maxMana)
        {
            _currentMana = _pStats._statStruct._maxMana;
        }

        if (_currentStamina >= _pStats._statStruct._maxStamina)
        {
            _currentStamina = _pStats._statStruct._maxStamina;
        }

        //Connecting Refresh
        if (_isPlayer._currentPlayerCondition == PlayerCondition.Connecting)
        {
            //Stam Is Left Alone

            _currentHealth = _pStats._statStruct._maxHealth;
            _currentMana = _pStats._statStruct._maxMana;
        }

        //Death Section
        if ((_isPlayer._currentPlayerCondition != PlayerCondition.Dead) && (_isPlayer._currentGameCondition == GameCondition.In_Game))
        {
            //Caught Death
            if (_currentHealth <= 0)
            {
                //Revert Stamina and Mana
                _currentStamina = 0;
                // Death zeroes stamina and mana, calls Player_OnDeath and sets Dead. The Dead
                // state keeps this block from running again on later frames, and only players that
                // are In_Game are checked.
                _currentMana = 0;

                _isPlayer.Player_OnDeath();
                _isPlayer._currentPlayerCondition = PlayerCondition.Dead;
            }
        }

        //Dead Don't
        if (_isPlayer._currentPlayerCondition == PlayerCondition.Dead)
            return;

        //Mana/Stamina
        Handle_Mana_Regen();
        Handle_Stamina_Regen();
    }
    /// <summary>
    /// Mana regen is a two-stage timer: wait until _regenManaBuffer passes 7.5 s, then add 1 mana
    /// each time _currentManaRegenRate passes _manaRegenRate. From 40/100 at the default 1.25 s
    /// rate, mana starts rising about 7.5 s after the last Change_Mana and reaches 100 roughly 75 s
    /// later.
    /// </summary>
    void Handle_Mana_Regen()
    {
        //Regen Mana
        if (_currentMana < _pStats._statStruct._maxMana)
        {
            //Regen Indecator
            if (!_canRegenMana)
            {
                if (_regenManaBuffer < 7.5f)
                {
                    _regenManaBuffer += Time.deltaTime;
                }
                else
                {
                    _canRegenMana = true;
                }

                _currentManaRegenRate = 0;
            }
            else
            {
                //Regen Mana
                _currentManaRegenRate += Time.deltaTime;

                if (_currentManaRegenRate >= _manaRegenRate)
                {
                    //Replenish Mana
                    _currentMana += 1;

                    //Reset Acc
                    _currentManaRegenRate = 0;
                }
            }
        }
        else
        {
            //End Regen
            _canRegenMana = false;
            // At or above max, the regen state resets, so the next drop starts a fresh 7.5 s wait.
            _currentManaRegenRate = 0;
            _regenManaBuffer = 0;
        }
    }
    /// <summary>
    /// Stamina uses the same two stages, with a 2 s wait and _stamRegenRate seconds per point.
    /// Blocking clears the flag and buffer every frame, so regen cannot start until 2 s after the
    /// block ends.
    /// </summary>
    void Handle_Stamina_Regen()
    {
        //Regen Stamina
        if (GetComponent<PlayerCombat>()._isBlocking)
        {
            _canRegenStamina = false;
            _regenStamBuffer = 0;
        }

        if (_currentStamina < _pStats._statStruct._maxStamina)
        {
            //Regen Indecator
            if (!_canRegenStamina)
            {
                if (_regenStamBuffer < 2)
                {
                    _regenStamBuffer += Time.deltaTime;
                }
                else
                {
                    _canRegenStamina = true;
                }

                _currentStamRegenRate = 0;
            }
            else
            {
                //Regen Stamina
                _currentStamRegenRate += Time.deltaTime;

                if (_currentStamRegenRate >= _stamRegenRate)
                {
                    //Replenish Stamina
                    _currentStamina += 1;

                    //Reset Acc
                    _currentStamRegenRate = 0;
                }
            }
        }
        else
        {
            //End Regen
            _canRegenStamina = false;
            _currentStamRegenRate = 0;
            _regenStamBuffer = 0;
        }
    }

    /// <summary>
    /// Handle Enemy Hp
    /// </summary>
    [ServerCallback]
    void Handle_Networked_CreepHp_Mp()
    {
        //Ensure Values are not overhealed
        if (_currentHealth > _isCreep._creepStatStruct._maxHealth)
        {
            // Server-only creep upkeep: clamp to max, call BaseCreep_OnDeath while health is 0 or
            // below and the creep is not Dead, and hold health and mana at max during Spawning.
            _currentHealth = _isCreep._creepStatStruct._maxHealth;
        }

        if (_currentMana > _isCreep._creepStatStruct._maxMana)
        {
            _currentMana = _isCreep._creepStatStruct._maxMana;
        }

        //Death Section
        if (_isCreep._currentCreepCondition != CreepCondition.Dead)
        {
            //Caught Death
            if (_currentHealth <= 0)
            {
                // Nothing here sets Dead, so the call repeats each frame until
                // _currentCreepCondition changes.
                _isCreep.BaseCreep_OnDeath();
            }
        }

        //Spawn Refresh
        if (_isCreep._currentCreepCondition == CreepCondition.Spawning)
        {
            // This runs after the death check, so a Spawning creep at 0 health still reaches
            // BaseCreep_OnDeath first in this frame.
            _currentHealth = _isCreep._creepStatStruct._maxHealth;
            _currentMana = _isCreep._creepStatStruct._maxMana;
        }
    }
    #endregion

    #region   Take Damage
    /// <summary>
    /// Creep Take Damage
    /// </summary>
    void Process_CreepPainStates(ref DamageStruct _dmgStruct)
    {
        //Level Cost
        int _passLevel = (_isCreep._creepLevel - _dmgStruct._passedLevel);

        // Creeps 5 or more levels above the attacker skip pain states: level 12 against level 7
        // gives 5 and returns.
        if (_passLevel >= 5)
            return;

        //Creep Pain States (If not Special Pain States)
        int _chance = UnityEngine.Random.Range(0, 256);

        // The roll is 0 to 255 inclusive and the hit weight lowers it; the hurt animation plays
        // when the result is at or below the active chance. Heavy subtracts 45, so a roll of 100
        // becomes 55 and succeeds against a chance of 60, while Light would leave 70 and fail.
        switch (_dmgStruct._damageWeight)
        {
            case DamageWeight.Light:
                _chance -= 30;
                break;

            case DamageWeight.Medium:
                _chance -= 25;
                break;

            case DamageWeight.Heavy:
                _chance -= 45;
                break;
        }

        int _activeChance;

        // Special creeps read their chance from the override at _specialCreepIndex; all others use
        // _basePainStateChance.
        if (_isCreep._isSpecialCreep)
        {
            _activeChance = _isCreep._scriptCreep._specialCreepOverrides[_isCreep._specialCreepIndex]._specialCreepPainStateChance;
        }
        else
        {
            _activeChance = _isCreep._scriptCreep._basePainStateChance;
        }

        //Success
        if (_chance <= _activeChance)
        {
            //Play Anim
            _isCreep.Server_CrossFadeAnim("Hurt", 0.01f, 2);

            //Anim Layer Release
            _isCreep.Server_CrossFadeAnim("Empty", 0f, 1);

            //Restore Idle Ai
            _isCreep._creepBehavior.Reset_Behavior();
        }
    }
    /// <summary>
    /// Knockback. The level gap and the immunity flags can skip it. Otherwise _appliedForce is
    /// scaled by a factor from _p's band and the hit weight, clamped to 0..135.65, multiplied by
    /// 0.565 and written as the creep's Rigidbody velocity.
    /// </summary>
    void Handle_CreepKnockbackSystem(ref DamageStruct _dmgStruct, ref int _p)
    {
        //Level Cost
        int _passLevel = (_isCreep._creepLevel - _dmgStruct._passedLevel);

        if (_passLevel >= 5)
            return;

        //Immunity Case
        //Special - PainState
        if (_isCreep._isSpecialCreep)
        {
            if (_isCreep._scriptCreep._specialCreepOverrides[_isCreep._specialCreepIndex]._specialCreepImmuneToKnockback)
                return;
        }

        //Base
        if (!_isCreep._isSpecialCreep)
        {
            if (_isCreep._scriptCreep._immuneToKnockback)
                return;
        }

        Rigidbody _rb = _isCreep._creepRB;
        // Bands are inclusive at both ends, so a _p of exactly 10, 20, 30, 40 or 50 matches two
        // bands and both factors multiply: Heavy at _p 20 gives 1.35 × 1.95 = 2.6325. A weight
        // outside the three cases leaves the force unchanged.
        float _force = _dmgStruct._appliedForce;

        //0-10, Light Damage, 0.085x
        if ((_p <= 10) && (_p >= 0))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= .085f;
                    break;

                case DamageWeight.Medium:
                    _force *= 0.35f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 0.65f;
                    break;
            }
        }

        //10-20, Medium Damage, 0.25x
        if ((_p <= 20) && (_p >= 10))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.25f;
                    break;

                case DamageWeight.Medium:
                    _force *= 0.65f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 1.35f;
                    break;
            }
        }

        //30-20, Heavy Damage 0.45x
        if ((_p <= 30) && (_p >= 20))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.45f;
                    break;

                case DamageWeight.Medium:
                    _force *= 1.35f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 1.95f;
                    break;
            }
        }

        //40-30, Heavy Damage, 0.65x
        if ((_p <= 40) && (_p >= 30))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.65f;
                    break;

                case DamageWeight.Medium:
                    _force *= 1.85f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 2.75f;
                    break;
            }
        }

        //50-40, Heavy Damage, 0.95x
        if ((_p <= 50) && (_p >= 40))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.95f;
                    break;

                case DamageWeight.Medium:
                    _force *= 2.35f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 3.45f;
                    break;
            }
        }

        //50+, Heavy Damage, 1.45x
        if (_p >= 50)
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 1.45f;
                    break;

                case DamageWeight.Medium:
                    _force *= 2.95f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 4.75f;
                    break;
            }
        }

        //Apply
        float _finalForce = Mathf.Clamp(_force, 0, 135.65f);

        //Final Override
        _finalForce *= 0.565f;

        //Immovable Check
        if (_finalForce <= 0)
            return;

        // Example: _appliedForce 100, Medium, _p 15 gives 65, which stays 65 after the clamp and
        // becomes 36.725 after the 0.565 factor. The largest possible final force is 135.65 ×
        // 0.565 ≈ 76.64.
        _isCreep._pathFindCtrl.Disable_Pathfinding(0.6f);

        //Knockback
        Vector3 _direction = _rb.gameObject.transform.forward * -_finalForce;

        //Socket Direction
        if (_dmgStruct._dir != Vector3.zero)
        {
            // A nonzero _dir replaces the default push along the creep's backward axis, and its
            // length also scales the push because it is not normalized.
            _direction = _dmgStruct._dir * _finalForce;
        }
        // The heavy hurt animation needs a final force of 65.6, which takes a clamped force of
        // about 116.1 before the 0.565 factor.
        if (_finalForce >= 65.6f)
        {
            //Server Side Anim
            _isCreep.Server_CrossFadeAnim("Hurt_Heavy", 0.01f, 2);

            _isCreep._creepBehavior._knockbackBuffer = 0.15f;
        }

        // Vertical velocity is always 0.492 × the final force and replaces any y from the
        // direction: 36.725 gives about 18.07 upward.
        _direction.y = (_finalForce * 0.492f);

        _rb.velocity = _direction;
    }

    /// <summary>
    /// Player Take Damage
    /// </summary>
    void Play_PlayerPainSystem(ref DamageStruct _dmgStruct, ref PlayerVisual _pVisual, ref NetworkTransform _netTransform, ref PlayerCombat _pCombat, ref PlayerMove _pMove, ref PlayerCasting _pCasting, ref int _p)
    {
        // Player pain uses the same band table as creep knockback, but clamps to 0..64.65 with no
        // 0.565 factor; 45.65 separates small reactions from big ones.
        float _force = _dmgStruct._appliedForce;

        //0-10, Light Damage, 0.085x
        if ((_p <= 10) && (_p >= 0))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= .085f;
                    break;

                case DamageWeight.Medium:
                    _force *= 0.35f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 0.65f;
                    break;
            }
        }

        //10-20, Medium Damage, 0.25x
        if ((_p <= 20) && (_p >= 10))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.25f;
                    break;

                case DamageWeight.Medium:
                    _force *= 0.65f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 1.35f;
                    break;
            }
        }

        //30-20, Heavy Damage 0.45x
        if ((_p <= 30) && (_p >= 20))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.45f;
                    break;

                case DamageWeight.Medium:
                    _force *= 1.35f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 1.95f;
                    break;
            }
        }

        //40-30, Heavy Damage, 0.65x
        if ((_p <= 40) && (_p >= 30))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.65f;
                    break;

                case DamageWeight.Medium:
                    _force *= 1.85f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 2.75f;
                    break;
            }
        }

        //50-40, Heavy Damage, 0.95x
        if ((_p <= 50) && (_p >= 40))
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 0.95f;
                    break;

                case DamageWeight.Medium:
                    _force *= 2.35f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 3.45f;
                    break;
            }
        }

        //50+, Heavy Damage, 1.45x
        if (_p >= 50)
        {
            switch (_dmgStruct._damageWeight)
            {
                case DamageWeight.Light:
                    _force *= 1.45f;
                    break;

                case DamageWeight.Medium:
                    _force *= 2.95f;
                    break;

                case DamageWeight.Heavy:
                    _force *= 4.75f;
                    break;
            }
        }

        //Apply
        float _finalForce = Mathf.Clamp(_force, 0, 64.65f);

        //Anim
        if (_finalForce < 45.65f)
        {
            //Force Normal Hurt
            if (_pCombat._isAirAttacked)
            {
                // An air-attacked player gets the big hurt animation even under 45.65 force, with
                // a 0.45 rotation hold instead of the 0.65 used for strong hits.
                _pVisual.Rpc_CrossFadeAnim("hurt_big", 0f, 1);
                _pVisual.Rpc_PreventRotationLerp(0.45f);
            }
            else
            {
                _pVisual.Rpc_CrossFadeAnim("hurt_small", 0f, 1);
            }
        }
        else
        {
            _pVisual.Rpc_CrossFadeAnim("hurt_big", 0f, 1);

            //Rotation Spin Hurt
            _pVisual.Rpc_RandomSpinPlayerModel(95.9f);
            _pVisual.Rpc_PreventRotationLerp(0.65f);
        }

        //Rot Player
        if (_dmgStruct._dir != Vector3.zero)
        {
            // A zero _dir leaves the rotation as it is, since LookRotation needs a nonzero
            // direction.
            _netTransform.RpcTeleport(transform.position, Quaternion.LookRotation(-_dmgStruct._dir));
        }

        //Priority State
        //Small State
        if ((_finalForce >= 45.65f) || (_pCombat._isAirAttacked))
        {
            //Knockback Form
            _pMove.Target_SetBounceParams(UnityEngine.Random.Range(13.5f, 23.69f), UnityEngine.Random.Range(-12.65f, -20.45f), 30.15f);

            //Duration off Force
            _pMove.Target_LockMovement(MovementLockType.Soft_lock_bounce, 0.025f);

            //Lock Combat
            _pCombat.Server_InterruptCombat(true);

            //Interrupt Casting
            if (_pCasting._isCasting)
            {
                // Only strong or airborne hits set bounce params, lock movement, interrupt combat
                // and cancel an active cast. Weaker grounded hits only animate, and any nonzero
                // force also triggers the jump below.
                _pCasting.Server_InterruptCast();
            }
        }

        //Jump Safety
        if(_finalForce != 0)
            _pMove.Target_InitJump(_finalForce, -_finalForce - UnityEngine.Random.Range(0f, 9.5f), 45.5f);
    }
    #endregion

    #region Blocking
    /// <summary>
    /// Shared by the light and medium block bands: shows "blocked", plays the hit animation on
    /// layer 3 both locally and by RPC, turns the player to face against _dir, and plays the block
    /// effect.
    /// </summary>
    void Process_BlockSuccess(ref DamageStruct _dmgStruct, ref PlayerVisual _pVisual, ref NetworkTransform _netTransform)
    {
        Rpc_DisplayGreyFloatText("blocked");

        //Play Anim
        _pVisual.Local_CrossFadeAnim("Block_NoShield_hit", 0.01f, 3);
        _pVisual.Rpc_CrossFadeAnim("Block_NoShield_hit", 0.01f, 3);

        //Rot Player
        _netTransform.RpcTeleport(transform.position, Quaternion.LookRotation(-_dmgStruct._dir));

        //FX
        Rpc_DisplayBlockHitEffect();
    }
    /// <summary>
    /// Same sequence as Process_BlockSuccess but with "shattered" and Block_Shattered. Its block
    /// effect RPC also plays the shatter effect on clients that see stamina at 0 or below.
    /// </summary>
    void Process_ShieldShatter(ref DamageStruct _dmgStruct, ref PlayerVisual _pVisual, ref NetworkTransform _netTransform)
    {
        Rpc_DisplayGreyFloatText("shattered");

        //Play Anim
        _pVisual.Local_CrossFadeAnim("Block_Shattered", 0.01f, 3);
        _pVisual.Rpc_CrossFadeAnim("Block_Shattered", 0.01f, 3);

        //Rot Player
        _netTransform.RpcTeleport(transform.position, Quaternion.LookRotation(-_dmgStruct._dir));

        //FX
        Rpc_DisplayBlockHitEffect();
    }
    #endregion
    #endregion

    /// <summary>
    /// Each setter passes the value to GeneratedSyncVarSetter with the field's dirty bit (1, 2 or
    /// 4) and its hook. Within this class, only health is written through these properties, in
    /// Change_Health and Process_CreepTakeDamage.
    /// </summary>
    public int Network_currentHealth { get => _currentHealth; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentHealth, 1uL, OnHealthChange); }
    public int Network_currentMana { get => _currentMana; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentMana, 2uL, OnManaChange); }
    public int Network_currentStamina { get => _currentStamina; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentStamina, 4uL, null); }
}
