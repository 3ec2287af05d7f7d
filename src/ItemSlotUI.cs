/*
 * Marks one inventory grid cell. It keeps an occupied flag for each inventory tab and reports
 * itself to the item cell as the highlighted slot while the pointer is over it. ItemListDataEntry
 * reads and writes both during drags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemSlotUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public bool[] _filledSlotTab;

    void Awake()
    {
        // One flag per InventoryTab value, indexed by the enum's int value; all start false.
        _filledSlotTab = new bool[System.Enum.GetValues(typeof(ItemMenuCell.InventoryTab)).Length];
    }

    // Pointer Methods

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TabMenu._current._itemCell._menuCellPromptElement.isEnabled = false;
        TabMenu._current._itemCell._currentHighlightedItemSlot = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TabMenu._current._itemCell._currentHighlightedItemSlot = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Logic handled in ItemListDataEntry
    }
}
