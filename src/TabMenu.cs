/*
 * Singleton in-game menu that hosts the tab cells in _menuCells. Until a main player exists, it
 * keeps itself hidden and empties every cell. After that, each frame it toggles the menu with the
 * stat-menu key, forces it shut while the player is buffering or not active, and shows only the
 * selected cell. The previous and next buttons step a clamped selection index. The item-entry
 * methods build or remove inventory rows in the item cell, refreshing its equip cells and current
 * tab each time.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class TabMenu : MonoBehaviour
{
    #region Variables

    private Player _mainPlayer = null;
    private PlayerInventory _pInventory = null;

    [Header("In-Game Menu UI Parameters")]
    [SerializeField] private MenuElement _dollyElement = null;
    [SerializeField] private CanvasGroup _baseCanvasGroup = null;
    /// <summary>
    /// Follows the dolly element's enabled state; the stats cell reads it to cancel pending
    /// attribute points when the menu closes.
    /// </summary>
    public bool _isOpen = false;

    [Header("Cells")]
    [SerializeField] private TabMenuCell[] _menuCells = new TabMenuCell[4];
    [SerializeField] private Button _button_previousCell; 
    [SerializeField] private Button _button_nextCell;

    [HideInInspector] public StatsMenuCell _statsCell;
    [HideInInspector] public SkillsMenuCell _skillsCell;
    [HideInInspector] public ItemMenuCell _itemCell;

    private int _currentCellSelection = 0;
    /// <summary>
    /// The setter clamps rather than wraps: with four cells, 5 becomes 3 and -1 becomes 0. It also
    /// disables the item cell's prompt, so _itemCell must already be cached by Start.
    /// </summary>
    public int _CurrentCellSelection
    {
        get { return _currentCellSelection; }
        set
        {
            _itemCell._menuCellPromptElement.isEnabled = false;
            if (value < 0) { value = 0; }
            if (value > _menuCells.Length - 1) { value = _menuCells.Length - 1; }
            _currentCellSelection = value;
        }
    }
    public int _selectedListID = 0;

    [Header("Prompt Window")]
    [SerializeField] private Vector3 _adjustedMousePosPromptSpawn = Vector3.zero;
    [SerializeField] private float _promptSpawnEdgeDetection = 0.938f;

    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc = null;
    [SerializeField] private AudioClip _openTabMenu;
    [SerializeField] private AudioClip _closeTabMenu;

    #endregion

    public static TabMenu _current { get; private set; }
    void Awake()
    {
        // The first instance becomes _current; any later instance destroys its own GameObject.
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        Cache_MenuCellTypes();
    }

    /// <summary>
    /// Matches exact runtime types, so a subclass of these cell types is not cached, and if two
    /// cells share a type the later one wins.
    /// </summary>
    private void Cache_MenuCellTypes()
    {
        // Cache cell types for easy reference
        for (int i = 0; i < _menuCells.Length; i++)
        {
            if (_menuCells[i].GetType() == typeof(StatsMenuCell))
            {
                _statsCell = (StatsMenuCell)_menuCells[i];
            }
            if (_menuCells[i].GetType() == typeof(SkillsMenuCell))
            {
                _skillsCell = (SkillsMenuCell)_menuCells[i];
            }
            if (_menuCells[i].GetType() == typeof(ItemMenuCell))
            {
                _itemCell = (ItemMenuCell)_menuCells[i];
            }
        }
    }

    void Update()
    {
        // First check and cache MainPlayer if exists, required for all Cell tabs as well
        if (_mainPlayer == false)
        {
            // Until a main player is cached, menu control is skipped and the locate step re-hides
            // everything each frame.
            Handle_LocateMainPlayer();
            return;
        }
        Handle_TabMenuControl();
    }

    void Handle_LocateMainPlayer()
    {
        // First check if LocalPlayer exists and halt all
        _baseCanvasGroup.alpha = 0;
        _dollyElement.isEnabled = false;
        _isOpen = false;
        // Every cell is disabled and has its rows destroyed, so no rows survive while no player is
        // present.
        for (int i = 0; i < _menuCells.Length; i++)
        {
            _menuCells[i]._menuCellElement.isEnabled = false;
            _menuCells[i].Clear_ListData();
        }

        // MainPlayer localized, reactivate
        if (Player._mainPlayer != false)
        {
            _mainPlayer = Player._mainPlayer;
            _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
            _baseCanvasGroup.alpha = 1;
            // Selection returns to the first cell whenever a player is found.
            _CurrentCellSelection = 0;
        }
    }

    void Handle_TabMenuControl()
    {
        // Menu sounds are muted while the player is buffering.
        _aSrc.enabled = !_mainPlayer._bufferingStatus;

        if (_mainPlayer._bufferingStatus == true || _mainPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            _isOpen = false;
            _dollyElement.isEnabled = false;
            return;
        }
        else
        {
            // _isOpen is copied before the key toggle below, so a toggle only shows up in _isOpen
            // on the next frame.
            _isOpen = _dollyElement.isEnabled;
        }

        if (Input.GetKeyDown(InputControlManager.current.statMenu))
        {
            if (_dollyElement.isEnabled == true)
            {
                _dollyElement.isEnabled = false;
                _aSrc.PlayOneShot(_closeTabMenu, 0.750f);

                ToolTipManager._current.Disable_AllTooltips();
            }
            else
            {
                _aSrc.PlayOneShot(_openTabMenu, 0.750f);
                _dollyElement.isEnabled = true;
            }
        }

        Handle_CellMemberNavigation();

        // The selected cell is enabled first, then every other cell is disabled, so only the
        // selected cell's element stays on.
        _menuCells[_currentCellSelection]._menuCellElement.isEnabled = true;
        for (int k = 0; k < _menuCells.Length; k++)
        {
            if (k == _currentCellSelection) { continue; }
            if (_menuCells[k]._menuCellElement.isEnabled == true)
            {
                _menuCells[k]._menuCellElement.isEnabled = false;
            }
        }
        
    }

    void Handle_CellMemberNavigation()
    {
        // Previous and next buttons are hidden at the ends of the list, and each visible one is
        // labelled with the neighbouring cell's tag.
        if (_currentCellSelection <= 0)
        {
            _button_previousCell.gameObject.SetActive(false);
        }
        else { _button_previousCell.gameObject.SetActive(true); }

        if (_currentCellSelection >= _menuCells.Length - 1)
        {
            _button_nextCell.gameObject.SetActive(false);
        }
        else { _button_nextCell.gameObject.SetActive(true); }

        if (_currentCellSelection > 0)
        {
            _button_previousCell.GetComponentInChildren<Text>().text = _menuCells[_currentCellSelection - 1]._menuCell_tag != null ? _menuCells[_currentCellSelection - 1]._menuCell_tag : "";
        }
        if (_currentCellSelection < _menuCells.Length - 1)
        {
            _button_nextCell.GetComponentInChildren<Text>().text = _menuCells[_currentCellSelection + 1]._menuCell_tag != null ? _menuCells[_currentCellSelection + 1]._menuCell_tag : "";
        }
    }
    public void SelectNextCell()
    {
        _aSrc.PlayOneShot(_closeTabMenu, 0.550f);
        _CurrentCellSelection++;
    }
    public void SelectPreviousCell()
    {
        _aSrc.PlayOneShot(_closeTabMenu, 0.550f);
        _CurrentCellSelection--;
    }

    #region Reference Item Data Entry Methods

    public void Create_AllItemListDataEntries()
    {
        // Only inventory slots whose scriptable item is set get a row; _scriptableItems is read
        // with the same index as _heldItems.
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if (_pInventory._scriptableItems[i] != null)
            {
                Create_ItemListData(i);
            }
        }
        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    public void Create_ItemListData(int _id)
    {
        ScriptableItem sItem = _pInventory._scriptableItems[_id];

        TabMenuCell dataCell = _itemCell;
        GameObject dataInst = Instantiate(dataCell._listDataObject_prefab);
        ItemListDataEntry listData = dataInst.GetComponent<ItemListDataEntry>();
        listData._itemData = _pInventory._heldItems[_id];
        listData._scriptableItem = sItem;
        dataCell._listDataEntries.Add(listData);
        listData.Apply_ItemDataInfo();

        // Set parent to respective ScrollRect
        if (listData._scriptableItem._isEquipmentItem == true)
        {
            dataInst.transform.SetParent(_itemCell._itemCell_gearContent);
        }
        // The consumable check runs after the equipment one, so an item flagged as both ends up
        // under consumable content; items with neither flag go to trade content.
        if (listData._scriptableItem._isConsumableItem == true)
        {
            dataInst.transform.SetParent(_itemCell._itemCell_consumableContent);
        }
        if (listData._scriptableItem._isConsumableItem == false && listData._scriptableItem._isEquipmentItem == false)
        {
            dataInst.transform.SetParent(_itemCell._itemCell_tradeContent);
        }

        // Position and scale are reset after parenting to the chosen content.
        dataInst.transform.position = Vector2.zero;
        dataInst.transform.localScale = Vector2.one;
        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    /// <summary>
    /// Removes item rows whose _dataID matches the given id, then refreshes the item cell's equip
    /// cells and current tab.
    /// </summary>
    public void Destroy_ItemCells_SingleListData(int _id)
    {
        for (int i = 0; i < _itemCell._listDataEntries.Count; i++)
        {
            if (_itemCell._listDataEntries[i]._dataID == _id)
            {
                Destroy(_itemCell._listDataEntries[i].gameObject);
                _itemCell._listDataEntries.RemoveAt(i);
            }
        }
        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    #endregion
}
