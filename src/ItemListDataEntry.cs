/*
 * Represents one inventory item as a draggable icon placed over a grid of ItemSlotUI cells, which
 * track whether they are occupied separately for each inventory tab. Apply_ItemDataInfo sets the
 * tab, rarity colour and icon, then claims a slot, relocating if another entry already has it.
 * Pointer down frees the slot and starts following the mouse. Pointer up then places the item in a
 * slot, swaps it with another entry, assigns it to a quick slot or opens a drop prompt, and
 * finally saves the profile. Each frame, Handle_ItemData copies the list index and slot number
 * into the player's held items and positions the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemListDataEntry : ListDataEntry, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [Header("Item Cell ListData")]
    public ItemData _itemData;
    public ScriptableItem _scriptableItem;

    [SerializeField] Image _itemIcon = null;
    [SerializeField] Image _itemIconBackdrop = null;
    [SerializeField] Text _quantityCounter = null;
    [SerializeField] Image _equipIcon = null;

    /// <summary>
    /// Backdrop tint chosen by rarity in Apply_ItemDataInfo; a rarity outside the four cases keeps
    /// the previous value, which starts as transparent black.
    /// </summary>
    Color _setItemRarityColor;
    /// <summary>
    /// True between a left pointer down and up; while it is set, Handle_ItemData makes the icon
    /// follow the mouse and turns off its raycast target.
    /// </summary>
    bool _isHeldByPointer = false;
    public ItemSlotUI _parentItemSlotUI = null;
    /// <summary>
    /// Slot the entry occupied when the drag began; only the swap branch of OnPointerUp reads it,
    /// and it is cleared after every release.
    /// </summary>
    ItemSlotUI _originItemSlotUI = null;
    /// <summary>
    /// Assigned in Apply_ItemDataInfo and used every frame by Handle_ItemData, so
    /// Apply_ItemDataInfo must run before an entry with an item name updates.
    /// </summary>
    RectTransform _dataEntryTransform;

    /// <summary>
    /// Selects which per-tab flag in ItemSlotUI._filledSlotTab this entry sets and clears; the enum
    /// value is used as the array index.
    /// </summary>
    public ItemMenuCell.InventoryTab _itemTypeTab = ItemMenuCell.InventoryTab.Gear;

    void Update() => Handle_ItemData();

    // General Methods

    public void Apply_ItemDataInfo()
    {
        // An empty name means there is no item, so nothing is applied.
        if (_itemData._itemName == string.Empty)
            return;

        // Set the item's tab

        if (_scriptableItem._isEquipmentItem)
            _itemTypeTab = ItemMenuCell.InventoryTab.Gear;

        // Checked after the equipment test, so an item flagged as both lands on the Consumable
        // tab.
        if (_scriptableItem._isConsumableItem)
            _itemTypeTab = ItemMenuCell.InventoryTab.Consumable;

        // Items that are neither equipment nor consumable go to the Trade tab.
        if (!_scriptableItem._isEquipmentItem && !_scriptableItem._isConsumableItem)
            _itemTypeTab = ItemMenuCell.InventoryTab.Trade;

        // Get Item Rarity

        switch (_scriptableItem._itemRarity)
        {
            case ItemRarity.Trash:
                _setItemRarityColor = Color.grey;
                break;

            case ItemRarity.Common:
                _setItemRarityColor = Color.white;
                break;

            case ItemRarity.Rare:
                _setItemRarityColor = Color.green;
                break;

            case ItemRarity.Exotic:
                _setItemRarityColor = Color.magenta;
                break;
        }

        // Apply Icon Data

        if (_itemIcon)
        {
            _itemIcon.enabled = true;
            _itemIcon.sprite = _scriptableItem._itemIcon;
        }

        _itemIconBackdrop.color = _setItemRarityColor;

        // Get parent data entry

        this._dataEntryTransform = GetComponent<RectTransform>();

        // Find a new slot if the current slot ID is filled

        foreach (ItemListDataEntry i in TabMenu._current._itemCell._listDataEntries)
        {
            // Skips itself. A clash means another entry on the same tab already has this slot
            // number; for example, with two gear items both saved at slot 3, this one moves to the
            // first free gear slot.
            if (i.gameObject != this.gameObject)
            {
                if (i._itemData._slotNumber == this._itemData._slotNumber && i._itemTypeTab == this._itemTypeTab)
                {
                    Relocate_DataEntryToEmptySlot();
                    break;
                }
            }
        }

        // Set the current Item Slot UI

        _parentItemSlotUI = TabMenu._current._itemCell._itemSlots[this._itemData._slotNumber];
        // The index read here is the relocated one when a clash moved the entry; if no slot was
        // free, relocation left the number unchanged, so two entries share the slot.
        _parentItemSlotUI._filledSlotTab[(int)this._itemTypeTab] = true;
    }

    // Pointer Methods

    public void OnPointerEnter(PointerEventData eventData)
    {
        // While highlighted, Handle_ItemInput runs each frame until the pointer leaves.
        _isHighlighted = true;

        bool hasEquipData = _scriptableItem._isEquipmentItem ? true : false;

        TabMenu._current._itemCell._menuCellPromptElement.isEnabled = false;

        if (hasEquipData)
        {
            ToolTipManager._current._equipToolTip.Enable_ToolTip();
            // Items flagged as equipment must be ScriptableEquipment assets, or this cast throws.
            ToolTipManager._current.Apply_EquipDataToolTip((ScriptableEquipment)_scriptableItem);

            // Pass the equipment data for comparision logic
            ToolTipManager._current._equipToolTip._itemData = this._itemData;
        }

        else
        {
            ToolTipManager._current._itemToolTip.Enable_ToolTip();
            ToolTipManager._current.Apply_ItemDataToolTip(_scriptableItem);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHighlighted = false;
        // Both tooltips are hidden because the entry does not record which one it opened.
        ToolTipManager._current._itemToolTip.Disable_ToolTip();
        ToolTipManager._current._equipToolTip.Disable_ToolTip();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only the left button starts a drag; other buttons leave the slots untouched.
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // The active backdrop gives the release a target: OnPointerUp treats letting go over it as
        // a request for the first empty slot.
        TabMenu._current._itemCell._itemCellBackdrop.SetActive(true);

        // Compartmentalizing the checker logic for code readability

        if (_parentItemSlotUI)
        {
            // Clears this tab's flag so the dragged item, or another entry, can take the slot.
            _parentItemSlotUI._filledSlotTab[(int)this._itemTypeTab] = false;
            _originItemSlotUI = _parentItemSlotUI;
        }

        _parentItemSlotUI = null;
        _isHeldByPointer = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // Checker Logic

        if (TabMenu._current._itemCell._currentHighlightedItemSlot)
        {
            // ItemSlotUI sets and clears the highlighted slot on pointer enter and exit, so this
            // is the slot under the pointer at release.
            _parentItemSlotUI = TabMenu._current._itemCell._currentHighlightedItemSlot;

            // Confirm that the current slot is filled
            _parentItemSlotUI._filledSlotTab[(int)this._itemTypeTab] = true;
        }

        else
        {
            // Below is for Handling results for interacting with an item in the ItemListData

            bool validSlot = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject == TabMenu._current._itemCell._itemCellBackdrop ? true : false;
            // Because Handle_ItemData turns off this entry's raycast target while it is held, the
            // release ray reaches whatever lies beneath; when that is another entry, the two trade
            // slots.
            bool nothingHappened = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>() && eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>() != this ? true : false;
            bool insertSlot = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<QuickItemSlot>() ? true : false;

            // Relocate Data to another slot

            if (validSlot)
            {
                // Dropped on the bare backdrop, so the entry takes the first free slot on its tab.
                Relocate_DataEntryToEmptySlot();
            }

            // Handle nothing happened behavior

            if (nothingHappened)
            {
                ItemListDataEntry newItemDataEntry = eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>();
                // The other entry takes the slot this one started the drag from, and this one
                // takes the other's slot; both flags are set again because pointer down cleared
                // the origin's flag.
                ItemSlotUI newItemSlotUI = newItemDataEntry._parentItemSlotUI;

                // We have to switch contexts
                newItemDataEntry._parentItemSlotUI = this._originItemSlotUI;
                _parentItemSlotUI = newItemSlotUI;

                _parentItemSlotUI._filledSlotTab[(int)this._itemTypeTab] = true;
                newItemDataEntry._parentItemSlotUI._filledSlotTab[(int)this._itemTypeTab] = true;
            }

            // Handle the insertion of an item QuickSlot from the inventory

            if (insertSlot)
            {
                // Only consumables are assigned to the quick slot; in both branches the entry
                // itself returns to the first free inventory slot.
                if (_scriptableItem._isConsumableItem)
                {
                    QuickItemSlot quickSlot = eventData.pointerCurrentRaycast.gameObject.GetComponent<QuickItemSlot>();
                    quickSlot.GetComponent<MenuElement>().transform.localScale = Vector2.one * 2.5f; // The 2.5 is 25% * 10;
                    quickSlot._setItemName = string.Empty;
                    quickSlot._setItemName = this._itemData._itemName;
                    quickSlot._originItemListDataEntry = this;
                    Relocate_DataEntryToEmptySlot();
                }

                else
                {
                    // Ensure that the item stays in place, similar to a nothing happened state
                    Relocate_DataEntryToEmptySlot();
                }
            }

            // Handle Item Prompt

            if (!validSlot && !nothingHappened && !insertSlot)
            {
                // Released over anything else, including outside the item cell: the entry goes
                // back to a free slot and a drop prompt opens, passing 0 where the R key in
                // Handle_ItemInput passes 1.
                Relocate_DataEntryToEmptySlot();
                TabMenu._current._selectedListID = this._dataID;
                TabMenu._current._itemCell.PromptCmd_DropItem(0, this._dataID); // 0 to spawn at player
                ToolTipManager._current._itemToolTip.Disable_ToolTip();
                ToolTipManager._current._equipToolTip.Disable_ToolTip();
            }
        }

        // Reset msic.

        TabMenu._current._itemCell._itemCellBackdrop.SetActive(false);
        _originItemSlotUI = null;
        _isHeldByPointer = false;
        // Runs on every left release, whichever branch ran, so each rearrangement is saved.
        ProfileDataManager._current.Save_ProfileData();
    }

    public void Relocate_DataEntryToEmptySlot()
    {
        // Takes the lowest-index slot whose flag for this tab is false; for example, with gear
        // slots 0 and 1 filled, a gear item moves to slot 2. If every slot is filled, the parent
        // and slot number stay as they were.
        for (int i = 0; i < TabMenu._current._itemCell._itemSlots.Length; i++)
        {
            if (!TabMenu._current._itemCell._itemSlots[i]._filledSlotTab[(int)this._itemTypeTab])
            {
                // Apply new Coordinates and update slots
                _parentItemSlotUI = TabMenu._current._itemCell._itemSlots[i];
                _parentItemSlotUI._filledSlotTab[(int)this._itemTypeTab] = true;

                // Apply new index on slotID
                this._itemData._slotNumber = i;

                break;
            }
        }
    }

    void Handle_ItemData()
    {
        // Nothing updates until a local player exists.
        if (!Player._mainPlayer)
            return;

        if (_itemData._itemName == string.Empty)
            return;

        PlayerInventory playerInventory = Player._mainPlayer.GetComponent<PlayerInventory>();

        // Finds this entry's ItemData in the held list by ==; the matching index becomes _dataID,
        // so the ID follows the item when the list is reordered.
        for (int i = 0; i < playerInventory._heldItems.Count; i++)
        {
            if (_itemData == playerInventory._heldItems[i])
            {
                // Only applies the ListID if the itemName format is compared

                this._dataID = i;

                // Reorder slotNumber method so that it's saved to data and the InventoryUI data changes occur successfully

                for (int j = 0; j < TabMenu._current._itemCell._itemSlots.Length; j++)
                {
                    // Writes the parent slot's index into the held item; while the item is dragged
                    // with no parent, no slot matches and the stored number is kept.
                    if (TabMenu._current._itemCell._itemSlots[j] == this._parentItemSlotUI)
                    {
                        // Save the current slot index in data
                        playerInventory._heldItems[i]._slotNumber = j;
                        break;
                    }
                }

                break;
            }
        }

        // Move itemData relative to the slot location

        this.GetComponent<Image>().raycastTarget = _isHeldByPointer ? false : true;

        // Handle Data regardless of parent ItemSlot

        if (_isHeldByPointer)
        {
            Relocate_ItemDataToPointer();
        }

        else
        {
            // When not held, the icon snaps to its parent slot every frame, so a parent slot must
            // be set.
            _dataEntryTransform.position = _parentItemSlotUI.GetComponent<RectTransform>().position;
        }

        // Hide if it's gear

        if (_scriptableItem._isEquipmentItem)
            _quantityCounter.enabled = false;

        // Handle the quantity counter

        if (_quantityCounter)
        {
            _quantityCounter.text = string.Format("{0}", _itemData._quantity);
        }

        if (_equipIcon)
        {
            _equipIcon.enabled = _itemData._isEquipped;
        }

        // Keyboard and mouse shortcuts are read only while the pointer is over the entry.
        if (_isHighlighted)
        {
            Handle_ItemInput();
        }
    }

    void Relocate_ItemDataToPointer()
    {
        // Moving to the last sibling draws the dragged icon above the other entries.
        this.transform.SetAsLastSibling();
        _dataEntryTransform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        if (TabMenu._current._itemCell._currentHighlightedItemSlot)
        {
            // While dragging, a hovered slot that is empty for this tab becomes the tentative
            // parent; filled slots are skipped.
            if (!TabMenu._current._itemCell._currentHighlightedItemSlot._filledSlotTab[(int)this._itemTypeTab])
            {
                _parentItemSlotUI = TabMenu._current._itemCell._currentHighlightedItemSlot;
            }
        }
    }

    void Handle_ItemInput()
    {
        // Input is ignored unless the player is idle.
        if (Player._mainPlayer._currentPlayerAction != PlayerAction.Idle)
            return;

        if (_parentItemSlotUI)
        {
            // Selecting the slot's Button puts it in the UI selected state while it is hovered.
            _parentItemSlotUI.GetComponent<Button>().Select();
        }

        // While a command request is buffering, no further prompts are sent.
        if (TabMenu._current._itemCell._bufferCommandRequest)
            return;

        // Right-click equips gear or uses consumables; an item flagged as both sends both prompts,
        // and consumables must be ScriptableConsumable assets for the cast.
        if (Input.GetMouseButtonDown(1))
        {
            TabMenu._current._selectedListID = this._dataID;

            if (_scriptableItem._isEquipmentItem)
            {
                TabMenu._current._itemCell.PromptCmd_EquipItem(this._dataID);
            }

            if (_scriptableItem._isConsumableItem)
            {
                ScriptableConsumable consumableData = (ScriptableConsumable)_scriptableItem;
                TabMenu._current._itemCell.PromptCmd_UseItem(consumableData, this._dataID);
            }
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            TabMenu._current._selectedListID = this._dataID;
            // R drops the hovered item, passing 1 where the drag-release drop passes 0.
            TabMenu._current._itemCell.PromptCmd_DropItem(1, this._dataID);
            ToolTipManager._current._itemToolTip.Disable_ToolTip();
            ToolTipManager._current._equipToolTip.Disable_ToolTip();
        }
    }

    void OnDestroy()
    {
        if (!_parentItemSlotUI)
            return;

        // Reset Tab Slots

        this._parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = false;
        this._parentItemSlotUI = null;
    }
}
