/*
 * Renders an equipment tooltip each frame from the assigned ScriptableEquipment and ItemData,
 * comparing it with what the main player currently has in the same slot. It fills the header,
 * level and attribute requirements (red when unmet), a rarity color, the slot type, a stat list
 * and the on-equip conditions. For armor slots the held piece comes from PlayerEquipment by tag;
 * for weapons it comes from PlayerCombat, depending on whether the alternate weapon is in use.
 * With nothing assigned it disables itself, and Disable_ToolTip clears the asset so the tooltip
 * stays hidden until ToolTipManager assigns another.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipToolTip : TooltipElement
{
    [Header("Equip ToolTip")]
    public ScriptableEquipment _scriptEquip = null;
    /// <summary>
    /// Instance stats of the hovered item; its _statStruct is what gets compared and shown below.
    /// ToolTipManager.Apply_EquipDataToolTip assigns only _scriptEquip, not this.
    /// </summary>
    public ItemData _itemData = null;

    [SerializeField] private Image _equipIconBackground = null;
    [SerializeField] private Text _equipToolTipType = null;
    [SerializeField] private Text _equipLevelRequirement = null;
    /// <summary>
    /// One Text per attribute requirement slot; the number of slots caps how many requirements can
    /// be listed.
    /// </summary>
    [SerializeField] private Text[] _equipClassRequirement = null;
    [SerializeField] private Text[] _equipAttributeRequirement = null;
    [SerializeField] private Text _equipStatsDisplay = null;
    [SerializeField] private Text _equipConditionListing = null;

    public override void Update()
    {
        base.Update();
        Apply_EquipStats();
    }

    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();
        _scriptEquip = null;
    }

    public void Apply_EquipStats()
    {
        if(!_scriptEquip)
        {
            Disable_ToolTip();
            return;
        }

        // Fetched from the main player on each call; they supply the level, attributes, equipped
        // slots and active weapon read below.
        PlayerEquipment _playerEquip = Player._mainPlayer.GetComponent<PlayerEquipment>();
        PlayerCombat _playerCombat = Player._mainPlayer.GetComponent<PlayerCombat>();
        PlayerStats _playerStats = Player._mainPlayer.GetComponent<PlayerStats>();

        // The piece the player currently has in the hovered item's slot, chosen by the type checks
        // below and compared stat by stat.
        EquipData _heldEquipData = null;

        //Item Header -- //

        _toolTipName.text = _scriptEquip._itemName;
        // Shows the rarity enum name in brackets, e.g. [Exotic].
        _toolTipSubName.text = "[" + _scriptEquip._itemRarity + "]";
        _toolTipIcon.sprite = _scriptEquip._itemIcon;


        // Equip Display -- //

        //Level Requirement
        _equipLevelRequirement.text = "Lvl Req: " + _scriptEquip._levelRequirement;
        // Red when the player's level is below the requirement; an equal level counts as met.
        if(_playerStats._currentLevel < _scriptEquip._levelRequirement) _equipLevelRequirement.color = Color.red;
        else _equipLevelRequirement.color = Color.white;

        //Description
        if (string.IsNullOrEmpty(_scriptEquip._itemDescription))
        {
            // A null or empty description hides the description text entirely.
            _toolTipDescription.gameObject.SetActive(false);
        }
        else
        {
            _toolTipDescription.gameObject.SetActive(true);
            _toolTipDescription.text = _scriptEquip._itemDescription;
        }

        //Attribute Requirements
        if (_scriptEquip._attributeRequirements.Length > 0)
        {
            // Slots beyond the item's requirement count are blanked. For each requirement, a
            // linear search finds the player attribute with the same name, and the last match
            // wins. If none matches, the default-constructed struct is compared instead. For
            // example, a requirement of 10 Strength against a player value of 8 shows in red,
            // while against 10 it shows plain.
            for (int a = 0; a < _equipAttributeRequirement.Length; a++)
            {
                if (a >= _scriptEquip._attributeRequirements.Length) { _equipAttributeRequirement[a].text = string.Empty; continue; }
                AttributeStruct _attribute = new AttributeStruct();
                for(int b = 0; b < _playerStats._playerAttributes.Count; b++)
                {
                    if(_playerStats._playerAttributes[b]._attributeName == _scriptEquip._attributeRequirements[a]._scriptAttribute._attributeName)
                    {
                        _attribute = _playerStats._playerAttributes[b];
                    }
                }

                if(_scriptEquip._attributeRequirements[a]._requiredAttributePoints > _attribute._attributeValue)
                {
                    _equipAttributeRequirement[a].text = "<color=red>" + _scriptEquip._attributeRequirements[a]._requiredAttributePoints + " " + _scriptEquip._attributeRequirements[a]._scriptAttribute._attributeName + "</color> \n";
                }
                else
                {
                    _equipAttributeRequirement[a].text = _scriptEquip._attributeRequirements[a]._requiredAttributePoints + " " + _scriptEquip._attributeRequirements[a]._scriptAttribute._attributeName + " \n";
                }
            }
        }
        else
        {
            // Items with no attribute requirements show 0 in every slot.
            for (int a = 0; a < _equipAttributeRequirement.Length; a++)
            {
                _equipAttributeRequirement[a].text = "0";
            }
        }

        //Quality Rarity Color Adjustment
        switch (_scriptEquip._itemRarity)
        {
            // Name, sub-name and icon background share one color per rarity; any other rarity
            // value keeps the previous colors.
            case ItemRarity.Trash:
                _toolTipName.color = Color.gray;
                _toolTipSubName.color = Color.gray;
                _equipIconBackground.color = Color.gray;
                break;
            case ItemRarity.Common:
                _toolTipName.color = Color.white;
                _toolTipSubName.color = Color.white;
                _equipIconBackground.color = Color.white;
                break;
            case ItemRarity.Rare:
                _toolTipName.color = Color.green;
                _toolTipSubName.color = Color.green;
                _equipIconBackground.color = Color.green;
                break;
            case ItemRarity.Exotic:
                _toolTipName.color = Color.magenta;
                _toolTipSubName.color = Color.magenta;
                _equipIconBackground.color = Color.magenta;
                break;
        }

        //Equip Stats

        EquipData _eHelm = null, _eChest = null, _eLegg = null, _eCape = null, _eRing = null, _eShield = null;

        // Maps the player's equipped slots by their _equipTag string. If two slots share a tag,
        // the later one wins, and tags outside these six are ignored.
        for (int a = 0; a < _playerEquip._equips.Length; a++)
        {
            if (_playerEquip._equips[a]._equipTag == "Helm") _eHelm = _playerEquip._equips[a];
            if (_playerEquip._equips[a]._equipTag == "Chest") _eChest = _playerEquip._equips[a];
            if (_playerEquip._equips[a]._equipTag == "Leggings") _eLegg = _playerEquip._equips[a];
            if (_playerEquip._equips[a]._equipTag == "Cape") _eCape = _playerEquip._equips[a];
            if (_playerEquip._equips[a]._equipTag == "Ring") _eRing = _playerEquip._equips[a];
            if (_playerEquip._equips[a]._equipTag == "Shield") _eShield = _playerEquip._equips[a];
        }

        // Reset to the prefix on every call; the matching type check appends the slot name.
        _equipToolTipType.text = "Type: ";

        // Exact type checks: the asset's runtime type must equal the class, so a subclass appends
        // no type name here.
        if (_scriptEquip.GetType() == typeof(ScriptableHelm))
        {
            _equipToolTipType.text += "Helm";
            _heldEquipData = _eHelm;
        }
        if(_scriptEquip.GetType() == typeof(ScriptableChestpiece))
        {
            _equipToolTipType.text += "Chestpiece";
            _heldEquipData = _eChest;
        }
        if(_scriptEquip.GetType() == typeof(ScriptableLeggings))
        {
            _equipToolTipType.text += "Leggings";
            _heldEquipData = _eLegg;
        }
        if(_scriptEquip.GetType() == typeof(ScriptableCape))
        {
            _equipToolTipType.text += "Cape";
            _heldEquipData = _eCape;
        }
        if(_scriptEquip.GetType() == typeof(ScriptableRing))
        {
            _equipToolTipType.text += "Ring";
            _heldEquipData = _eRing;
        }
        // Weapons take their type name from the asset's weaponType and compare against whichever
        // weapon PlayerCombat reports as active, alternate or main.
        if(_scriptEquip.GetType() == typeof(ScriptableWeapon))
        {
            ScriptableWeapon _scriptWeapon = (ScriptableWeapon)_scriptEquip;

            _equipToolTipType.text += _scriptWeapon.weaponType._weaponTypeName;

            if(_playerCombat._isUsingAltWeapon)
            {
                _heldEquipData = _playerCombat._foundAltWeaponEquip;
            }
            else
            {
                _heldEquipData = _playerCombat._foundWeaponEquip;
            }
        }
         if (_scriptEquip.GetType() == typeof(ScriptableShield))
        {
            _equipToolTipType.text += "Shield";
            _heldEquipData = _eShield;
        }
        


        // Rebuilt from empty on each call because stat lines are appended with +=.
        _equipStatsDisplay.text = string.Empty;

        // When something is held in this slot, each stat is compared held against hovered. If the
        // held value is higher, the loss is shown in red as a difference. If they are equal, the
        // hovered value is shown uncolored, and only when above 0. If the held value is lower, the
        // hovered item's full value is shown in lime rather than the gain. For example, held ATK
        // 12 and hovered 8 gives red -4 ATK, while held 5 and hovered 9 gives lime +9 ATK.
        if (_heldEquipData._scriptableEquip)
        {
            if (_heldEquipData._heldItem._statStruct._attack > _itemData._statStruct._attack) _equipStatsDisplay.text += "<color=red>-" + (_heldEquipData._heldItem._statStruct._attack - _itemData._statStruct._attack) + " ATK</color> \n";
            if (_heldEquipData._heldItem._statStruct._attack == _itemData._statStruct._attack && _itemData._statStruct._attack > 0) _equipStatsDisplay.text += "+" + _itemData._statStruct._attack + " ATK \n";
            if (_heldEquipData._heldItem._statStruct._attack < _itemData._statStruct._attack) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._attack + " ATK</color> \n";

            if (_heldEquipData._heldItem._statStruct._magicAttack > _itemData._statStruct._magicAttack) _equipStatsDisplay.text += "<color=red>-" + (_heldEquipData._heldItem._statStruct._magicAttack - _itemData._statStruct._magicAttack) + " MGK</color> \n";
            if (_heldEquipData._heldItem._statStruct._magicAttack == _itemData._statStruct._magicAttack && _itemData._statStruct._magicAttack > 0) _equipStatsDisplay.text += "+" + _itemData._statStruct._magicAttack + " MGK \n";
            if (_heldEquipData._heldItem._statStruct._magicAttack < _itemData._statStruct._magicAttack) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._magicAttack + " MGK</color> \n";

            if (_heldEquipData._heldItem._statStruct._rangedAttack > _itemData._statStruct._rangedAttack) _equipStatsDisplay.text += "<color=red>-" + (_heldEquipData._heldItem._statStruct._rangedAttack - _itemData._statStruct._rangedAttack) + " RGK</color> \n";
            if (_heldEquipData._heldItem._statStruct._rangedAttack == _itemData._statStruct._rangedAttack && _itemData._statStruct._rangedAttack > 0) _equipStatsDisplay.text += "+" + _itemData._statStruct._rangedAttack + " RGK \n";
            if (_heldEquipData._heldItem._statStruct._rangedAttack < _itemData._statStruct._rangedAttack) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._rangedAttack + " RGK</color> \n";

            if (_heldEquipData._heldItem._statStruct._defense > _itemData._statStruct._defense) _equipStatsDisplay.text += "<color=red>-" + (_heldEquipData._heldItem._statStruct._defense - _itemData._statStruct._defense) + " DEF</color> \n";
            if (_heldEquipData._heldItem._statStruct._defense == _itemData._statStruct._defense && _itemData._statStruct._defense > 0) _equipStatsDisplay.text += "+" + _itemData._statStruct._defense + " DEF \n";
            if (_heldEquipData._heldItem._statStruct._defense < _itemData._statStruct._defense) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._defense + " DEF</color> \n";
        }
        else
        {
            // With nothing held in the slot, every positive stat of the hovered item is shown in
            // lime, and zero stats are omitted.
            if (_itemData._statStruct._attack > 0) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._attack + " ATK</color> \n";
            if (_itemData._statStruct._magicAttack > 0) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._magicAttack + " MGK</color> \n";
            if (_itemData._statStruct._rangedAttack > 0) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._rangedAttack + " RGK</color> \n";
            if (_itemData._statStruct._defense > 0) _equipStatsDisplay.text += "<color=lime>+" + _itemData._statStruct._defense + " DEF</color> \n";
        }

        // No conditions hides the listing and ends the method. Otherwise the listing is shown and
        // rebuilt with one name - description line per condition, separated by newlines with no
        // trailing newline.
        if (_scriptEquip._equipConditions.Length < 1)
        {
            _equipConditionListing.gameObject.SetActive(false);
            return;
        }
        else _equipConditionListing.gameObject.SetActive(true);
        {
            _equipConditionListing.text = "On Equip Conditions: \n";
            for (int a = 0; a < _scriptEquip._equipConditions.Length; a++)
            {
                _equipConditionListing.text += _scriptEquip._equipConditions[a]._conditionName + " - " + _scriptEquip._equipConditions[a]._conditionDescription;

                if (a < _scriptEquip._equipConditions.Length - 1)
                    _equipConditionListing.text += "\n";
            }
        }
    }
}
