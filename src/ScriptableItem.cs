/*
 * Shared data for every item type. Its hidden flags are raised by subclasses' Awake and read by
 * other code, such as the drop display choosing mesh or icon.
 */
using UnityEngine;

public abstract class ScriptableItem : ScriptableObject
{
    public Sprite _itemIcon;

    [HideInInspector] public bool _isConsumableItem = false;
    [HideInInspector] public bool _isEquipmentItem = false;
    [HideInInspector] public bool _isArmor = false;

    [Header("General Item Parameters")]
    public string _itemName = "New Item";
    [TextArea] public string _itemDescription = string.Empty;
    public ItemRarity _itemRarity = ItemRarity.Common;

    [Space]
    public int _itemValue_purchase = 50;
    public int _itemValue_sell = 50;
    /// <summary>
    /// Limited to 1–999 in the Inspector.
    /// </summary>
    [Range(1, 999)] public int _maxStackAmount = 1;
}
