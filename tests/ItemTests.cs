// Items (issue 8): pick up, drop, use, equip, the item menu with its slots, quick slots and tooltips, drop
// tables, then the inventory rules (stacking, full inventory, equip requirements, stat changes).
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ItemTests
{
    static Player Solo(string dataPath = null)
    {
        TestGame.Start(dataPath);
        if (dataPath == null) TestGame.CreateCharacter(0, "Holder");
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)TestGame.FreePort();
        Player player = TestGame.EnterGame(0);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active && Entries.Count == 4, 5));
        TestGame.Frames(2);
        if (dataPath == null) Menu(true);
        return player;
    }

    static PlayerInventory Inventory => Player._mainPlayer.GetComponent<PlayerInventory>();
    static ItemData Held(string name) => Inventory._heldItems.FirstOrDefault(i => i._itemName == name);
    static System.Collections.Generic.List<ItemListDataEntry> Entries => TabMenu._current._itemCell._listDataEntries.Cast<ItemListDataEntry>().ToList();
    static ItemListDataEntry Entry(string name, bool equipped = false) => Entries.OrderBy(e => e._itemData._isEquipped != equipped).First(e => e._itemData._itemName == name);
    static EquipData Slot(string tag) => Player._mainPlayer.GetComponent<PlayerEquipment>()._equips.First(e => e._equipTag == tag);
    static string LastMessage => Player._mainPlayer.GetComponent<ChatBehaviour>()._gameLogicMessages.LastOrDefault();
    static string Prompt => TestGame.Field<Text>(ErrorPromptTextManager.current, "errorPromptText").text;
    static StatStruct Stats => Player._mainPlayer.GetComponent<PlayerStats>()._statStruct;
    static ItemObject[] Dropped => Object.FindObjectsOfType<ItemObject>();
    static PointerEventData Pointer(GameObject over = null, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        => new PointerEventData(EventSystem.current) { button = button, pointerCurrentRaycast = new RaycastResult { gameObject = over } };

    // The in-game menu, opened and closed with its key as a user does (the item cell is its first).
    static void Menu(bool open)
    {
        if (TabMenu._current._isOpen != open) Press(InputControlManager.current.statMenu);
        Assert.Equal(open, TabMenu._current._isOpen);
    }

    static void Clean() => Assert.True(TestGame.Errors.Count == 0, string.Join("\n", TestGame.Errors));

    static void Press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        TestGame.Frames(1);
        EngineHost.SetKey(key, false);
        TestGame.Frames(2);
    }

    // A right click on the entry under the pointer (use or equip), then the command buffer's wait.
    static void RightClick(string name, bool equipped = false)
    {
        ItemListDataEntry entry = Entry(name, equipped);
        entry.OnPointerEnter(Pointer());
        Press(KeyCode.Mouse1);
        entry.OnPointerExit(Pointer());
        TestGame.Seconds(0.6f);
    }

    static void Give(string name, int quantity = 1, StatStruct stats = default)
    {
        Inventory.Cmd_GetItem(new ItemStruct { _itemName = name, _quantity = quantity, _maxQuantity = GameManager._current.LocateItem(name)._maxStackAmount, _statStruct = stats }, 0, false);
        TestGame.Frames(2);
    }

    static void Spawn(string name, int quantity, int currency = 0, NetworkIdentity tag = null)
    {
        Player player = Player._mainPlayer;
        var item = new ItemStruct { _itemName = name, _quantity = quantity, _maxQuantity = name == null ? 0 : GameManager._current.LocateItem(name)._maxStackAmount };
        GameManager._current.SpawnItemObject(item, tag, player.transform.position + new Vector3(1.2f, 0f, 0f), currency, player.gameObject.scene);
        TestGame.Frames(2);
        Assert.True(TestGame.Until(() => Dropped.All(o => o._canPickUp), 3));
    }

    static void PickUp(int objects = 1)
    {
        for (int i = 0; i < objects; i++) { Press(InputControlManager.current.interact); TestGame.Seconds(0.3f); }
        TestGame.Seconds(0.7f);
    }

    [Fact]
    public void An_item_and_coins_on_the_ground_are_picked_up_into_their_tab_and_the_wallet()
    {
        Player player = Solo();
        Menu(false);
        Spawn("Slime Gel", 4);
        Spawn(null, 0, 25);
        Assert.Equal("Slime Gel (x4)", Dropped.First(o => o._currencyDropAmount == 0).GetComponent<ItemObjectVisual>()._itemNameText.text);
        PickUp(2);
        Assert.Empty(Dropped);
        Assert.Equal(4, Held("Slime Gel")._quantity);
        Assert.Equal(25, Inventory._currentCurrency);
        Assert.Equal(1, Inventory._usedTradeItemSlots);
        Assert.Contains("Got Slime Gel. (+4)", player.GetComponent<ChatBehaviour>()._gameLogicMessages);
        Assert.Equal(ItemMenuCell.InventoryTab.Trade, Entry("Slime Gel")._itemTypeTab);
        Assert.Equal(0, Held("Slime Gel")._slotNumber);
        Clean();
    }

    [Fact]
    public void Items_and_coins_are_dropped_back_into_the_world()
    {
        Solo();
        Entry("Health Potion").OnPointerEnter(Pointer());
        Press(KeyCode.R);
        Assert.Equal(2, Held("Health Potion")._quantity);
        Assert.True(TestGame.Until(() => Dropped.Length == 1 && Dropped[0]._itemStruct._quantity == 1, 1));
        Assert.Equal("Dropped Health Potion. (-1)", LastMessage);
        TestGame.Seconds(0.6f);

        ItemListDataEntry potions = Entry("Health Potion");
        potions.OnPointerDown(Pointer());
        potions.OnPointerUp(Pointer());
        TestGame.Frames(3);
        Assert.Null(Held("Health Potion"));
        Assert.Equal(3, Entries.Count);
        Assert.Equal(3, Dropped.Sum(o => o._itemStruct._quantity));

        Inventory.AddCurrency(40);
        TestGame.Seconds(0.6f);
        TestGame.Field<InputField>(TabMenu._current._itemCell, "_itemCell_quantityDropInputField").text = "15";
        TabMenu._current._itemCell.PromptCmd_DropItemQuantity_InputField();
        TestGame.Frames(2);
        Assert.Equal(25, Inventory._currentCurrency);
        Assert.Contains(Dropped, o => o._currencyDropAmount == 15);
        Clean();
    }

    [Fact]
    public void A_potion_restores_health_and_is_used_up_and_town_only_items_wait_for_town()
    {
        Player player = Solo();
        StatusEntity status = player.GetComponent<StatusEntity>();
        RightClick("Health Potion");
        Assert.Equal("Full", Prompt);
        Assert.Equal(3, Held("Health Potion")._quantity);

        status.Network_currentHealth = 40;
        RightClick("Health Potion");
        Assert.Equal(65, status._currentHealth);
        Assert.Equal(2, Held("Health Potion")._quantity);

        Give("Mana Potion");
        status.Network_currentMana = 10;
        player.Network_playerZoneType = ZoneType.Field;
        RightClick("Mana Potion");
        Assert.Equal("Safe Zone Only", Prompt);
        Assert.Equal(10, status._currentMana);
        player.Network_playerZoneType = ZoneType.Safe;
        RightClick("Mana Potion");
        Assert.Equal(30, status._currentMana);
        Assert.Null(Held("Mana Potion"));
        Clean();
    }

    [Fact]
    public void Gear_is_equipped_and_removed_and_shows_on_the_model()
    {
        Player player = Solo();
        Assert.Equal("Wooden Sword", Slot("Weapon")._heldItem._itemName);
        Give("Leather Cap", 1, new StatStruct { _defense = 2 });
        RightClick("Leather Cap");
        Assert.Equal("Leather Cap", Slot("Helm")._scriptableEquip._itemName);
        Assert.True(Held("Leather Cap")._isEquipped);
        Assert.Equal("Equipped Leather Cap.", LastMessage);
        var display = player.GetComponent<PlayerVisual>()._raceModelED;
        Assert.True(display._helms._displayArray[0].activeSelf);

        Give("Wooden Sword", 1, new StatStruct { _attack = 6 });
        int attack = Stats._attack;
        RightClick("Wooden Sword");
        Assert.Equal(6, Slot("Weapon")._heldItem._statStruct._attack);
        Assert.Single(Inventory._heldItems, i => i._itemName == "Wooden Sword" && i._isEquipped);
        Assert.Equal(attack + 3, Stats._attack);

        RightClick("Leather Cap", true);
        Assert.Null(Slot("Helm")._scriptableEquip);
        Assert.Equal("Removed Leather Cap.", LastMessage);
        Assert.False(display._helms._displayArray[0].activeSelf);
        Clean();
    }

    [Fact]
    public void The_alternate_weapon_is_equipped_while_swapped_and_the_quick_swap_changes_the_weapon_in_hand()
    {
        Player player = Solo();
        PlayerCombat combat = player.GetComponent<PlayerCombat>();
        var quickSwap = Object.FindObjectOfType<QuickSwapWeaponGUI>();
        Give("Wooden Sword", 1, new StatStruct { _attack = 5 });
        int withSword = Stats._attack;
        Press(KeyCode.Q);
        Assert.True(TestGame.Until(() => combat._isUsingAltWeapon && Stats._attack == withSword - 3, 1));
        Assert.Null(TestGame.Field<ScriptableWeapon>(combat, "_equippedWeapon"));
        RightClick("Wooden Sword");
        Assert.True(Slot("Alt Weapon")._heldItem._isAltWeapon);
        Assert.Equal(3, Slot("Weapon")._heldItem._statStruct._attack);
        Assert.Equal(withSword + 2, Stats._attack);
        Assert.True(TestGame.Field<MenuElement>(quickSwap, "_altWeaponQuickSwapSlot").isEnabled);

        Assert.True(TestGame.Until(() => !TestGame.Field<bool>(combat, "_commandBuffer"), 8));
        Press(KeyCode.Q);
        Assert.True(TestGame.Until(() => !combat._isUsingAltWeapon && Stats._attack == withSword, 1));
        Assert.Equal(Slot("Weapon")._scriptableEquip, TestGame.Field<ScriptableWeapon>(combat, "_equippedWeapon"));
        Assert.True(TestGame.Field<MenuElement>(quickSwap, "_weaponQuickSwapSlot").isEnabled);
        Clean();
    }
}
