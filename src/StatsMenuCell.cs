/*
 * Stats tab. Each frame it fills in name, race, level, class and combat stats, and runs the
 * attribute-point distribution that AttributeListDataEntry rows feed into. While points are only
 * placed locally, _phantomAtbPoints counts what is left to spend, and _projectionStatStruct holds
 * the stats the pending values would give. Project_PhantomAttributeStats rebuilds that projection
 * after each row change, and Apply_StatsCellData prints the gain in green. Apply_AttributePoints
 * commits the rows' held values through a player command, while closing the menu discards them.
 * Every entry in _listDataEntries is cast to AttributeListDataEntry, in attribute order.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class StatsMenuCell : TabMenuCell
{
    #region Variables

    [Header("Stats Cell")]
    [SerializeField] private Text _statsCell_attributePointCounter = null;
    [SerializeField] private Text _statsCell_nicknameTag;
    [SerializeField] private Text _statsCell_raceTag;
    [SerializeField] private Text _statsCell_levelCounter;
    [SerializeField] private Text _statsCell_baseClassTag;
    [SerializeField] private Text _statsCell_subClassTag;
    [SerializeField] private Text _statsCell_maxHealthCounter;
    [SerializeField] private Text _statsCell_maxManaCounter;
    [SerializeField] private Text _statsCell_attackCounter;
    [SerializeField] private Text _statsCell_magicAttackCounter;
    [SerializeField] private Text _statsCell_rangedAttackCounter;
    [SerializeField] private Text _statsCell_defenseCounter;
    [SerializeField] private Text _statsCell_evasionCounter;
    [SerializeField] private Text _statsCell_critCounter;
    [SerializeField] private Button _statsCell_applyAttributePointsButton = null;

    /// <summary>
    /// Stats the player would have if the pending held values were committed; only gains over the
    /// current stats are displayed.
    /// </summary>
    public StatStruct _projectionStatStruct;
    /// <summary>
    /// True while any row holds uncommitted points; it chooses the phantom counter over the real
    /// one and enables the apply button.
    /// </summary>
    public bool _globalApplyingAttributePoints = false;
    /// <summary>
    /// Points left to spend during distribution; outside distribution it is reset to the player's
    /// real count each frame.
    /// </summary>
    public int _phantomAtbPoints = 0;

    #endregion

    public override void Handle_CellUpdate()
    {
        Apply_StatsCellData();
    }

    public void Apply_StatsCellData()
    {
        // Apply Stats to Stats Cell

        PlayerStats pStats = _mainPlayer.GetComponent<PlayerStats>();
        PlayerVisual pVisual = _mainPlayer.GetComponent<PlayerVisual>();

        StatStruct totalStatStruct = pStats._statStruct;
        _statsCell_nicknameTag.text = _mainPlayer._nickname != null ? _mainPlayer._nickname : "";
        _statsCell_levelCounter.text = string.Format("{0}", pStats._currentLevel);
        _statsCell_raceTag.text = pVisual._playerAppearanceStruct._setRaceTag != null ? pVisual._playerAppearanceStruct._setRaceTag : "";

        // Base Class & Sub-Class Names
        if (pStats._baseClass != false)
        { _statsCell_baseClassTag.text = pStats._baseClass._baseClassName != null ? pStats._baseClass._baseClassName : ""; }
        else { _statsCell_baseClassTag.text = GameManager._current._statLogics._emptyClassName != null ? GameManager._current._statLogics._emptyClassName : ""; }

        // ApplyMaximumStats //

        if (_globalApplyingAttributePoints == true)
        {
            _statsCell_maxHealthCounter.text = string.Format("{0}", totalStatStruct._maxHealth);
            _statsCell_maxManaCounter.text = string.Format("{0}", totalStatStruct._maxMana);
            _statsCell_attackCounter.text = string.Format("{0}", totalStatStruct._attack);
            _statsCell_magicAttackCounter.text = string.Format("{0}", totalStatStruct._magicAttack);
            _statsCell_rangedAttackCounter.text = string.Format("{0}", totalStatStruct._rangedAttack);
            _statsCell_defenseCounter.text = string.Format("{0}", totalStatStruct._defense);

            // A stat gets a suffix only when the projection is higher. E.g. current attack 40 and
            // projected 43 shows "40 +(3)" in lime rich-text colour; equal or lower projections
            // add nothing.
            if (_projectionStatStruct._maxHealth > totalStatStruct._maxHealth)
            {
                _statsCell_maxHealthCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._maxHealth - totalStatStruct._maxHealth);
            }
            if (_projectionStatStruct._maxMana > totalStatStruct._maxMana)
            {
                _statsCell_maxManaCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._maxMana - totalStatStruct._maxMana);
            }
            if (_projectionStatStruct._attack > totalStatStruct._attack)
            {
                _statsCell_attackCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._attack - totalStatStruct._attack);
            }
            if (_projectionStatStruct._magicAttack > totalStatStruct._magicAttack)
            {
                _statsCell_magicAttackCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._magicAttack - totalStatStruct._magicAttack);
            }
            if (_projectionStatStruct._rangedAttack > totalStatStruct._rangedAttack)
            {
                _statsCell_rangedAttackCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._rangedAttack - totalStatStruct._rangedAttack);
            }
            if (_projectionStatStruct._defense > totalStatStruct._defense)
            {
                _statsCell_defenseCounter.text += string.Format(" <color=lime>+({0})</color>", _projectionStatStruct._defense - totalStatStruct._defense);
            }
        }
        else
        {
            _statsCell_maxHealthCounter.text = string.Format("{0}", totalStatStruct._maxHealth);
            _statsCell_maxManaCounter.text = string.Format("{0}", totalStatStruct._maxMana);
            _statsCell_attackCounter.text = string.Format("{0}", totalStatStruct._attack);
            _statsCell_magicAttackCounter.text = string.Format("{0}", totalStatStruct._magicAttack);
            _statsCell_rangedAttackCounter.text = string.Format("{0}", totalStatStruct._rangedAttack);
            _statsCell_defenseCounter.text = string.Format("{0}", totalStatStruct._defense);
        }

        float evasionChance = totalStatStruct._evasionChance;
        // Rounds to one decimal place: 12.34 becomes 123.4, rounds to 123, then scales back to
        // 12.3.
        evasionChance = Mathf.Round(evasionChance * 10) * 0.1f;
        float critChance = totalStatStruct._critChance;
        critChance = Mathf.Round(critChance * 10) * 0.1f;

        _statsCell_evasionCounter.text = string.Format("{0}%", evasionChance);
        _statsCell_critCounter.text = string.Format("{0}%", critChance);

        // ... holding while distributing attributes
        if (_phantomAtbPoints <= 0)
        {
            _phantomAtbPoints = 0;
        }
        // Cancel distribution
        if (TabMenu._current._isOpen == false && _globalApplyingAttributePoints == true)
        {
            // When the menu closes during distribution, this block clears every row's pending
            // state and resets the projection to base values. Each row then resyncs its held value
            // from the player on its own next update.
            for (int i = 0; i < _listDataEntries.Count; i++)
            {
                AttributeListDataEntry listData = (AttributeListDataEntry)_listDataEntries[i];
                listData._isApplyingAttributePoints = false;
                listData._pointsPutIn = 0;
            }

            _projectionStatStruct = new StatStruct
            {
                _maxHealth = GameManager._current._statLogics._baseMaxHealth,
                _maxMana = GameManager._current._statLogics._baseMaxMana,
                _maxExp = GameManager._current._statLogics._mainLevel_BaseExperience,

                _attack = pStats._baseStatStruct._attack,
                _defense = pStats._baseStatStruct._defense,
                _magicAttack = pStats._baseStatStruct._magicAttack,
                _rangedAttack = pStats._baseStatStruct._rangedAttack,
                _critChance = pStats._baseStatStruct._critChance,
                _evasionChance = pStats._baseStatStruct._evasionChance
            };

            _globalApplyingAttributePoints = false;
        }

        _statsCell_applyAttributePointsButton.interactable = _globalApplyingAttributePoints;

        // Distribution ends once every phantom point is back, meaning phantom equals the real
        // count. The loop below turns it on again if any row still has pending points. E.g. with 3
        // real points and one placed, phantom is 2, that row is applying, so the flag is true and
        // the counter shows 2.
        if (_phantomAtbPoints == pStats._currentAttributePoints)
        {
            _globalApplyingAttributePoints = false;
        }

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry listData = (AttributeListDataEntry)_listDataEntries[i];

            if (listData._isApplyingAttributePoints == true && _globalApplyingAttributePoints == false)
            {
                _globalApplyingAttributePoints = true;
                break;
            }
        }

        if (_globalApplyingAttributePoints == true)
        {
            _statsCell_attributePointCounter.text = string.Format("{0}", _phantomAtbPoints);
        }
        else
        {
            // Outside distribution the counter shows the real points and the phantom pool is reset
            // to match, so the next placement starts from the true count.
            _statsCell_attributePointCounter.text = string.Format("{0}", pStats._currentAttributePoints);
            _phantomAtbPoints = pStats._currentAttributePoints;
        }
    }

    public void Project_PhantomAttributeStats()
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        // Only the local player's stats are projected.
        if (pStats.isLocalPlayer == false) { return; }

        _projectionStatStruct = new StatStruct
        {
            _maxHealth = GameManager._current._statLogics._baseMaxHealth,
            _maxMana = GameManager._current._statLogics._baseMaxMana,
            _maxExp = GameManager._current._statLogics._mainLevel_BaseExperience,

            _attack = pStats._baseStatStruct._attack,
            _defense = pStats._baseStatStruct._defense,
            _magicAttack = pStats._baseStatStruct._magicAttack,
            _rangedAttack = pStats._baseStatStruct._rangedAttack,
            _critChance = pStats._baseStatStruct._critChance,
            _evasionChance = pStats._baseStatStruct._evasionChance
        };

        // Rows are read by attribute position, so _listDataEntries must hold at least one
        // AttributeListDataEntry per configured attribute, in the same order.
        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeListDataEntry listData = (AttributeListDataEntry)_listDataEntries[i];

            ScriptableStatAttribute attribute = GameManager._current._statLogics._statAttributes[i];

            // Starting from base stats and base max health and mana, each attribute adds its share
            // using the row's held value; equipment stats are applied last.
            attribute.Project_AttributeCalculation(pStats, listData._heldAttributeValue, _projectionStatStruct);
        }

        pStats.Apply_EquipmentStats(_projectionStatStruct);
    }

    public void Apply_AttributePoints()
    {
        if (Player._mainPlayer == false) { return; }

        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        // Parallel arrays in row order: entry i's held value and its points placed go to index i
        // of each array.
        int[] heldAttributesValue = new int[_listDataEntries.Count];
        int[] pointsApplied = new int[_listDataEntries.Count];

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry listData = (AttributeListDataEntry)_listDataEntries[i];

            heldAttributesValue[i] = listData._heldAttributeValue;
            pointsApplied[i] = listData._pointsPutIn;

            // Only rows whose held value is above the stored value play the apply animation.
            if (listData._heldAttributeValue > pStats._playerAttributes[listData._dataID]._attributeValue)
            {
                listData._attributeAnimator.SetTrigger("_applyAttribute");
            }

            listData._isApplyingAttributePoints = false;
        }

        // The command gets the full held values plus the points placed per row. The rows are
        // already out of applying mode, so each one shows the player's stored value again on its
        // next update.
        pStats.Cmd_ApplyAttributePoints(heldAttributesValue, pointsApplied);

        _globalApplyingAttributePoints = false;
    }
    /// <summary>
    /// Creates one attribute row. Its _dataID is the attribute's ID, which the row uses to index
    /// both the player's attributes and the stat logic's attribute list.
    /// </summary>
    public void Create_StatListData(AttributeStruct _attributeStruct)
    {
        GameObject dataInst = Instantiate(_listDataObject_prefab);
        dataInst.transform.SetParent(_cell_ScrollViewContent);
        dataInst.transform.localScale = Vector3.one;
        dataInst.transform.position = Vector3.zero;

        AttributeListDataEntry listData = dataInst.GetComponent<AttributeListDataEntry>();
        listData._dataID = _attributeStruct._attributeID;
        _listDataEntries.Add(listData);
    }
}
