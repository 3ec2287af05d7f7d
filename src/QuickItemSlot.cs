/*
 * Shows and uses one quick slot bound to an item by name. Every frame it re-reads the local
 * player's inventory, resolves the item through GameManager, counts how many the player holds and
 * sets the icon, count and tint. Use_QuickSlotItem then acts on that last computed state: it uses
 * a consumable, drops one of a plain item or equips a gear item through the TabMenu item cell. A
 * right click clears the slot and saves the profile, and a left click uses it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuickItemSlot : MonoBehaviour, IPointerDownHandler
{
    [Header("Quick Item Slot")]
    public Text _quantityCounter = null;
    public Image _itemIcon = null;
    public string _setItemName = string.Empty;
    public int _quantityFound = 0;

    ScriptableItem _setScriptItem = null;
    PlayerInventory _pInventory;

    /// <summary>
    /// The list entry the slot was bound from; for equipment, this exact entry rather than the name
    /// decides whether the item is still owned and which ID gets equipped.
    /// </summary>
    public ItemListDataEntry _originItemListDataEntry = null;

    void Update()
    {
        if (Player._mainPlayer == false)
        {
            return;
        }

        _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();

        Iterate_ItemHandleInfo();
    }

    void Iterate_ItemHandleInfo()
    {
        // An empty name means an unassigned slot: the icon and counter are hidden and the cached
        // item and entry are dropped.
        if (_setItemName == string.Empty)
        {
            _quantityCounter.text = string.Empty;

            _setScriptItem = null;

            _itemIcon.enabled = false;
            _quantityCounter.enabled = false;

            _quantityCounter.enabled = false;

            _originItemListDataEntry = null;
        }

        else
        {
            _setScriptItem = GameManager._current.LocateItem(_setItemName);

            // The count restarts from zero each frame and stays 0 when the inventory is empty.
            _quantityFound = 0;

            if (_pInventory._heldItems.Count > 0)
            {
                if (_setScriptItem._isEquipmentItem == false)
                {
                    // Stackable items add up every stack with a matching name, so stacks of 3 and
                    // 5 show 8.
                    for (int i = 0; i < _pInventory._heldItems.Count; i++)
                    {
                        if (_setItemName == _pInventory._heldItems[i]._itemName)
                        {
                            _quantityFound += _pInventory._heldItems[i]._quantity;
                        }

                        if (i >= _pInventory._heldItems.Count)
                        {
                            if (_setItemName != _pInventory._heldItems[i]._itemName)
                            {
                                _quantityFound = 0;
                            }
                        }
                    }
                }

                else
                {
                    // Equipment counts as 1 only while its bound entry is still in the item cell's
                    // list, and as 0 once that entry is gone.
                    for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++)
                    {
                        ItemListDataEntry _entry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];

                        if (_entry == _originItemListDataEntry)
                        {
                            _quantityFound = 1;
                            break;
                        }

                        if (i >= TabMenu._current._itemCell._listDataEntries.Count)
                        {
                            if (_entry != _originItemListDataEntry)
                            {
                                _quantityFound = 0;
                                break;
                            }
                        }
                    }
                }
            }

            if (_setScriptItem._isEquipmentItem == false)
            {
                _quantityCounter.enabled = true;
                _quantityCounter.text = $"{_quantityFound}";
            }

            else
            {
                _quantityCounter.enabled = false;
            }
                  
            _itemIcon.enabled = true;
            _itemIcon.sprite = _setScriptItem._itemIcon;

            //Condition-Only Checks

            if (_setScriptItem._isConsumableItem == true)
            {
                ScriptableConsumable _consumableItem = (ScriptableConsumable)_setScriptItem;

                // Town-only consumables outside a Safe zone are greyed and the method returns
                // here, skipping the tint from quantity below.
                if (_consumableItem._useOnlyInTown == true)
                {
                    if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
                    {
                        _itemIcon.color = Color.grey;
                        return;
                    }
                }
            }

            // Equipment that is no longer found unbinds the slot by clearing its name; other items
            // stay assigned and greyed at 0.
            if (_quantityFound <= 0)
            {
                if (_setScriptItem._isEquipmentItem == true)
                {
                    _setItemName = string.Empty;
                }

                _itemIcon.color = Color.grey;
            }

            else
            {
                _itemIcon.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Relies on the _setScriptItem and _quantityFound that Iterate_ItemHandleInfo last set in
    /// Update.
    /// </summary>
    public void Use_QuickSlotItem()
    {
        if (Player._mainPlayer == false)        //Ensure That Player is Present
        {
            return;
        }

        if (Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        if (Player._mainPlayer._bufferingStatus == true)        //Ensure Player is Afforded Ample Time to Instantiate
        {
            return;
        }

        // Shrinks the slot to half size as press feedback before the checks below, so this happens
        // even when the use fails.
        transform.localScale = Vector2.one * 0.5f;


        if (_setItemName == string.Empty)           //If Slot is Empty
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("No Item Assigned");
        }

        else if (_quantityFound <= 0)               //If Player Does Not Have Item
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Out of Item");
        }

        else
        {
            // Acts on the first list entry whose name matches: consumables go to
            // PromptCmd_UseItem, and items that are neither consumable nor equipment are dropped
            // one at a time.
            for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++)
            {
                ItemListDataEntry _entry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];

                if (_setScriptItem._isConsumableItem == true)
                {
                    if (_setItemName == _entry._itemData._itemName)
                    {
                        ScriptableConsumable _consumableItem = (ScriptableConsumable)_setScriptItem;

                        TabMenu._current._itemCell.PromptCmd_UseItem(_consumableItem, _entry._dataID);
                        break;
                    }
                }

                else if (_setScriptItem._isConsumableItem == false && _setScriptItem._isEquipmentItem == false)
                {
                    if (_setItemName == _entry._itemData._itemName)
                    {
                        TabMenu._current._itemCell.PromptCmd_DropItem(1, _entry._dataID);
                        break;
                    }
                }
            }

            // Equipment skips the name match and is equipped by the bound entry's ID.
            if (_setScriptItem._isEquipmentItem == true)
            {
                TabMenu._current._itemCell.PromptCmd_EquipItem(_originItemListDataEntry._dataID);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            _setItemName = string.Empty;            

            ProfileDataManager._current.Save_ProfileData();
        }

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            Use_QuickSlotItem();
        }
    }
}
