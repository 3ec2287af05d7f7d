/*
 * Drives the local player's HUD every frame: until Player._mainPlayer exists it keeps the display
 * blank, then it caches that player's inventory, stats and status components and, after a 1.45
 * second buffer, fills in the nickname, class line, health, mana and experience bars, currency and
 * the zone name card. Visibility runs through _displayUI, which Update turns into the base canvas
 * alpha and which goes false during loading screens and on every reset. A repeating CurrencyTally
 * invoke counts the shown currency toward the real value, and other scripts push prompts, zone
 * titles and condition icons through the public methods.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TMPro;
using System.Collections.Generic;

public class InGameUI : MonoBehaviour
{
    public static InGameUI _current { get; private set; }    

    [SerializeField] Text fpsCounter = null;

    [Header("In-Game UI Parameters")]
    [SerializeField] CanvasGroup _baseCanvasGroup = null;
    bool _displayUI = false;
    Player _mainPlayer = null;
    /// <summary>
    /// Keeps Handle_InGameUI idle; a reset sets it, and it clears 1.45 seconds after a player is
    /// found.
    /// </summary>
    bool _bufferPlayerInfo = true;

    [Header("Subscene Name Card")]
    [SerializeField] TextMeshProUGUI _text_sceneCardName = null;
    /// <summary>
    /// Its _zoneType is cast to an index into _zoneTypeGradients, so that array needs an entry for
    /// each zone type value used.
    /// </summary>
    [HideInInspector] public MapInstance _setInstance = null;

    [Header("Zone Name Prompt")]
    [SerializeField] CanvasGroup _zoneTitleCanvasGroup = null;
    [SerializeField] Text _text_zoneNameTitle = null;
    [SerializeField] Text _text_zoneNameSubtitle = null;
    float _zoneNameBuffer = 0;

    [Header("Context Prompt")]
    [SerializeField] MenuElement _contextPromptElement = null;
    [SerializeField] Text _contextPromptText = null, _interactKeyText = null;

    [Header("Player Info Cell")]
    [SerializeField] Text _text_mainPlayerNickname = null;
    [SerializeField] Text _text_mainPlayerClassInfo = null;
    [SerializeField] TMP_ColorGradient[] _zoneTypeGradients;

    [Header("Player Stats Cell")]
    [SerializeField] Text _text_currentHealthCounter = null;
    [SerializeField] Text _text_maxHealthCounter = null;
    [SerializeField] Text _text_currentManaCounter = null;
    [SerializeField] Text _text_maxManaCounter = null;
    [SerializeField] Text _text_experienceCounter = null;

    [SerializeField] Image _barFill_health = null;
    [SerializeField] Image _barFill_mana = null;
    [SerializeField] Image _barFill_experience = null;

    float _healthFillAmount, _manaFillAmount, _expFillAmount;

    [Header("Buffs / Conditions Cell")]
    [SerializeField] GameObject _conditionIconPrefab = null;
    [SerializeField] Transform _conditionIconContent = null;
    public List<ConditionListDataEntry> _conditionDataEntries = new List<ConditionListDataEntry>();

    [Header("Bag Stats Cell")]
    [SerializeField] Text _text_currencyCounter = null;
    [HideInInspector] public int _currencyTally;
    [SerializeField] float _currencyTallySpeed = 0.085f;

    PlayerInventory _pInventory;
    PlayerStats _pStats;
    StatusEntity _playerStatus;

    /// <summary>
    /// Hides both groups at once because Update, which normally applies the alpha, does not run
    /// while the component is disabled.
    /// </summary>
    void OnDisable()
    {
        _displayUI = false;
        _baseCanvasGroup.alpha = 0;
        _zoneTitleCanvasGroup.alpha = 0;
    }

    /// <summary>
    /// The first instance to wake becomes _current; any later copy destroys its whole GameObject,
    /// not just this component.
    /// </summary>
    void Awake()
    {
        if(_current == null)
        {
            _current = this;
        }

        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if(_displayUI == true)
        {
            _baseCanvasGroup.alpha = 1;
        }

        else
        {
            _baseCanvasGroup.alpha = 0;
            _zoneTitleCanvasGroup.alpha = 0;
        }

        // Unity's object test is false both before a player exists and after it is destroyed, so
        // losing the player blanks the HUD and restarts the search.
        if(_mainPlayer == false)
        {
            RefreshParams_LocatePlayer();
        }

        else
        {
            Handle_InGameUI();
            Update_FpsCounter();
        }
    }

    void Update_FpsCounter()
    {
        float _fps;

        // Uses unscaled time so timeScale does not skew it; a 0.02 s frame gives 50 FPS. While a
        // Mirror client is active, NetworkTime.rtt is scaled from seconds to milliseconds, so
        // 0.0534 shows as 53ms.
        _fps = 1f / Time.unscaledDeltaTime;
        _fps = Mathf.RoundToInt(_fps);

        if(NetworkClient.active == false)
        {
            fpsCounter.text = $"FPS: {_fps}";
        }

        else
        {
            fpsCounter.text = $"FPS: {_fps} | RTT: {System.Math.Round(NetworkTime.rtt * 1000)}ms";
        }
    }

    /// <summary>
    /// Called every frame while no player is cached, and it blanks the display each time; once a
    /// player appears it caches the components that Handle_InGameUI reads.
    /// </summary>
    void RefreshParams_LocatePlayer()
    {
        ResetParams_PlayerDisplay();
        if (Player._mainPlayer)
        {
            _mainPlayer = Player._mainPlayer;
            _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
            _pStats = _mainPlayer.GetComponent<PlayerStats>();
            _playerStatus = _mainPlayer.GetComponent<StatusEntity>();

            // Invoke finds the method by its string name, so renaming Init_DisableInfoBuffer would
            // leave the buffer set and the HUD hidden.
            Invoke("Init_DisableInfoBuffer", 1.45f);
        }
    }

    void Init_DisableInfoBuffer() => _bufferPlayerInfo = false;

    void Handle_InGameUI()
    {
        if (!GameManager._current)
        {
            return;
        }

        if (_bufferPlayerInfo == true)
        {
            return;
        }

        if(LoadSceneManager._current._isLoadingScreen == true)
        {
            _displayUI = false;
        }

        else
        {
            _displayUI = true;
        }

            GameManager _gm = GameManager._current;
            StatStruct _pStatStruct = _pStats._statStruct;

            _text_mainPlayerNickname.text = _mainPlayer._nickname;

            string _classInfo;

            if (_pStats._baseClass == false)
            {
                _classInfo = $"Lv. {_pStats._currentLevel} {_gm._statLogics._emptyClassName}";
            }

            else
            {
                _classInfo = $"Lv. {_pStats._currentLevel} {_pStats._baseClass._baseClassName}";
            }

            _text_mainPlayerClassInfo.text = _classInfo;


            #region Player Stats

            // The text is clamped to 0..max so overkill or overheal never shows out of range,
            // while the bar below uses the raw ratio.
            int health = _playerStatus._currentHealth > 0 ? _playerStatus._currentHealth : 0;

            health = health > _pStats._statStruct._maxHealth ? _pStats._statStruct._maxHealth : health;

            _text_currentHealthCounter.text = $"{health}";
            _text_maxHealthCounter.text = $"{_pStatStruct._maxHealth}";
                                    
            // Eases the bar by 20% of the remaining gap each frame: from 0.5 toward 1.0 it becomes
            // 0.6, then 0.68. A max of 0 with 0 current gives 0/0 = NaN, which is reset to 0
            // below; mana and experience use the same pattern.
            _healthFillAmount = _healthFillAmount + ((float)_playerStatus._currentHealth / (float)_pStatStruct._maxHealth - _healthFillAmount) * 0.2f;

            if (float.IsNaN(_healthFillAmount))
            {
                _healthFillAmount = 0;
            }

            _barFill_health.fillAmount = _healthFillAmount;

            int mana = _playerStatus._currentMana > 0 ? _playerStatus._currentMana : 0;

            _text_currentManaCounter.text = $"{mana}";
            _text_maxManaCounter.text = $"{_pStatStruct._maxMana}";

            _manaFillAmount = _manaFillAmount + ((float)_playerStatus._currentMana / (float)_pStatStruct._maxMana - _manaFillAmount) * 0.2f;

            if (float.IsNaN(_manaFillAmount))
            {
                _manaFillAmount = 0;
            }

            _barFill_mana.fillAmount = _manaFillAmount;

            // Below the level cap, 150 of 600 experience shows "150 (25.00%)"; at the cap the
            // counter reads MAX and the bar is full.
            if (_pStats._currentLevel < _gm._statLogics._maxMainLevel)
            {
                float _percent = ((float)_pStats._currentExp / (float)_pStatStruct._maxExp) * 100.0f;

                _text_experienceCounter.text = $"{_pStats._currentExp} ({_percent.ToString("F2")}%)";

                _expFillAmount = _expFillAmount + ((float)_pStats._currentExp / (float)_pStatStruct._maxExp - _expFillAmount) * 0.2f;

                if (float.IsNaN(_expFillAmount))
                {
                    _expFillAmount = 0;
                }

                _barFill_experience.fillAmount = _expFillAmount;
            }

            else
            {
                _text_experienceCounter.text = "MAX";

                _barFill_experience.fillAmount = 1;
            }

            #endregion



            #region Player Info

            // While the player is buffering, the tally snaps to the real currency so no count-up
            // plays, and the zone title stays hidden.
            if (Player._mainPlayer._bufferingStatus == true)
            {
                _currencyTally = _pInventory._currentCurrency;
                _text_currencyCounter.text = $"{_pInventory._currentCurrency}";

                _zoneTitleCanvasGroup.alpha = 0;
            }

            // Starts once for each found player, because ResetParams_PlayerDisplay cancels it; it
            // then ticks every _currencyTallySpeed seconds.
            if(IsInvoking("CurrencyTally") == false)
            {
                InvokeRepeating("CurrencyTally", 0, _currencyTallySpeed);
            }

            if (_setInstance != null && Player._mainPlayer._bufferingStatus == false)
            {
                _text_sceneCardName.text = $"{_setInstance._mapName}";
                _text_sceneCardName.colorGradientPreset = _zoneTypeGradients[(int)_setInstance._zoneType];

                if (_zoneNameBuffer > 0)
                {
                    _zoneNameBuffer -= Time.deltaTime;
                    // A factor of 8.5 × deltaTime is about 0.14 at 60 FPS, so alpha covers roughly
                    // 14% of the remaining gap per frame, fading in while the buffer lasts and out
                    // once it reaches zero.
                    _zoneTitleCanvasGroup.alpha = Mathf.Lerp(_zoneTitleCanvasGroup.alpha, 1, 8.5f * Time.deltaTime);
                }

                if (_zoneNameBuffer <= 0)
                {
                    _zoneTitleCanvasGroup.alpha = Mathf.Lerp(_zoneTitleCanvasGroup.alpha, 0, 8.5f * Time.deltaTime);
                }
            }
            #endregion
    }

    #region Reset Params

    void ResetParams_PlayerDisplay()
    {
        _text_mainPlayerNickname.text = "-";
        _text_mainPlayerClassInfo.text = "-";

        _text_currentHealthCounter.text = "- / -";
        _text_currentManaCounter.text = "- / -";
        _text_experienceCounter.text = "- / -";

        _barFill_health.fillAmount = 0;
        _barFill_mana.fillAmount = 0;
        _barFill_experience.fillAmount = 0;

        _text_currencyCounter.text = "0";

        _currencyTally = 0;

        _displayUI = false;

        // Re-arming the buffer keeps the next player's data hidden until Init_DisableInfoBuffer
        // runs again.
        _bufferPlayerInfo = true;

        if(IsInvoking("CurrencyTally") == true)
        {
            CancelInvoke("CurrencyTally");
        }
    }

    #endregion


    #region CONDITION LIST -> Buffer

    /// <summary>
    /// Adds one icon per call under the content transform and records its ConditionListDataEntry,
    /// which the prefab must carry; passing the same data twice gives two icons.
    /// </summary>
    public void Add_ConditionListEntry(ConditionData _conditionData)
    {
        GameObject _g = Instantiate(_conditionIconPrefab);
        _g.transform.SetParent(_conditionIconContent);
        _g.transform.position = Vector3.zero;

        ConditionListDataEntry _c = _g.GetComponent<ConditionListDataEntry>();
        _c._conditionData = _conditionData;

        _conditionDataEntries.Add(_c);
    }

    #endregion

    #region CURRENCY TALLY ROUTINE

    /// <summary>
    /// Moves the shown value one unit per call toward the inventory's currency; at the default
    /// 0.085 s interval, going from 0 to 100 takes 8.5 seconds.
    /// </summary>
    void CurrencyTally()
    {
        if(Player._mainPlayer == false)
        {
            return;
        }

        PlayerInventory _pInventory = _mainPlayer.GetComponent<PlayerInventory>();

        if (_currencyTally < _pInventory._currentCurrency)
        {
            _currencyTally++;
        }

        if(_currencyTally > _pInventory._currentCurrency)
        {
            _currencyTally--;
        }

        _text_currencyCounter.text = $"{_currencyTally}";
    }

    #endregion



    #region CONTEXT PROMPT

    /// <summary>
    /// The prompt opens or closes through the MenuElement flag, which its LateUpdate animates; the
    /// key label is re-read on each call so it follows the current input profile.
    /// </summary>
    public void ContextPrompt(bool _isOpen, string _promptString)
    {
        _contextPromptText.text = _promptString;
        _contextPromptElement.isEnabled = _isOpen;
        _interactKeyText.text = InputControlManager.current.inputProfile.interactInput;
    }

    /// <summary>
    /// Restarts the 4.5 second title window and builds the subtitle from the enum name, so
    /// ZoneType.Dungeon shows "Dungeon Zone" in magenta; a type without a case keeps the previous
    /// color.
    /// </summary>
    public void ZoneTitlePrompt(string _instanceName, ZoneType _zoneType)
    {
        _zoneNameBuffer = 4.5f;
        _text_zoneNameTitle.text = _instanceName;
        _text_zoneNameSubtitle.text = $"{_zoneType} Zone";


        switch (_zoneType)
        {
            case ZoneType.Safe:
                _text_zoneNameSubtitle.color = Color.green;
                break;

            case ZoneType.Field:
                _text_zoneNameSubtitle.color = Color.yellow;
                break;

            case ZoneType.Dungeon:
                _text_zoneNameSubtitle.color = Color.magenta;
                break;

            case ZoneType.Arena:
                _text_zoneNameSubtitle.color = Color.red;
                break;

            default:
                break;
        }
    }

    #endregion
}
