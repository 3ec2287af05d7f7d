/*
 * Equips and unequips inventory items in two steps. A client sends a command with an inventory
 * index. The server checks it and rewrites that synced inventory entry with its equipped flag set
 * or cleared. The Apply methods then move the item into or out of the slot whose tag matches its
 * kind, add or remove armor and weapon display, recompute stats on the server and refresh the
 * owning client's equip cells. The held and scriptable item lists are the PlayerInventory's own
 * list objects, so one index means the same item in both lists and in the synced inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// One equipment slot, identified by an exact _equipTag string such as "Helm", "Weapon" or "Alt
/// Weapon"; both references are null while the slot is empty.
/// </summary>
[System.Serializable]
public class EquipData
{
    public ScriptableEquipment _scriptableEquip = null;
    public ItemData _heldItem = null;
    public string _equipTag = string.Empty;
}

public class PlayerEquipment : NetworkBehaviour
{
    #region Components
    private Player _player;
    private PlayerInventory _pInventory;
    private PlayerStats _pStats;
    private PlayerVisual _pVisual;
    private PlayerCombat _pCombat;
    private ChatBehaviour _cBehaviour;
    #endregion
    #region Equipment Slots
    [Header("Player Equipment")]
    public EquipData[] _equips;
    /// <summary>
    /// Slot picked by Apply_EquipItem, kept as a field so Try_UnEquipPrevious can see which slot is
    /// about to be overwritten.
    /// </summary>
    private EquipData _setEquipSlot = null;
    #endregion
    #region Inventory References
    private List<ScriptableItem> _scriptableItems;
    private List<ItemData> _heldItems;
    #endregion

    void Awake()
    {
        _player = GetComponent<Player>();
        _pInventory = GetComponent<PlayerInventory>();
        _pStats = GetComponent<PlayerStats>();
        _pVisual = GetComponent<PlayerVisual>();
        _pCombat = GetComponent<PlayerCombat>();
        _cBehaviour = GetComponent<ChatBehaviour>();

        // Assigns the inventory's list references rather than copying them, so later changes to
        // their contents show up here.
        _heldItems = _pInventory._heldItems;
        _scriptableItems = _pInventory._scriptableItems;
    }

    #region Remote Calls
    /// <summary>
    /// Runs on the server at the owning client's request; only the index is sent, and the server
    /// repeats every check.
    /// </summary>
    [Command]
    public void Cmd_EquipItem(int _index)
    {
        Init_EquipItem(_index);
    }
    [Command]
    public void Cmd_UnEquipItem(int _index)
    {
        Init_UnEquipItem(_index);
    }
    #endregion

    #region Equipment Logic
    [ServerCallback]
    public void Init_EquipItem(int _index)
    {
        if(_pInventory._syncInventory.Count <= 0) return;
        // The index must fit all three lists; an index past any of them is ignored without a
        // message.
        if(_index < 0 || _index >= _pInventory._syncInventory.Count || _index >= _heldItems.Count || _index >= _scriptableItems.Count) return;
        if(_heldItems[_index] == null) {return;}

        // Items that are not ScriptableEquipment fail the as-cast and are ignored.
        ScriptableEquipment _inventoryItem = _scriptableItems[_index] as ScriptableEquipment;
        if(_inventoryItem == null) return;

        // For example, an item requiring level 10 is refused at level 9 but accepted at level 10.
        if(_inventoryItem._levelRequirement > _pStats._currentLevel)
        {
            _cBehaviour.Target_GameLogicMessage($"Cannot equip, not high enough level. (REQ LVL: {_inventoryItem._levelRequirement})");
            return;
        }

        // Only an item whose exact type is ScriptableWeapon, and only while the player is in
        // alt-weapon mode, is marked alt; Apply_EquipItem later reads that flag to choose the Alt
        // Weapon slot over the Weapon slot.
        bool _isAlt = _pCombat._isUsingAltWeapon == true && _inventoryItem.GetType() == typeof(ScriptableWeapon);
        // Select Item Data
        ItemStruct _newData = new ItemStruct()
        {
            _itemName = _heldItems[_index]._itemName,
            _quantity = 1,
            _maxQuantity = 1,
            _isEquipped = true,
            _isAltWeapon = _isAlt,
            _slotNumber = _heldItems[_index]._slotNumber,
            _statStruct = _heldItems[_index]._statStruct
        };

        // Apply Item Data
        _pInventory._syncInventory[_index] = _newData;
    }
    /// <summary>
    /// Writes a new entry with the equipped and alt flags cleared and quantity reset to 1; unlike
    /// equipping it needs no ScriptableEquipment.
    /// </summary>
    [ServerCallback]
    public void Init_UnEquipItem(int _index)
    {
        if(_pInventory._syncInventory.Count <= 0) return;
        if(_index < 0 || _index >= _pInventory._syncInventory.Count || _index >= _heldItems.Count) return;
        if(_heldItems[_index] == null) {return;}

        ItemStruct _newData = new ItemStruct()
        {
            _itemName = _heldItems[_index]._itemName,
            _quantity = 1,
            _maxQuantity = 1,
            _isEquipped = false,
            _isAltWeapon = false,
            _slotNumber = _heldItems[_index]._slotNumber,
            _statStruct = _heldItems[_index]._statStruct
        };

        _pInventory._syncInventory[_index] = _newData;
    }

    /// <summary>
    /// Finds the slot whose held item is the same object as this inventory entry. It empties only
    /// the first match, and nothing changes if no slot holds it.
    /// </summary>
    public void Apply_UnEquipItem(int _index)
    {
        if(_heldItems[_index] == null) {return;}

        bool _checkIfLocalPlayer = hasAuthority && isLocalPlayer;

        for(int i = 0; i < _equips.Length; i++)
        {
            if(_equips[i] == null) continue;

            if(_equips[i]._heldItem == _heldItems[_index])
            {
                if(isServer)
                {
                    _cBehaviour.Target_GameLogicMessage($"Removed {_equips[i]._heldItem._itemName}.");
                }

                if(_equips[i]._scriptableEquip._isArmor)
                {
                    ScriptableArmor _removedArmor = (ScriptableArmor)_equips[i]._scriptableEquip;

                    if(_pVisual._playerRaceModel)
                    {
                        _pVisual._raceModelED.Remove_ArmorDisplay(_removedArmor);
                    }
                }
                else
                {
                    // Weapon display is removed only for the slot currently in use: the alt slot
                    // in alt mode, the main slot otherwise. Emptying the unused weapon slot leaves
                    // the display as it is.
                    if(_equips[i]._equipTag == "Alt Weapon" && _pCombat._isUsingAltWeapon == true)
                    {
                        ScriptableWeapon _removedWeapon = (ScriptableWeapon)_equips[i]._scriptableEquip;

                        if(_removedWeapon != null)
                        {
                            if(_pVisual._playerRaceModel)
                            {
                                _pVisual._raceModelED.Remove_WeaponDisplay();
                            }
                        }
                    }
                    if(_equips[i]._equipTag == "Weapon" && _pCombat._isUsingAltWeapon == false)
                    {
                        ScriptableWeapon _removedWeapon = (ScriptableWeapon)_equips[i]._scriptableEquip;

                        if(_removedWeapon != null)
                        {
                            if(_pVisual._playerRaceModel)
                            {
                                _pVisual._raceModelED.Remove_WeaponDisplay();
                            }
                        }
                    }
                }

                // The held item's own flags are cleared too, so that object reads as unequipped
                // wherever it is referenced.
                _equips[i]._scriptableEquip = null;
                _equips[i]._heldItem._isEquipped = false;
                _equips[i]._heldItem._isAltWeapon = false;
                _equips[i]._heldItem = null;
                break;
            }
        }

        // Stats are recomputed on the server even when no slot matched.
        if(isServer)
        {
            _pStats.Apply_StatCalculations();
        }
        if(_checkIfLocalPlayer)
        {
            TabMenu._current._itemCell.Refresh_EquipCells();
        }
    }
    /// <summary>
    /// Chooses the slot for the item's kind, asks to unequip whatever that slot held, stores the
    /// new equipment there and then links the held item.
    /// </summary>
    public void Apply_EquipItem(int _index)
    {
        if(_heldItems[_index] == null) {return;}

        bool _checkIfLocalPlayer = hasAuthority && isLocalPlayer;
        // Reset so a slot chosen by an earlier call is not reused.
        _setEquipSlot = null;

        EquipData _helmSlot = null;
        EquipData _chestSlot = null;
        EquipData _legSlot = null;
        EquipData _capeSlot = null;
        EquipData _ringSlot = null;
        EquipData _weaponSlot = null;
        EquipData _altWeaponSlot = null;
        EquipData _shieldSlot = null;

        // Slots are found by tag; if two share a tag, the later one in the array wins.
        for(int i = 0; i < _equips.Length; i++)
        {
            if(_equips[i]._equipTag == "Helm")
            {
                _helmSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Chest")
            {
                _chestSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Leggings")
            {
                _legSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Cape")
            {
                _capeSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Ring")
            {
                _ringSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Weapon")
            {
                _weaponSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Alt Weapon")
            {
                _altWeaponSlot = _equips[i];
            }
            if(_equips[i]._equipTag == "Shield")
            {
                _shieldSlot = _equips[i];
            }
        }

        // These are exact type comparisons, so a subclass of ScriptableWeapon or ScriptableShield
        // does not match them.
        if(_scriptableItems[_index].GetType() == typeof(ScriptableWeapon))
        {
            ScriptableWeapon _newWeapon = (ScriptableWeapon)_scriptableItems[_index];

            if(_heldItems[_index]._isAltWeapon)
            {
                _setEquipSlot = _altWeaponSlot;
            }
            else
            {
                _setEquipSlot = _weaponSlot;
            }

            // Must run before the slot is overwritten, because it compares the slot's current held
            // item with the inventory.
            Try_UnEquipPrevious(_index);

            _setEquipSlot._scriptableEquip = _newWeapon;
        }
        if(_scriptableItems[_index].GetType() == typeof(ScriptableShield))
        {
            ScriptableShield _newShield = (ScriptableShield)_scriptableItems[_index];

            _setEquipSlot = _shieldSlot;

            Try_UnEquipPrevious(_index);

            _setEquipSlot._scriptableEquip = _newShield;
        }

        // Armor is chosen by its _isArmor flag and then sorted into a slot by exact armor type.
        if(_scriptableItems[_index]._isArmor)
        {
            ScriptableArmor _newArmor = (ScriptableArmor)_scriptableItems[_index];

            if(_newArmor.GetType() == typeof(ScriptableHelm))
            {
                _setEquipSlot = _helmSlot;
            }
            if(_newArmor.GetType() == typeof(ScriptableChestpiece))
            {
                _setEquipSlot = _chestSlot;
            }
            if(_newArmor.GetType() == typeof(ScriptableLeggings))
            {
                _setEquipSlot = _legSlot;
            }
            if(_newArmor.GetType() == typeof(ScriptableCape))
            {
                _setEquipSlot = _capeSlot;
            }
            if(_newArmor.GetType() == typeof(ScriptableRing))
            {
                _setEquipSlot = _ringSlot;
            }

            Try_UnEquipPrevious(_index);

            _setEquipSlot._scriptableEquip = _newArmor;

            if(_pVisual._playerRaceModel)
            {
                _pVisual._raceModelED.Apply_ArmorDisplay(_newArmor);
            }
        }

        _setEquipSlot._heldItem = _heldItems[_index];

        if(isServer)
        {
            // The equip message is not sent while _bufferingStatus is true; stats are still
            // recomputed.
            if(_player._bufferingStatus == false)
            {
                _cBehaviour.Target_GameLogicMessage($"Equipped {_setEquipSlot._heldItem._itemName}.");
            }

            _pStats.Apply_StatCalculations();
        }
        if(_checkIfLocalPlayer)
        {
            TabMenu._current._itemCell.Refresh_EquipCells();
        }
    }

    /// <summary>
    /// Only on the owning client, sends an unequip command for each inventory index whose item is
    /// the one the target slot holds. For example, if the slot holds the item at index 3 and index
    /// 5 is being equipped, it sends Cmd_UnEquipItem(3).
    /// </summary>
    private void Try_UnEquipPrevious(int _index)
    {
        if(_pInventory._syncInventory.Count <= 0) return;
        bool _checkIfLocalPlayer = hasAuthority && isLocalPlayer;

        if(!_checkIfLocalPlayer) return;
        if(_heldItems.Count <= 0) return;
        if(_setEquipSlot == null) return;

        for(int p = 0; p < _heldItems.Count; p++)
        {
            if(_setEquipSlot._heldItem != null && _setEquipSlot._heldItem == _heldItems[p])
            {
                Cmd_UnEquipItem(p);
            }
        }
    }
    #endregion
}
