using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/* ######################################################
-----------------------------------------
  CLASS:  EquipMenuCell_EquipSlot
  FILE:  EquipMenuCell.cs
-----------------------------------------
 - Data structure to handle the manipulation of an
  EquipMenuCell's equip slots.
######################################################*/
[System.Serializable]
public class EquipMenuCell_EquipSlot
{
    public int _equipSlot_ID;
    public string _equipSlot_tag = string.Empty;
    public Image _equipSlot_Icon = null;
    public Button _equipSlot_Button = null;
}

/* ---------------------------------------
  CLASS:  EquipMenuCell
  FILE:  EquipMenuCell.cs
--------------------------------------- */

public class EquipMenuCell : TabMenuCell
{
    // Referenced Components...
    private PlayerInventory _pInventory;
    private PlayerEquipment _pEquipment;
    private PlayerStats _pStats;
    private enum EquipListFilter : byte {All, Weapon, Shield, Helm, Chest, Legs, Cape, Ring, };
    [Header("Equip Cell")] 
    [SerializeField] private EquipMenuCell_EquipSlot[] _equipSlots;
    [Header("Weapon Slot Display")] 
    [SerializeField] private MenuElement _weaponSlotDisplay = null;
    [SerializeField] private MenuElement _altWeaponSlotDisplay = null;
    [Header("Equip Menu Filters")] 
    [SerializeField] private Button[] _equipFilterButtons;
    [SerializeField] private EquipListFilter _currentEquipListFilter = EquipListFilter.All;
    // INHERITED CELL I/O.......
    public override void Handle_CellUpdate () => Handle_EquipCellData();

    /* ---------------------------------------
    FUNCTIONS:  EquipMenuCell Realm/Handling
    --------------------------------------- */
    // (1)
    private void Handle_EquipCellData ()
    {
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
        _pEquipment = _mainPlayer.GetComponent<PlayerEquipment>();
        _pStats = _mainPlayer.GetComponent<PlayerStats>();
        
        // Initialize Filtering for the 'List' Data of this Equip Menu Cell...
        Handle_ContentListFiltering();
        
        // Weapon Slot Display Update...
        Handle_WeaponSlotDisplay();
    }

    // (2)
    private void Handle_WeaponSlotDisplay ()
    {
        if (!_mainPlayer) return;
        var pCombat = _mainPlayer.GetComponent<PlayerCombat>();
        _weaponSlotDisplay.isEnabled = !pCombat._isUsingAltWeapon;
        _altWeaponSlotDisplay.isEnabled = pCombat._isUsingAltWeapon;
    }
    
    // UTILITY
    public void Set_EquipListFilter (int _index) => _currentEquipListFilter = (EquipListFilter) _index;
    private int _reservedEquipID = 0;

    /* ---------------------------------------
    FUNCTIONS:  EquipMenuCell Realm/Filtering
    --------------------------------------- */
    // (1)
    private void Handle_ContentListFiltering ()
    {
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            Handle_EquipContentFilter(_listDataEntries[i]);
        }
    }

    // (2)
    private void Handle_EquipContentFilter (ListDataEntry _listData)
    {
        var _listData_itemEntry = (ItemListDataEntry) _listData;
        switch (_currentEquipListFilter)
        {
            case EquipListFilter.All:
                _listData.gameObject.SetActive (true);
                break;
            case EquipListFilter.Weapon:
                // OFF:  Non-Weapons
                if (_listData_itemEntry._scriptableItem._isArmor) _listData.gameObject.SetActive(false);
                if (_listData_itemEntry._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive (false);
                
                // ON:  Weapons
                // Enable Only For...
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(true);
                } 
                break;
            case EquipListFilter.Shield:
                // OFF:  Non-Shields
                if (_listData_itemEntry._scriptableItem._isArmor) _listData.gameObject.SetActive(false);
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableWeapon)) _listData.gameObject.SetActive(false);
                
                // ON:  Shields
                // Enable Only For...
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableShield))
                {
                    _listData.gameObject.SetActive(true);
                }
                break;
            case EquipListFilter.Helm:
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableWeapon)) _listData.gameObject.SetActive (false);
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableShield)) _listData.gameObject.SetActive(false);
                
                // Enable Only For...
                if (_listData_itemEntry._scriptableItem._isArmor)
                {
                    var sArmor = (ScriptableArmor) _listData_itemEntry._scriptableItem;
                    if (sArmor.GetType() == typeof (ScriptableHelm)) _listData.gameObject.SetActive(true);
                    else _listData.gameObject.SetActive(false);
                }
                break;
            case EquipListFilter.Chest:
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableWeapon)) _listData.gameObject.SetActive (false);
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableShield)) _listData.gameObject.SetActive(false);
                
                // Enable Only For...
                if (_listData_itemEntry._scriptableItem._isArmor)
                {
                    var sArmor = (ScriptableArmor) _listData_itemEntry._scriptableItem;
                    if (sArmor.GetType() == typeof (ScriptableChestpiece)) _listData.gameObject.SetActive(true);
                    else _listData.gameObject.SetActive(false);
                }
                break;
            case EquipListFilter.Legs:
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableWeapon)) _listData.gameObject.SetActive (false);
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableShield)) _listData.gameObject.SetActive(false);
                
                // Enable Only For...
                if (_listData_itemEntry._scriptableItem._isArmor)
                {
                    var sArmor = (ScriptableArmor) _listData_itemEntry._scriptableItem;
                    if (sArmor.GetType() == typeof (ScriptableLeggings)) _listData.gameObject.SetActive(true);
                    else _listData.gameObject.SetActive(false);
                }
                break;
            case EquipListFilter.Cape:
                _listData.gameObject.SetActive(_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableCape));
                break;
            case EquipListFilter.Ring:
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableWeapon)) _listData.gameObject.SetActive (false);
                if (_listData_itemEntry._scriptableItem.GetType () == typeof (ScriptableShield)) _listData.gameObject.SetActive(false);
                
                // Enable Only For...
                if (_listData_itemEntry._scriptableItem is ScriptableArmor)
                {
                    var sRing = (ScriptableArmor) _listData_itemEntry._scriptableItem;
                    if (sRing.GetType() == typeof (ScriptableRing)) _listData.gameObject.SetActive(true);
                    else _listData.gameObject.SetActive(false);
                }
                break;
        }   
    }

    /* ---------------------------------------
    FUNCTIONS:  EquipMenuCell Realm/Equipment
    --------------------------------------- */
    // (1)
    public void Refresh_EquipCells ()
    {
        if (!_mainPlayer) return;
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();

        foreach (var equipSlot in _equipSlots)
        {
            if (equipSlot != null) equipSlot._equipSlot_Icon.enabled = false;
        }
        Get_CurrentEquipInfo();
    }

    // (2)
    private void Get_CurrentEquipInfo ()
    {
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if (_pInventory._heldItems[i]._isEquipped)
            {
                foreach (var equip in _pEquipment._equips)                     // Get all EquipData from Equipment Component...
                {
                    if (equip._heldItem == _pInventory._heldItems[i])         // Check if any of Equip Data's HeldItem is reference to EquippedHeldItem / HeldItem Reference...
                    {                                                       // If so, remap its ID in the _equipSlots array...
                        for (int j = 0; j < _equipSlots.Length; j++)
                        {
                            if (equip._equipTag == _equipSlots[j]._equipSlot_tag)
                            {
                                _equipSlots[j]._equipSlot_ID = i;
                                
                                // EquipSlot GFX Replacement...
                                if (equip._scriptableEquip._itemIcon != null)
                                {
                                    _equipSlots[j]._equipSlot_Icon.enabled = true;
                                    _equipSlots[j]._equipSlot_Icon.sprite = equip._scriptableEquip._itemIcon;
                                }
                            }
                        }
                    }
                } 
            }
        }
    }
}
