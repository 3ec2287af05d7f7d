/*
 * Fills a generic item tooltip each frame from the assigned ScriptableItem: name, description,
 * rarity label and color, icon, and a type label. With no item assigned it disables itself.
 * Disable_ToolTip clears the item so the tooltip stays hidden until ToolTipManager assigns
 * another. Consumables also list their recovery amounts inside the description.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemToolTip : TooltipElement
{
    [Header("Item Tooltip")]
    public ScriptableItem _scriptItem = null;

    [SerializeField] private Text _itemToolTipType = null;
    [SerializeField] private Text _itemToolTipValue = null;
    [SerializeField] private Image _itemIconBackground = null;
   

    public override void Update()
    {
        base.Update();
        Apply_ItemStats();
    }

    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();
        _scriptItem = null;
    }

    public void Apply_ItemStats()
    {
        // With no item there is nothing to render; hiding here covers both a cleared item and one
        // that was never set.
        if(!_scriptItem)
        {
            Disable_ToolTip();
            return;
        }

        _toolTipName.text = _scriptItem._itemName;

        if (string.IsNullOrEmpty(_scriptItem._itemDescription))
        {
            _toolTipDescription.gameObject.SetActive(false);
        }
        else
        {
            _toolTipDescription.gameObject.SetActive(true);
            _toolTipDescription.text = _scriptItem._itemDescription + " \n";

            // Exact type match, so a subclass of ScriptableConsumableEdible gets no recovery
            // lines. Only positive recovery values are listed; for example, health 20, mana 0 and
            // stamina 5 adds the Health and Stamina lines in lime. An edible with an empty
            // description shows none of this, because this block sits inside the non-empty branch.
            if(_scriptItem.GetType() == typeof(ScriptableConsumableEdible))
            {
                ScriptableConsumableEdible _scriptEdible = (ScriptableConsumableEdible)_scriptItem;
                int _hRec = _scriptEdible._healthRecovery;
                int _mRec = _scriptEdible._manaRecovery;
                int _stRec = _scriptEdible._staminaRecovery;

                _toolTipDescription.text += "<color=lime> \n";
                if (_hRec > 0)
                    _toolTipDescription.text += "\nRecovers " + _scriptEdible._healthRecovery + " Health.";
                if(_mRec > 0)
                    _toolTipDescription.text += "\nRecovers " + _scriptEdible._manaRecovery + " Mana.";
                if(_stRec > 0)
                    _toolTipDescription.text += "\nRecovers " + _scriptEdible._staminaRecovery + " Stamina.";

                _toolTipDescription.text += "</color>";
            }
        }

        // Rarities outside these four leave the previous colors in place.
        switch (_scriptItem._itemRarity)
        {
            case ItemRarity.Trash:
                _toolTipName.color = Color.gray;
                _toolTipSubName.color = Color.gray;
                _itemIconBackground.color = Color.gray;
                break;
            case ItemRarity.Common:
                _toolTipName.color = Color.white;
                _toolTipSubName.color = Color.white;
                _itemIconBackground.color = Color.white;
                break;
            case ItemRarity.Rare:
                _toolTipName.color = Color.green;
                _toolTipSubName.color = Color.green;
                _itemIconBackground.color = Color.green;
                break;
            case ItemRarity.Exotic:
                _toolTipName.color = Color.magenta;
                _toolTipSubName.color = Color.magenta;
                _itemIconBackground.color = Color.magenta;
                break;
        }

        // Rarity enum name in brackets, e.g. [Rare].
        _toolTipSubName.text = "[" + _scriptItem._itemRarity + "]";

        _toolTipIcon.sprite = _scriptItem._itemIcon;

        // Defaults to Item; the exact-type checks below override it for the two known subtypes.
        _itemToolTipType.text = "Item";
        if(_scriptItem.GetType() == typeof(ScriptableConsumableEdible))
        {
            _itemToolTipType.text = "Consumable";
        }
        if(_scriptItem.GetType() == typeof(ScriptableArmorDye))
        {
            _itemToolTipType.text = "Armor Dye";
        }
    }

}
