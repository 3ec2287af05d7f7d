/*
 * Keeps a player's currency and item inventory authoritative on the server and mirrors it on every
 * client. Commands check and clamp requests to drop currency, drop items, buy items and use items,
 * then edit the synced item list. AddItem depends on Cmd_GetItem having stored the looked-up item
 * in _foundItem just before it runs. Each change to the synced list reaches OnInventoryUpdated,
 * which rebuilds the index-aligned _heldItems and _scriptableItems lists, applies equip changes,
 * updates the owning player's item menu and, on the server, recounts used slots by category. The
 * local player also recopies synced fields into _heldItems every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using System;
using System.Linq;
using UnityEngine.UI;

public partial class PlayerInventory : NetworkBehaviour
{
    Player _player;
    PlayerEquipment _pEquipment;

    [SyncVar] public MaxInventorySlotStruct _maxInventoryStruct;

    /// <summary>
    /// Per-category counts of occupied entries. Only Count_UsedSlots writes them, and only on the
    /// server, so clients just receive them.
    /// </summary>
    [SyncVar] public int _usedEquipmentSlots = 0;
    [SyncVar] public int _usedConsumableItemSlots = 0;
    [SyncVar] public int _usedTradeItemSlots = 0;

    [Header("Inventory Currency Parameters")]
    [SyncVar] public int _currentCurrency = 0;

    [Header("Inventory Local Item Listing ")]
    public List<ItemData> _heldItems = new List<ItemData>();
    public List<ScriptableItem> _scriptableItems = new List<ScriptableItem>(); //Scriptable Objects are used to readjust and set inventory locally
    public readonly SyncList<ItemStruct> _syncInventory = new SyncList<ItemStruct>(); //This is what gets syncrhonized across clients

    //****************\\
    #region /// SERVERSIDE QUERIES \\\\\
    //Add currency value to the held inventory currency amount if less than the maximum allowed
    [ServerCallback]
    public void AddCurrency(int value)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (value > 0)
        {
            // Only the balance before adding is compared with the maximum, so a deposit that
            // starts below it is added in full, and zero or negative values change nothing.
            if (_currentCurrency >= GameManager._current._statLogics._maxCurrency)
            {
                return;

            } else
            {
                _currentCurrency = _currentCurrency + value;
            }
        }
    }

    //Subtract currency value from held inventory currency amount if result is greater than 0
    [ServerCallback]
    public void SubtractCurrency(int value)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (value > 0)
        {
            if (_currentCurrency > 0)
            {
                // The result is floored at zero: holding 30 and subtracting 50 gives -20, which is
                // stored as 0.
                int newValue = _currentCurrency - value;
                if (newValue <= 0)
                {
                    newValue = 0;
                }
                _currentCurrency = newValue;
            } else
            {
                _currentCurrency = 0;
            }
        }
    }
    #endregion

    //****************\\
    #region /// COMMAND QUERIES \\\\\
    //Drop the currency by the stipulated amount into the world
    [Command]
    public void Cmd_DropCurrency(int _amount)
    {
        // An amount above the balance is lowered to it, so holding 40 and dropping 100 drops 40
        // and leaves 0. Zero or negative amounts, or an empty balance, do nothing.
        if (_currentCurrency > 0)
        {
            if (_amount > 0)
            {
                if (_amount > _currentCurrency)
                {
                    _amount = _currentCurrency;
                }
                _currentCurrency = _currentCurrency - _amount;

                // The item data is left empty, and the amount goes in SpawnItemObject's own
                // quantity argument.
                ItemStruct _spawnStruct = new ItemStruct() { };
                GameManager._current.SpawnItemObject(_spawnStruct, null, transform.position, _amount, this.gameObject.scene);
                String _chatString = "Dropped " + _amount + " " + GameManager._current._statLogics._currencyName + ".";
                GetComponent<ChatBehaviour>().Target_GameLogicMessage(_chatString);
            }
        }
    }
    
    //Drop the item by the stipulated amount into the world
    [Command]
    public void Cmd_DropItem(int _index, int _quantity)
    {
        if (_syncInventory.Count > 0)
        {
            if (_heldItems[_index] != null)
            {
                // A quantity of 0 here means the whole stack is dropped. It is chosen for zero or
                // negative requests and for requests that would leave nothing, such as dropping 5
                // or 7 from a stack of 5.
                if (_quantity <= 0)
                {
                    _quantity = 0;
                } else
                {
                    if (_heldItems[_index]._quantity - _quantity <= 0)
                    {
                        _quantity = 0;
                    }
                }

                String _chatString;
                if (_quantity == 0)
                {
                    // The pickup is spawned and the message built before RemoveAt, because after
                    // the removal the index no longer points at this entry.
                    GameManager._current.SpawnItemObject(_syncInventory[_index], null, transform.position, 0, this.gameObject.scene);
                    _chatString = "Dropped " + _syncInventory[_index]._itemName + ". (-" + _syncInventory[_index]._quantity + ")";
                    _syncInventory.RemoveAt(_index);
                } else
                {
                    // Partial drop: a stack of 10 dropping 3 keeps 7 in the slot and spawns a
                    // separate stack of 3, both using the max stack size from the item's
                    // ScriptableItem.
                    int _invAmount = _heldItems[_index]._quantity - _quantity;

                    ItemStruct _invStruct = new ItemStruct() { _itemName = _heldItems[_index]._itemName, _quantity = _invAmount, _maxQuantity = _scriptableItems[_index]._maxStackAmount };
                    // Replacing the element is what sends the change, and every client sees it as
                    // an OP_SET.
                    _syncInventory[_index] = _invStruct;

                    ItemStruct _spawnStruct = new ItemStruct() { _itemName = _syncInventory[_index]._itemName, _quantity = _quantity, _maxQuantity = _scriptableItems[_index]._maxStackAmount };
                    _chatString = "Dropped " + _spawnStruct._itemName + ". (-" + _spawnStruct._quantity + ")";
                    GameManager._current.SpawnItemObject(_spawnStruct, null, transform.position, 0, this.gameObject.scene);
                }
                GetComponent<ChatBehaviour>().Target_GameLogicMessage(_chatString);
            }
        }
    }

    //Gets the specified item via in itemstruct and stipulated quantity provided against a price
    [Command]
    public void Cmd_GetItem(ItemStruct _itemStruct, int _price, bool _equipOnObtain)
    {
        // Zero or negative quantities are shown as 1 in the message, matching what AddItem stores.
        int _interimQuantity = _itemStruct._quantity;
        if (_interimQuantity <= 0)
        {
            _interimQuantity = 1;
        }

        // Negative prices become 0, so they can't raise the balance, and a price of 0 gives the
        // "Got" message instead of "Purchased".
        if (_price <= 0)
        {
            _price = 0;
        }

        if (_currentCurrency >= _price)
        {
            // The lookup is stored in the shared _foundItem field, which AddItem reads and then
            // clears, so AddItem must follow this lookup. If the name isn't found, nothing is
            // charged or added.
            _foundItem = GameManager._current.LocateItem(_itemStruct._itemName);

            if (_foundItem)
            {
                _currentCurrency = _currentCurrency - _price;
                String _chatString;

                if (_price <= 0)
                {
                    _chatString = "Got " + _foundItem._itemName + ". (+" + _interimQuantity + ")";
                } else
                {
                    _chatString = "Purchased " + _foundItem._itemName + " (+" + _interimQuantity + ") for " + _price + " " + GameManager._current._statLogics._currencyName + ".";
                }
                GetComponent<ChatBehaviour>().Target_GameLogicMessage(_chatString);

                AddItem(_itemStruct, _equipOnObtain);
            }

        } else
        {
            GetComponent<ChatBehaviour>().Target_GameLogicMessage("Not enough " + GameManager._current._statLogics._currencyName + ". (REQ: " + _price + ")");
        }
    }

    /// <summary>
    /// Hand-off between Cmd_GetItem and AddItem. It is null whenever no add is pending, because
    /// AddItem clears it on every path that uses it.
    /// </summary>
    ScriptableItem _foundItem; //Passes the ScriptableObject from GameManager for the specific instance

    [ServerCallback]
    void AddItem(ItemStruct _itemStruct, bool _equipOnObtain)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        int _interimQuantity = _itemStruct._quantity;
        if (_interimQuantity <= 0)
        {
            _interimQuantity = 1;
        }

        if (_foundItem)
        {
            if (_foundItem._isEquipmentItem == false)
            {
                ItemStruct _addItemStruct = new ItemStruct() {_itemName = _foundItem._itemName, _quantity = _interimQuantity, _maxQuantity = _foundItem._maxStackAmount }; //This is the raw addInStruct to compare against the local entries
                // A stackable item merges into the first same-named entry with room, and the test
                // allows a sum up to _maxQuantity. With a stack of 8 and a max of 10, adding 2
                // gives 10 in place, while adding 3 (11) finds no room and falls through.
                for (int i = 0; i < _syncInventory.Count; i++)
                {
                    if (_syncInventory[i]._itemName == _addItemStruct._itemName)
                    {
                        if (_syncInventory[i]._quantity + _interimQuantity < _syncInventory[i]._maxQuantity + 1)
                        {
                            ItemStruct _invItemStruct = new ItemStruct() { _itemName = _foundItem._itemName, _quantity = _syncInventory[i]._quantity + _interimQuantity, _maxQuantity = _foundItem._maxStackAmount, _isEquipped = false };
                            _syncInventory[i] = _invItemStruct;

                            _foundItem = null;
                            return;
                        }
                    }
                }
            } else if (_foundItem._isEquipmentItem == true)
            {
                ScriptableEquipment _equipItem = (ScriptableEquipment)_foundItem;
                StatStruct _stats = _itemStruct._statStruct, _min = _equipItem._statArray, _range = _equipItem._statArrayRange; //The stats sent are kept within the item's own rolls
                // Each stat is clamped to [base, base + range]. With base attack 5 and range 3, a
                // sent 10 becomes 8 and a sent 2 becomes 5.
                _stats._attack = Mathf.Clamp(_stats._attack, _min._attack, _min._attack + _range._attack);
                _stats._defense = Mathf.Clamp(_stats._defense, _min._defense, _min._defense + _range._defense);
                _stats._magicAttack = Mathf.Clamp(_stats._magicAttack, _min._magicAttack, _min._magicAttack + _range._magicAttack);
                _stats._rangedAttack = Mathf.Clamp(_stats._rangedAttack, _min._rangedAttack, _min._rangedAttack + _range._rangedAttack);
                // Equipment never stacks: each piece is a new entry with max quantity 1. When
                // _equipOnObtain is set it arrives equipped, which OnInventoryUpdated turns into
                // Apply_EquipItem.
                ItemStruct _addItemStruct = new ItemStruct() { _itemName = _foundItem._itemName, _quantity = _interimQuantity, _maxQuantity = 1, _isEquipped = _equipOnObtain, _statStruct = _stats };
                _syncInventory.Add(_addItemStruct);

                _foundItem = null;
                return;

            }

            // Reached when no stack had room or none existed. A new entry is added with its
            // quantity cut to the max stack, so adding 15 of an item that stacks to 10 stores 10.
            _syncInventory.Add(new ItemStruct() { _itemName = _foundItem._itemName, _quantity = Mathf.Min(_interimQuantity, _foundItem._maxStackAmount), _maxQuantity = _foundItem._maxStackAmount });
            _foundItem = null;
        }
    }
    #endregion

    void Awake()
    {
        _player = GetComponent<Player>();
        _pEquipment = GetComponent<PlayerEquipment>();

    }

    // Start is called before the first frame update
    void Start()
    {
        // The callback is registered, then each existing entry is replayed as an OP_ADD. This
        // builds the local lists for entries already present when this object starts, such as an
        // inventory filled before this client joined.
        _syncInventory.Callback += OnInventoryUpdated;

        for (int i = 0; i < _syncInventory.Count; i++)
        {
            OnInventoryUpdated(SyncList<ItemStruct>.Operation.OP_ADD, i, new ItemStruct(), _syncInventory[i]);
        }
    }

    // Mirrors the synced list into the held items (kept as the same objects, which the equip slots and the item
    // menu's entries hold), equips and unequips as the equip state changes, and keeps the item menu and the used
    // slot counts up to date.
    void OnInventoryUpdated(SyncList<ItemStruct>.Operation _op, int _index, ItemStruct _oldItem, ItemStruct _newItem)
    {
        // The unequip and the menu cell removal run before the lists shrink, so both still see the
        // removed entry at _index.
        if (_op == SyncList<ItemStruct>.Operation.OP_REMOVEAT)
        {
            if (_heldItems[_index]._isEquipped) _pEquipment.Apply_UnEquipItem(_index);
            if (isLocalPlayer) TabMenu._current.Destroy_ItemCells_SingleListData(_index);
            _heldItems.RemoveAt(_index);
            _scriptableItems.RemoveAt(_index);
            Count_UsedSlots();
            return;
        }

        ItemData _itemData = _op == SyncList<ItemStruct>.Operation.OP_ADD ? new ItemData() : _heldItems[_index];
        _itemData._itemName = _newItem._itemName;
        _itemData._statStruct = _newItem._statStruct;
        _itemData._quantity = _newItem._quantity;
        _itemData._maxQuantity = _newItem._maxQuantity;
        _itemData._isAltWeapon = _newItem._isAltWeapon;
        _itemData._slotNumber = _newItem._slotNumber;

        // Each added entry gets its ScriptableItem looked up by name. A menu cell is made only for
        // the owning player and only when that lookup succeeded.
        if (_op == SyncList<ItemStruct>.Operation.OP_ADD)
        {
            _heldItems.Insert(_index, _itemData);
            _scriptableItems.Insert(_index, GameManager._current.LocateItem(_newItem._itemName));
            if (isLocalPlayer && _scriptableItems[_index] != null) TabMenu._current.Create_ItemListData(_index);
        }
        else
        {
            // A set may change the item name, so the ScriptableItem is looked up again.
            _scriptableItems[_index] = GameManager._current.LocateItem(_newItem._itemName);
        }
        Count_UsedSlots();

        // Equip changes are found by comparing the held item's state before and after this update,
        // so only a real transition calls Apply_EquipItem or Apply_UnEquipItem, and only after the
        // lists already hold the entry at _index.
        bool _wasEquipped = _itemData._isEquipped;
        _itemData._isEquipped = _newItem._isEquipped;
        if (_newItem._isEquipped && !_wasEquipped) _pEquipment.Apply_EquipItem(_index);
        if (!_newItem._isEquipped && _wasEquipped) _pEquipment.Apply_UnEquipItem(_index);
    }

    [ServerCallback]
    void Count_UsedSlots()
    {
        // Only the server writes the SyncVar counts, so client-side calls from OnInventoryUpdated
        // end here.
        if (!NetworkServer.active) return;
        int _gear = 0, _consumable = 0, _trade = 0;
        foreach (ScriptableItem _item in _scriptableItems)
        {
            // Entries whose name had no ScriptableItem are not counted. Equipment is checked
            // before consumable, and everything else counts as trade.
            if (!_item) continue;
            if (_item._isEquipmentItem) _gear++;
            else if (_item._isConsumableItem) _consumable++;
            else _trade++;
        }
        _usedEquipmentSlots = _gear;
        _usedConsumableItemSlots = _consumable;
        _usedTradeItemSlots = _trade;
    }

    // Update is called once per frame
    void Update()
    {
        Iterate_InventoryCache();
    }

    [ClientCallback]
    void Iterate_InventoryCache()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        // This runs only when both lists have the same length, so their indexes match. Remote
        // players' copies are left to OnInventoryUpdated.
        if (_heldItems.Count == _syncInventory.Count)
        {
            if (!isLocalPlayer)
            {
                return;
            }

            // Every frame the local player's held items are refreshed in place from the synced
            // list, so the same ItemData objects stay in use.
            for (int i = 0; i < _syncInventory.Count; i++)
            {
                ItemStruct _holderStruct = _syncInventory[i];
                _heldItems[i]._itemName = _holderStruct._itemName;
                _heldItems[i]._quantity = _holderStruct._quantity;
                _heldItems[i]._isEquipped = _holderStruct._isEquipped;
                _heldItems[i]._isAltWeapon = _holderStruct._isAltWeapon;

                _heldItems[i]._statStruct = _holderStruct._statStruct;
            }
        }
    }

    //Uses the item at the index passed through in the inventory
    [Command]
    public void Cmd_UseItem(int _index)
    {
        if (_syncInventory.Count > 0)
        {
            if (_heldItems[_index] != null)
            {
                // Items can be used only while the player is Active and not buffering; other
                // requests are ignored without a message.
                if (_player._currentPlayerCondition == PlayerCondition.Active)
                {
                    if (_player._bufferingStatus == false)
                    {
                        // Each use takes one away: a stack of 3 goes to 2, and a stack of 1 is
                        // removed.
                        int _qty = 1; //Reduce by the amount of time this item is used
                        int _invAmount = _heldItems[_index]._quantity - _qty;

                        // This is an exact type comparison, so only ScriptableConsumableEdible
                        // itself, not a subclass, applies its effect to the player's StatusEntity.
                        // The effect runs before the count changes.
                        if (this._scriptableItems[_index].GetType() == typeof(ScriptableConsumableEdible))
                        {
                            ScriptableConsumableEdible _consumable = (ScriptableConsumableEdible)(_scriptableItems[_index]);
                            _consumable.Use_Consumable(this.GetComponent<StatusEntity>());
                        }

                        if (_invAmount <= 0)
                        {

                            // The removal reaches clients as OP_REMOVEAT, which unequips the item
                            // if needed and drops it from the held lists.
                            _syncInventory.RemoveAt(_index);
                            return;

                        }
                        else
                        {
                            ItemStruct _invStruct = new ItemStruct() { _itemName = _heldItems[_index]._itemName, _quantity = _invAmount, _maxQuantity = _scriptableItems[_index]._maxStackAmount };
                            _syncInventory[_index] = _invStruct;

                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Property setters for two SyncVars. Writing through them instead of the field goes through
    /// Mirror's GeneratedSyncVarSetter with each variable's own dirty bit.
    /// </summary>
    public MaxInventorySlotStruct Network_maxInventoryStruct { get => _maxInventoryStruct; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _maxInventoryStruct, 1uL, null); }
    public int Network_currentCurrency { get => _currentCurrency; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentCurrency, 16uL, null); }
}
