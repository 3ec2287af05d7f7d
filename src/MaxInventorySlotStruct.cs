// The number of slots in each inventory tab.
[System.Serializable]
public struct MaxInventorySlotStruct
{
    /// <summary>
    /// Each field is a count of slots in one tab, not a slot index.
    /// </summary>
    public int _maxEquipmentSlots;
    public int _maxConsumableItemSlots;
    public int _maxTradeItemSlots;
}
