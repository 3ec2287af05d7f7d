/*
 * Routes the function keys F1 to F5 to the five quick item slots, each key to the slot at the same
 * index, and fills the slots' item names from the saved character profile shortly after start.
 */
using UnityEngine;

public class QuickItemActionBarGUI : MonoBehaviour
{
    public static QuickItemActionBarGUI _current;
    public QuickItemSlot[] _quickItemSlots = new QuickItemSlot[5];

    void Awake()
    {
        _current = this;
    }

    void Start()
    {
        // Invoke looks the method up by its string name, so renaming Load_SavedQuickSlotItems
        // would silently skip loading.
        Invoke("Load_SavedQuickSlotItems", 0.65f);        //Wait for Prfile Data to Instantiate
    }

    void Update()
    {
        //Ensure Player is Alive Before Accepting Input

        if (Player._mainPlayer == false)
        {
            return;
        }

        // Keys are ignored unless the player exists, is Active and is not buffering, the same
        // checks that Use_QuickSlotItem repeats.
        if (Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }

        //Setup Conidtions for Input

        if (Player._mainPlayer._bufferingStatus == true)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.F1) == true)
        {
            _quickItemSlots[0].Use_QuickSlotItem();
        }

        if (Input.GetKeyDown(KeyCode.F2) == true)
        {
            _quickItemSlots[1].Use_QuickSlotItem();
        }

        if (Input.GetKeyDown(KeyCode.F3) == true)
        {
            _quickItemSlots[2].Use_QuickSlotItem();
        }

        if (Input.GetKeyDown(KeyCode.F4) == true)
        {
            _quickItemSlots[3].Use_QuickSlotItem();
        }

        if (Input.GetKeyDown(KeyCode.F5) == true)
        {
            _quickItemSlots[4].Use_QuickSlotItem();
        }
    }

    public void Load_SavedQuickSlotItems()
    {
        // Slot i takes profile entry i, so the profile array needs at least as many entries as
        // there are slots.
        for (int i = 0; i < _quickItemSlots.Length; i++)
        {
            _quickItemSlots[i]._setItemName = ProfileDataManager._current._characterFile._quickItemSlotProfile[i];
        }
    }
}
