/*
 * Drives the inventory tab of the player menu: each cell update pulls the player's inventory,
 * equipment, combat and dungeon components and refreshes the currency text, tab highlight, weapon
 * highlights and key icons. Tab buttons call Init_InventoryTab, which swaps the visible scroll
 * list and title, and Sort_Items rebuilds slot occupancy for the active tab. Prompt handlers for
 * dropping, using and equipping check shared guards (player present, command buffer, player state)
 * before sending commands to the inventory or equipment components. Each sent command then starts
 * a short command buffer.
 */
using UnityEngine;
using UnityEngine.UI;

/* ---------------------------------------
  CLASS:  ItemMenuCell
  FILE:  ItemMenuCell.cs
--------------------------------------- */
public class ItemMenuCell : TabMenuCell
{
    // Referenced Components...
    private PlayerInventory _pInventory;
    private PlayerEquipment _pEquipment;
    private PlayerDungeoneering _pDungeon;
    private PlayerCombat _pCombat;

    /* ---------------------------------------
    CLASS VARIABLES
    --------------------------------------- */
    // @
    [Header("Equip Cell")] 
    [SerializeField] private EquipMenuCell_EquipSlot[] _equipSlots;
    /// <summary>
    /// The three scroll-list roots; Init_InventoryTab shows one by scaling it to one and hides the
    /// other two by scaling them to zero.
    /// </summary>
    public Transform _itemCell_gearContent, _itemCell_consumableContent, _itemCell_tradeContent;
    // Currency...
    [Header("Item Cell")] 
    [SerializeField] private Text _currencyNameTag = null;
    [SerializeField] private Text _currencyDisplayCounter = null;
    // Drop Quantity...
    [SerializeField] private MenuElement _itemCell_quantityDropPromptElement = null;
    [SerializeField] private InputField _itemCell_quantityDropInputField = null;
    public GameObject _itemCellBackdrop = null;
    // Weapon Highlights
    [SerializeField] private GameObject _mainWeaponHighlight = null;
    [SerializeField] private GameObject _altWeaponHighlight = null;
    // UTILITY (Used for result of Equip Prompt Highlighting)
    private int _reservedEquipID = 0;
    
    // @  INVENTORY TABS
    [Header("Inventory Tabs")] 
    [SerializeField] private Text _tabTitleHeaderText = null;
    [SerializeField] private Button[] _inventoryTabButtons;
    [SerializeField] private GameObject[] _tabButtonHighlights;
    /// <summary>
    /// The numeric values (Gear 0, Consumable 1, Trade 2) are used as indexes into
    /// _tabButtonHighlights, _inventoryTabButtons and each slot's _filledSlotTab, so those arrays
    /// must follow this order.
    /// </summary>
    public enum InventoryTab : int {Gear, Consumable, Trade};
    public InventoryTab _currentTab = InventoryTab.Gear;
    
    // @  DUNGEON KEYS
    [Header("Dungeon Key Slots")] 
    public Image _rubyKeySlot = null;
    public Image _sapphireKeySlot = null;
    public Image _emeraldKeySlot = null;
    
    // @  ITEM SLOTS
    [Header("Item Slots")] 
    [SerializeField] private Transform _slotContainer = null;
    /// <summary>
    /// Assigned in Start from every ItemSlotUI under _slotContainer, inactive ones included;
    /// Sort_Items indexes into it directly.
    /// </summary>
    [HideInInspector] public ItemSlotUI[] _itemSlots;
    public ItemSlotUI _currentHighlightedItemSlot = null;
    
    // INHERITED CELL I/O.......
    public override void Handle_CellUpdate () => Handle_ItemCellData();
    
    // Init...
    private void Start ()
    {
        // Grab all Item Slots...
        _itemSlots = _slotContainer.GetComponentsInChildren<ItemSlotUI>(true);
        
        // Init Tabs...
        for (int i = 0; i < _tabButtonHighlights.Length; i++)
        {
            // _inventoryTabButtons is indexed with the length of _tabButtonHighlights, so it must
            // have at least as many entries.
            _tabButtonHighlights[i].SetActive(false);
            _inventoryTabButtons[i].interactable = true;
        }
        _itemCellBackdrop.SetActive (false);
    }

    /* ---------------------------------------
    FUNCTIONS:  ItemMenuCell Realm/Handling
    --------------------------------------- */
    private void Handle_ItemCellData ()
    {
        // _pEquipment is assigned only here, and Refresh_EquipCells and PromptCmd_EquipItem read
        // it, so this update has to run before either of them.
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
        _pEquipment = _mainPlayer.GetComponent<PlayerEquipment>();
        _pCombat = _mainPlayer.GetComponent<PlayerCombat>();
        _pDungeon = _mainPlayer.GetComponent<PlayerDungeoneering>();
        
        
        // @ Currency Status...
        _currencyNameTag.text = GameManager._current._statLogics._currencyName;
        _currencyDisplayCounter.text = string.Format("{0}", _pInventory._currentCurrency);
        
        
        // @ Inventory Tabs...
        _tabButtonHighlights[(int) _currentTab].SetActive(true);
        // Making the current tab's button non-interactable stops the active tab from being
        // selected again while its highlight is shown.
        _inventoryTabButtons[(int)_currentTab].interactable = false;
        
        // Update the Weapon Highlights...
        _mainWeaponHighlight.SetActive(!_pCombat._isUsingAltWeapon);
        _altWeaponHighlight.SetActive(_pCombat._isUsingAltWeapon);
        
        // Update Contents if needed...
        if (_mainPlayer._bufferingStatus) Init_InventoryTab(0);
        
        // Update Dungeon Keys...
        if (_pDungeon._hasRubyKey) _rubyKeySlot.color = Color.white;
        else _rubyKeySlot.color = Color.clear;
        
        // Color.clear makes a key image fully transparent while it stays active, and white shows
        // the key sprite without a tint.
        if (_pDungeon._hasSapphireKey) _sapphireKeySlot.color = Color.white;
        else _sapphireKeySlot.color = Color.clear;
        
        if (_pDungeon._hasEmeraldKey) _emeraldKeySlot.color = Color.white;
        else _emeraldKeySlot.color = Color.clear;
    }

    /* ---------------------------------------
    FUNCTIONS:  ItemMenuCell Realm/Tabs
    --------------------------------------- */
    // @
    public void Init_InventoryTab (int _value)
    {
        // The int is cast with no range check; a value outside 0 to 2 matches no case below, so
        // only the reset runs and the previous list stays visible.
        _currentTab = (InventoryTab) _value;
        
        // (1)  Reset...
        for (int i = 0; i < _tabButtonHighlights.Length; i++)
        {
            _tabButtonHighlights[i].SetActive(false);
            _inventoryTabButtons[i].interactable = true;
        }
        
        // (2)  Init...
        switch(_currentTab)
        {
            // Lists are hidden by zero scale instead of SetActive(false), so their GameObjects and
            // child entries stay active.
            case InventoryTab.Gear:
                // Hide Irrelevant Scroll Lists...
                _itemCell_gearContent.localScale = Vector3.one;
                _itemCell_consumableContent.localScale = Vector3.zero;
                _itemCell_tradeContent.localScale = Vector3.zero;

                // Adjust Tab Header Title...
                _tabTitleHeaderText.text = "Gear Items";
                break;
            case InventoryTab.Consumable:
                // Hide Irrelevant Scroll Lists...
                _itemCell_gearContent.localScale = Vector3.zero;
                _itemCell_consumableContent.localScale = Vector3.one;
                _itemCell_tradeContent.localScale = Vector3.zero;
                
                // Adjust Tab Header Title...
                _tabTitleHeaderText.text = "Consumable Items";
                break;
            case InventoryTab.Trade:
                // Hide Irrelevant Scroll Lists...
                _itemCell_gearContent.localScale = Vector3.zero;
                _itemCell_consumableContent.localScale = Vector3.zero;
                _itemCell_tradeContent.localScale = Vector3.one;
                
                // Adjust Tab Header Title...
                _tabTitleHeaderText.text = "Trade Items";
                break;        
        }
    }

    /* ---------------------------------------
    FUNCTIONS:  ItemMenuCell Realm/Prompting
    --------------------------------------- */
    // @
    public void PromptEnable_QuantityPrompt (bool _isTrue)
    {
        _itemCell_quantityDropPromptElement.isEnabled = _isTrue;
    }

    // @
    public void PromptCmd_DropItemQuantity_InputField ()
    {
        if (_bufferCommandRequest) return;
        if (!_mainPlayer) return;
        int _num;
        // If parsing fails, TryParse leaves _num at 0, so text such as "abc" sends a currency drop
        // of 0.
        int.TryParse(_itemCell_quantityDropInputField.text, out _num);
        // This input field drops currency, not an item; the prompt is closed afterwards so it does
        // not stay open after the command.
        _pInventory.Cmd_DropCurrency (_num);
        _itemCell_quantityDropPromptElement.isEnabled = false;
        Init_CommandBuffer(.5f);
    }

    // @
    public void PromptCmd_DropItem (int _quantity, int _itemID)
    {
        // Requests during the command buffer are ignored. A negative quantity is clamped to 0
        // rather than rejected, so -5 still sends a drop command with quantity 0.
        if (_bufferCommandRequest) return;
        
        // Security Checks...
        if (_quantity <= 0) _quantity = 0;
        if (!_mainPlayer) return;
        
        // Cmd...
        _pInventory.Cmd_DropItem(_itemID, _quantity);
        Init_CommandBuffer (.5f);
    }

    // @
    public void PromptCmd_UseItem (ScriptableConsumable _scriptConsumable, int _itemID)
    {
        // The checks run in order (player present, player not buffering, no pending command
        // buffer), and failing any one of them returns without an error prompt.
        if (!_mainPlayer) return;
        if (_mainPlayer._bufferingStatus) return;
        if (_bufferCommandRequest) return;
        
        /* ------------
        *   QUARENTINE:  <CONSUMABLE CONSTRAINT CASES>
        / ------------ */
        // EDIBLES
        if (_scriptConsumable.GetType () == typeof (ScriptableConsumableEdible))
        {
            // Only edible consumables go through the checks below; any other consumable type goes
            // straight to Cmd_UseItem.
            var sEdible = (ScriptableConsumableEdible) _scriptConsumable;
            var pStatus = _mainPlayer.GetComponent<StatusEntity>();
            var pStats = _mainPlayer.GetComponent<PlayerStats>();
            // Player Death...
            if (_mainPlayer._currentPlayerCondition == PlayerCondition.Dead)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
                return;
            }
            // Zone Contraints...
            if (_mainPlayer._playerZoneType != ZoneType.Safe && sEdible._useOnlyInTown == true)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Safe Zone Only");
                return;
            }
            // Health / Mana ...
            if (pStatus._currentHealth >= pStats._statStruct._maxHealth && sEdible._healthRecovery > 0
                && sEdible._manaRecovery <= 0)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Full"); 
                return;}
            // A mana-only item is refused when mana is already at maximum; for example, an item
            // restoring 30 mana and 0 health at 100 of 100 mana shows "Full".
            if (pStatus._currentMana >= pStats._statStruct._maxMana && sEdible._manaRecovery > 0
                && sEdible._healthRecovery <= 0) 
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
                return;
            }
            // An item restoring both is refused only when both are full; at full health with 40 of
            // 100 mana it is allowed and goes through.
            if (pStatus._currentHealth >= pStats._statStruct._maxHealth &&
                pStatus._currentMana >= pStats._statStruct._maxMana && 
                sEdible._healthRecovery > 0 &&
                sEdible._manaRecovery > 0) 
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
                return;
            }
        }
        // @  CmdUseItem...
        _pInventory.Cmd_UseItem(_itemID);
        // The half-second buffer sets the _bufferCommandRequest flag checked at the top, so
        // repeated clicks do not send duplicate commands.
        Init_CommandBuffer(.5f);
    }

    /* ---------------------------------------
    FUNCTIONS:  ItemMenuCell Realm/Equipment
    --------------------------------------- */
    // (1)
    public void Refresh_EquipCells ()
    {
        if (!_mainPlayer) return;

        foreach (var equipSlot in _equipSlots)
        {
            // Every icon is turned off first so that a slot with no matching equipped item stays
            // blank after Get_CurrentEquipInfo turns the matched ones back on.
            equipSlot._equipSlot_Icon.enabled = false;
        }
        Get_CurrentEquipInfo();
    }

    // (2)
    private void Get_CurrentEquipInfo ()
    {
        // @
        for (int i = 0; i < _equipSlots.Length; i++)                                                            // Loop through Equip Slots...
        {
            // Slots are paired with equips by tag; if several equips share a tag, the last one
            // with an item sets the slot's sprite.
            for (int j = 0; j < _pEquipment._equips.Length; j++)                                                // Compare each Equip Slot with Player Equipment's countpart 'Equip'...
            {
                if (_pEquipment._equips[j]._equipTag == _equipSlots[i]._equipSlot_tag)                          // When Finding correct pair, check if its data contains a reference to a scriptable equip...
                {
                    // If so, enable Icon...
                    if (_pEquipment._equips[j]._scriptableEquip != null)
                    {
                        _equipSlots[i]._equipSlot_Icon.enabled = true;
                        _equipSlots[i]._equipSlot_Icon.sprite = _pEquipment._equips[j]._scriptableEquip._itemIcon;
                    }
                }
            }
        }
    }

    /* ---------------------------------------
    FUNCTIONS:  ItemMenuCell Realm/Storage
    --------------------------------------- */
    // (1)
    public void Sort_Items ()
    {
        // @
        // Reset Filled Slots...
        for (int i = 0; i < _itemSlots.Length; i++)
        {
            // Only the active tab's fill flag is cleared, so slot occupancy recorded for the other
            // tabs is kept.
            _itemSlots[i]._filledSlotTab[(int) _currentTab] = false;
        }

        // @
        // Sort for Equipped State...
        // Highest Vacancy Tracker...
        var _slotPosition = 23;
        
        // Normal Initial Sorting...
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            // Each entry is cast to ItemListDataEntry, so every list entry must be of that type.
            var entry = (ItemListDataEntry) _listDataEntries[i];
            if (_currentTab == InventoryTab.Gear)
            {
                if (entry._itemData._isEquipped)
                {
                    // On the Gear tab, equipped items fill slots from index 23 downward; three
                    // equipped items take slots 23, 22 and 21. _itemSlots therefore needs at least
                    // 24 entries, and more equipped items than slots would go below index 0.
                    entry._parentItemSlotUI = _itemSlots[_slotPosition];
                    entry._parentItemSlotUI._filledSlotTab[(int)_currentTab] = true;
                    entry._itemData._slotNumber = _slotPosition;
                    _slotPosition--;
                }
            }
        }
        // Then look for unused items and relocate them to empty slots...
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            // This second pass runs after the equipped items' slots are flagged as filled, so
            // those slots are already marked when each remaining entry is relocated.
            var entry = (ItemListDataEntry) _listDataEntries[i];
            
            // Filter out the already sorted...
            if (_currentTab == InventoryTab.Gear && entry._itemData._isEquipped)
            {
            }else if(entry._itemTypeTab == _currentTab)
            {
                // Equipped gear is skipped by the empty branch above; entries of the active tab
                // are detached from their old slot before Relocate_DataEntryToEmptySlot places
                // them.
                entry._parentItemSlotUI = null;
                entry.Relocate_DataEntryToEmptySlot();
            }
        }
    }
    
    // (2)  Attached to check Input System Event when Command Prompt received...
    // => ( See 'ITEM MENU CELL' and 'ITEM Command Prompt Button' in the Inspector.. )
    public void PromptCmd_EquipItem (int _selectedID)
    {
        // Equipping needs an Active, Idle, non-buffering player and no pending command buffer;
        // otherwise the request is dropped silently.
        if (!_mainPlayer) return;
        if (_bufferCommandRequest) return;
        if (_mainPlayer._currentPlayerCondition != PlayerCondition.Active) return;
        if (_mainPlayer._currentPlayerAction != PlayerAction.Idle) return;
        if (_mainPlayer._bufferingStatus) return;
        
        var pInventory = _mainPlayer.GetComponent<PlayerInventory>();
        // _selectedID indexes _heldItems directly, and the command toggles: an unequipped item is
        // equipped and an equipped one is unequipped.
        if (!pInventory._heldItems[_selectedID]._isEquipped)
        {
            _pEquipment.Cmd_EquipItem(_selectedID);
        }
        else
        {
            _pEquipment.Cmd_UnEquipItem(_selectedID);
        }
        Init_CommandBuffer(.30f);
        // The buffer here is shorter than the half second used for drop and use, and the cell's
        // prompt element is closed after sending.
        _menuCellPromptElement.isEnabled = false;
    }
    public void PromptCmd_EquipReservedID ()
    {
        if (!_mainPlayer) return;
        if (_bufferCommandRequest) return;
        
        // The ID comes from the tab menu's current list selection, so a list entry must be
        // selected before this runs.
        _reservedEquipID = TabMenu._current._selectedListID;
        PromptCmd_EquipItem(_reservedEquipID);
    }
}
