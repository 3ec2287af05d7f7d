// An inventory entry or dropped item as synchronized: the item's name, quantity, equip state, slot and rolled stats.
[System.Serializable]
public struct ItemStruct
{
    public string _itemName;
    /// <summary>
    /// Above 1, the dropped item's nametag shows the count as " (xN)".
    /// </summary>
    public int _quantity;
    public int _maxQuantity;
    public bool _isEquipped;
    public bool _isAltWeapon;
    public int _slotNumber;
    public StatStruct _statStruct;
}
