// Items: pick up, drop, use, equip, the item menu with its slots, quick slots and tooltips, drop
// tables, then the inventory rules (stacking, full inventory, equip requirements, stat changes).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Drives a running game through the TestGame helpers and checks items end to end: ground pickups,
/// drops, use, equipping, the item menu, quick slots, drop tables and inventory limits. Solo must
/// run first in each test, since every static accessor reads singletons (Player._mainPlayer,
/// TabMenu._current, GameManager._current) that exist only once a character is in the game. Each
/// action helper (Give, Spawn, RightClick, PickUp) waits frames or seconds after acting, so the
/// next assertion sees the applied result. Each test ends with Clean, which fails on any error the
/// game logged. The last test also runs a second game process as a joined client.
/// </summary>
public class ItemTests
{
    /// <summary>
    /// Starts the game on a fresh data folder or on the given one. Only a fresh start creates the
    /// character "Holder" in slot 0, so a restart with a data path enters the character already
    /// saved there. Before the game is entered, the transport gets a port that TestGame reports as
    /// free. The wait then holds, with a limit of 5, until the player is active and the item list
    /// shows its four starting items.
    /// </summary>
    static Player Solo(string dataPath = null)
    {
        TestGame.Start(dataPath);
        if (dataPath == null) TestGame.CreateCharacter(0, "Holder");
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)TestGame.FreePort();
        Player player = TestGame.EnterGame(0);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active && Entries.Length == 4, 5));
        TestGame.Frames(2);
        // The item menu is opened only for a fresh character; the tests that press the interact
        // key on the ground close it first.
        if (dataPath == null) Menu(true);
        return player;
    }

    /// <summary>
    /// Reads a component of the local main player, so it is valid only after Solo.
    /// </summary>
    static T Get<T>() => Player._mainPlayer.GetComponent<T>();
    static PlayerInventory Inventory => Get<PlayerInventory>();
    /// <summary>
    /// Returns the first held item with that name, or null when there is none. With a split stack,
    /// such as 99 and 1 Slime Gel, only the first stack is returned.
    /// </summary>
    static ItemData Held(string name) => Inventory._heldItems.FirstOrDefault(i => i._itemName == name);
    /// <summary>
    /// Cast throws if the item cell lists any entry of another type.
    /// </summary>
    static ItemListDataEntry[] Entries => TabMenu._current._itemCell._listDataEntries.Cast<ItemListDataEntry>().ToArray();
    /// <summary>
    /// Sorting on _isEquipped != equipped puts entries in the wanted equip state first, since false
    /// sorts before true. First then picks one in that state when there is one, and otherwise falls
    /// back to the other state. With one worn and one carried Wooden Sword, Entry("Wooden Sword")
    /// gives the carried one and Entry("Wooden Sword", true) the worn one. It throws when no entry
    /// has the name.
    /// </summary>
    static ItemListDataEntry Entry(string name, bool equipped = false) => Entries.OrderBy(e => e._itemData._isEquipped != equipped).First(e => e._itemData._itemName == name);
    /// <summary>
    /// Looks up an equipment slot by its tag, such as "Weapon", "Helm", "Ring", "Chest" or "Alt
    /// Weapon"; First throws on a tag that no slot has.
    /// </summary>
    static EquipData Slot(string tag) => Get<PlayerEquipment>()._equips.First(e => e._equipTag == tag);
    /// <summary>
    /// The last game logic line of the chat, or null when there is none.
    /// </summary>
    static string LastMessage => Get<ChatBehaviour>()._gameLogicMessages.LastOrDefault();
    static string Prompt => TestGame.Field<Text>(ErrorPromptTextManager.current, "errorPromptText").text;
    static StatStruct Stats => Get<PlayerStats>()._statStruct;
    /// <summary>
    /// Every active ItemObject in the loaded scenes, coins included. Unity's FindObjectsOfType
    /// skips inactive objects, and destroyed ones drop out of it, so a taken object leaves this
    /// list.
    /// </summary>
    static ItemObject[] Dropped => Object.FindObjectsOfType<ItemObject>();
    /// <summary>
    /// Event data whose raycast hit is the given object. The default of null serves events where
    /// the target does not matter; a quick slot is passed as the target when a drag ends over it.
    /// </summary>
    static PointerEventData Pointer(GameObject over = null) => new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = over } };

    // The in-game menu, opened and closed with its key as a user does (the item cell is its first).
    static void Menu(bool open) { if (TabMenu._current._isOpen != open) TestGame.Press(InputControlManager.current.statMenu, 1, 2); }

    /// <summary>
    /// Fails with every collected error, one per line, when the game logged any.
    /// </summary>
    static void Clean() => Assert.True(TestGame.Errors.Count == 0, string.Join("\n", TestGame.Errors));

    // A right click on the entry under the pointer (use or equip), then the command buffer's wait.
    static void RightClick(string name, bool equipped = false)
    {
        ItemListDataEntry entry = Entry(name, equipped);
        entry.OnPointerEnter(Pointer());
        TestGame.Press(KeyCode.Mouse1, 1, 2);
        // The pointer leaves the entry again, so no entry stays hovered for the next helper or key
        // press.
        entry.OnPointerExit(Pointer());
        TestGame.Seconds(0.6f);
    }

    /// <summary>
    /// Hands the item straight to the inventory's pickup command, taking its stack limit from the
    /// item's own data. Stats beyond the item's range are not kept: the equip test sends attack 6
    /// and gets 5. Two frames let the command apply.
    /// </summary>
    static void Give(string name, int quantity = 1, StatStruct stats = default)
    {
        Inventory.Cmd_GetItem(new ItemStruct { _itemName = name, _quantity = quantity, _maxQuantity = GameManager._current.LocateItem(name)._maxStackAmount, _statStruct = stats }, 0, false);
        TestGame.Frames(2);
    }

    /// <summary>
    /// Spawns an item object 1.2 units along x from the player, in the player's scene. A null name
    /// with a currency amount spawns coins instead. The stack limit is fixed at 99 here. The wait
    /// holds, with a limit of 3, until every object on the ground can be picked up.
    /// </summary>
    static void Spawn(string name, int quantity, int currency = 0)
    {
        Player player = Player._mainPlayer;
        var item = new ItemStruct { _itemName = name, _quantity = quantity, _maxQuantity = 99 };
        GameManager._current.SpawnItemObject(item, null, player.transform.position + new Vector3(1.2f, 0f, 0f), currency, player.gameObject.scene);
        TestGame.Frames(2);
        Assert.True(TestGame.Until(() => Dropped.All(o => o._canPickUp), 3));
    }

    // A drop table's owner (a breakable or a creep) beside the player, with its drops.
    static ItemDropEntity Breakable(Vector3 offset, params ItemDrop[] table)
    {
        // A bare object carrying a network identity and the drop table component. It is moved into
        // the player's scene and placed at the offset before its table is set.
        var owner = new GameObject("_breakable", typeof(NetworkIdentity), typeof(ItemDropEntity));
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(owner, Player._mainPlayer.gameObject.scene);
        owner.transform.position = Player._mainPlayer.transform.position + offset;
        owner.GetComponent<ItemDropEntity>()._itemDrops = table;
        return owner.GetComponent<ItemDropEntity>();
    }
    /// <summary>
    /// Builds one table row, with weight 100 and quantity 1 by default. The table test gives one
    /// row a weight of -1, and that row does not drop.
    /// </summary>
    static ItemDrop Drop(string name, int weight = 100, int quantity = 1) => new ItemDrop { _item = GameManager._current.LocateItem(name), _dropWeight = weight, _dropQuantity = quantity };

    // The player steps up to each object on the ground, as a user walks to it, and interacts: an item slides up to 1.3
    // units each way before it settles (the stand-in has no friction), which can take it out of the 2.35 units of reach.
    static void PickUp(int objects = 1)
    {
        for (int i = 0; i < objects; i++)
        {
            Player player = Player._mainPlayer;
            // Targets the first object that is neither picked up nor taken locally, and moves the
            // player over its x and z while keeping the player's own height. With none left, the
            // interact key is still pressed.
            if (Dropped.FirstOrDefault(o => !o._isPickedUp && !o._localPickup) is ItemObject next)
                TestGame.Move(player, new Vector3(next.transform.position.x, player.transform.position.y, next.transform.position.z));
            TestGame.Press(InputControlManager.current.interact, 1, 2);
            TestGame.Seconds(0.3f);
        }
        // One more wait after the last press, so a pickup still flying to the player reaches the
        // inventory before the assertions read it.
        TestGame.Seconds(0.7f);
    }

    /// <summary>
    /// Coins go to the wallet and items go to the tab their type picks. Slime Gel lands in the
    /// Trade tab at slot 0, the first slot, since the fresh character holds no trade items.
    /// </summary>
    [Fact]
    public void Items_and_coins_on_the_ground_are_picked_up_into_their_tab_and_the_wallet()
    {
        Player player = Solo();
        Menu(false);
        Spawn("Slime Gel", 4);
        // A null name with 0 quantity and 25 currency spawns a pile of coins only.
        Spawn(null, 0, 25);
        // The label on the item (the object without currency) shows its name and its stack as
        // "(x4)".
        Assert.Equal("Slime Gel (x4)", Dropped.First(o => o._currencyDropAmount == 0).GetComponent<ItemObjectVisual>()._itemNameText.text);
        // There are two objects on the ground, so there are two pickups.
        PickUp(2);
        Assert.Empty(Dropped);
        Assert.Equal(4, Held("Slime Gel")._quantity);
        Assert.Equal(25, Inventory._currentCurrency);
        Assert.Contains("Got Slime Gel. (+4)", Get<ChatBehaviour>()._gameLogicMessages);
        Assert.Equal(ItemMenuCell.InventoryTab.Trade, Entry("Slime Gel")._itemTypeTab);
        Assert.Equal(0, Held("Slime Gel")._slotNumber);

        // a tumbled item flies to the player all the same
        Spawn("Slime Gel", 1);
        ItemObject tumbled = Dropped.Single();
        // The object is turned upside down about z before the interact press.
        tumbled.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
        // Zero wait frames follow the press, so the Until below watches the pickup start.
        TestGame.Press(InputControlManager.current.interact, 1, 0);
        Assert.True(TestGame.Until(() => tumbled.GetComponent<ItemObjectVisual>()._followPlayerOnPickup, 1));
        // The distance is taken once the object follows the player, then compared after five
        // frames: it must have shrunk.
        float away = Vector3.Distance(tumbled.transform.position, player.transform.position);
        TestGame.Frames(5);
        Assert.True(Vector3.Distance(tumbled.transform.position, player.transform.position) < away);
        Clean();
    }

    /// <summary>
    /// The R key over a hovered entry drops one of the three starting potions. A press and release
    /// on an entry with no slot under the pointer drops the whole rest, so 1 + 2 = 3 potions lie on
    /// the ground. Coins go through the quantity prompt: 40 in the wallet, 15 typed, 25 left, and
    /// the prompt closes.
    /// </summary>
    [Fact]
    public void Items_and_coins_are_dropped_back_into_the_world()
    {
        Solo();
        Entry("Health Potion").OnPointerEnter(Pointer());
        TestGame.Press(KeyCode.R, 1, 2);
        Assert.Equal(2, Held("Health Potion")._quantity);
        Assert.True(TestGame.Until(() => Dropped.Length == 1 && Dropped[0]._itemStruct._quantity == 1, 1));
        Assert.Equal("Dropped Health Potion. (-1)", LastMessage);
        // The same 0.6 second gap that RightClick keeps before the next action on the menu.
        TestGame.Seconds(0.6f);

        ItemListDataEntry potions = Entry("Health Potion");
        potions.OnPointerDown(Pointer());
        // Released over no slot, the remaining two potions leave the inventory.
        potions.OnPointerUp(Pointer());
        TestGame.Frames(3);
        Assert.Null(Held("Health Potion"));
        Assert.Equal(3, Dropped.Sum(o => o._itemStruct._quantity));

        Inventory.AddCurrency(40);
        TestGame.Seconds(0.6f);
        MenuElement quantityPrompt = TestGame.Field<MenuElement>(TabMenu._current._itemCell, "_itemCell_quantityDropPromptElement");
        // The prompt is opened directly, and the typed amount goes in through the prompt's private
        // input field.
        TabMenu._current._itemCell.PromptEnable_QuantityPrompt(true);
        Assert.True(quantityPrompt.isEnabled);
        TestGame.Field<InputField>(TabMenu._current._itemCell, "_itemCell_quantityDropInputField").text = "15";
        TabMenu._current._itemCell.PromptCmd_DropItemQuantity_InputField();
        TestGame.Frames(2);
        Assert.Equal(25, Inventory._currentCurrency);
        Assert.False(quantityPrompt.isEnabled);
        Assert.Contains(Dropped, o => o._currencyDropAmount == 15);
        Clean();
    }

    /// <summary>
    /// A Health Potion is refused at full health with a "Full" prompt, and nothing is used. From 40
    /// health it heals 25, to 65, and uses one of the three. A Mana Potion works only in a safe
    /// zone: in a field zone it is refused and mana stays at 10. In a safe zone it restores 20,
    /// from 10 to 30, and the single potion is used up.
    /// </summary>
    [Fact]
    public void A_potion_heals_and_is_used_up_and_town_only_items_wait_for_town()
    {
        Player player = Solo();
        StatusEntity status = Get<StatusEntity>();
        RightClick("Health Potion");
        Assert.Equal("Full", Prompt);
        Assert.Equal(3, Held("Health Potion")._quantity);

        status.Network_currentHealth = 40;
        RightClick("Health Potion");
        Assert.Equal(65, status._currentHealth);
        Assert.Equal(2, Held("Health Potion")._quantity);

        Give("Mana Potion");
        status.Network_currentMana = 10;
        // The zone is changed through the synced setter to test the safe-zone rule.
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
        // A cap with 2 defense goes into the Helm slot, and the first helm display turns on.
        Give("Leather Cap", 1, new StatStruct { _defense = 2 });
        RightClick("Leather Cap");
        Assert.Equal("Leather Cap", Slot("Helm")._scriptableEquip._itemName);
        var display = player.GetComponent<PlayerVisual>()._raceModelED;
        Assert.True(display._helms._displayArray[0].activeSelf);

        // the sword has 3 to 5 attack: what is sent beyond that is not kept
        Give("Wooden Sword", 1, new StatStruct { _attack = 6 });
        // This is the attack with the starting sword worn, which has 3. The new sword is kept at
        // 5, so attack rises by 5 - 3 = 2, and only one Wooden Sword stays worn.
        int attack = Stats._attack;
        RightClick("Wooden Sword");
        Assert.Equal(5, Slot("Weapon")._heldItem._statStruct._attack);
        Assert.Single(Inventory._heldItems, i => i._itemName == "Wooden Sword" && i._isEquipped);
        Assert.Equal(attack + 2, Stats._attack);

        // The worn cap's entry, chosen with equipped set to true; a right click on it removes the
        // cap.
        RightClick("Leather Cap", true);
        Assert.Null(Slot("Helm")._scriptableEquip);
        Assert.Equal("Removed Leather Cap.", LastMessage);
        Assert.False(display._helms._displayArray[0].activeSelf);

        // the equip prompt's confirm takes the item last chosen
        TabMenu._current._itemCell.PromptCmd_EquipReservedID();
        TestGame.Seconds(0.6f);
        Assert.Equal("Leather Cap", Slot("Helm")._scriptableEquip._itemName);

        // a robe (a chestpiece with a skirt that textures the upper legs) keeps them as leggings come and go
        var robe = Resources.Load<ScriptableChestpiece>("_ITEM/chestPiece_leatherTop");
        (robe._robeSkirtIndex, robe._cullUpperLegs) = (1, false);
        // The top comes off and goes on again, so it is worn with the changed skirt settings of
        // the loaded chestpiece asset.
        RightClick("Leather Top", true);
        RightClick("Leather Top");
        // The texture of the upper-leg material on the armour body mesh, at the index the player's
        // race gives.
        Texture UpperLegs() => display._armorBodyMesh.materials[player.GetComponent<PlayerVisual>()._playerRaceModel._scriptablePlayerRace._upperLegMaterialIndex].mainTexture;
        Assert.Same(robe._armorTexture, UpperLegs());
        // Removing the pants and equipping them again leaves the robe texture on the upper legs
        // each time.
        RightClick("Leather Pants", true);
        Assert.Same(robe._armorTexture, UpperLegs());
        RightClick("Leather Pants");
        Assert.Same(robe._armorTexture, UpperLegs());
        Clean();
    }

    [Fact]
    public void The_alternate_weapon_is_equipped_while_swapped_and_the_quick_swap_changes_weapons()
    {
        Player player = Solo();
        PlayerCombat combat = player.GetComponent<PlayerCombat>();
        var quickSwap = Object.FindObjectOfType<QuickSwapWeaponGUI>();
        // A 5-attack sword is given but not worn; withSword is the attack with the starting
        // 3-attack sword.
        Give("Wooden Sword", 1, new StatStruct { _attack = 5 });
        int withSword = Stats._attack;
        // Q swaps to the empty alternate weapon: attack drops by the starting sword's 3, and
        // combat holds no weapon.
        TestGame.Press(KeyCode.Q, 1, 2);
        Assert.True(TestGame.Until(() => combat._isUsingAltWeapon && Stats._attack == withSword - 3, 1));
        Assert.Null(TestGame.Field<ScriptableWeapon>(combat, "_equippedWeapon"));
        // While swapped, the right click fills the Alt Weapon slot and leaves the starting sword
        // in Weapon. Attack becomes withSword - 3 + 5 = withSword + 2.
        RightClick("Wooden Sword");
        Assert.True(Slot("Alt Weapon")._heldItem._isAltWeapon);
        Assert.Equal(3, Slot("Weapon")._heldItem._statStruct._attack);
        Assert.Equal(withSword + 2, Stats._attack);
        Assert.True(TestGame.Field<MenuElement>(quickSwap, "_altWeaponQuickSwapSlot").isEnabled);

        // Waits, up to 8, for combat's private command buffer flag to clear before the second
        // swap.
        Assert.True(TestGame.Until(() => !TestGame.Field<bool>(combat, "_commandBuffer"), 8));
        TestGame.Press(KeyCode.Q, 1, 2);
        // Back on the main weapon, attack returns to withSword and combat holds the Weapon slot's
        // item.
        Assert.True(TestGame.Until(() => !combat._isUsingAltWeapon && Stats._attack == withSword, 1));
        Assert.Equal(Slot("Weapon")._scriptableEquip, TestGame.Field<ScriptableWeapon>(combat, "_equippedWeapon"));
        Assert.True(TestGame.Field<MenuElement>(quickSwap, "_weaponQuickSwapSlot").isEnabled);
        Clean();
    }

    [Fact]
    public void The_menu_lists_items_by_tab_moves_them_between_slots_and_shows_tooltips()
    {
        Solo();
        ItemMenuCell cell = TabMenu._current._itemCell;
        var tabs = TestGame.Field<Button[]>(cell, "_inventoryTabButtons");
        // The second tab button shows consumables: their header appears and their content is at
        // full scale.
        tabs[1].onClick.Invoke();
        Assert.Equal("Consumable Items", TestGame.Field<Text>(cell, "_tabTitleHeaderText").text);
        Assert.Equal(Vector3.one, cell._itemCell_consumableContent.localScale);
        // The three starting gear items take gear slots 0, 1 and 2.
        Assert.Equal(new[] { 0, 1, 2 }, Entries.Where(e => e._itemTypeTab == ItemMenuCell.InventoryTab.Gear).Select(e => e._itemData._slotNumber).OrderBy(n => n));

        ItemListDataEntry potions = Entry("Health Potion");
        // A drag is pointer down on the entry, entering slot 5, pointer up, then leaving the slot.
        // The item moves to slot 5 and its entry snaps to that slot's position.
        potions.OnPointerDown(Pointer());
        cell._itemSlots[5].OnPointerEnter(Pointer());
        potions.OnPointerUp(Pointer());
        cell._itemSlots[5].OnPointerExit(Pointer());
        TestGame.Frames(2);
        Assert.Equal(5, Held("Health Potion")._slotNumber);
        Assert.Equal(cell._itemSlots[5].transform.position, potions.transform.position);

        ToolTipManager tips = ToolTipManager._current;
        // Hovering a consumable fills the item tooltip; the 25 matches the heal in the potion
        // test.
        potions.OnPointerEnter(Pointer());
        TestGame.Frames(1);
        Assert.Equal("Health Potion", tips._itemToolTip._toolTipName.text);
        Assert.Contains("Recovers 25 Health.", tips._itemToolTip._toolTipDescription.text);
        Assert.Equal("Consumable", TestGame.Field<Text>(tips._itemToolTip, "_itemToolTipType").text);
        potions.OnPointerExit(Pointer());

        Give("Sapphire Ring", 1, new StatStruct { _magicAttack = 2, _defense = 1 });
        // The ring's equip tooltip shows its level and Mind requirements in red for this level 1
        // character. Each stat appears as one lime line.
        Entry("Sapphire Ring").OnPointerEnter(Pointer());
        TestGame.Frames(1);
        EquipToolTip tip = tips._equipToolTip;
        Assert.Equal("Sapphire Ring", tip._toolTipName.text);
        Assert.Equal(Color.green, tip._toolTipName.color);
        Assert.Equal("Lvl Req: 5", TestGame.Field<Text>(tip, "_equipLevelRequirement").text);
        Assert.Equal(Color.red, TestGame.Field<Text>(tip, "_equipLevelRequirement").color);
        Assert.Equal("<color=red>5 Mind</color> \n", TestGame.Field<Text[]>(tip, "_equipAttributeRequirement")[0].text);
        Assert.Equal("<color=lime>+2 MGK</color> \n<color=lime>+1 DEF</color> \n", TestGame.Field<Text>(tip, "_equipStatsDisplay").text);
        // more requirements than slots fill the slots; fewer leave the rest empty
        var ring = (ScriptableEquipment)GameManager._current.LocateItem("Sapphire Ring");
        EquipAttributeRequirement[] needs = ring._attributeRequirements;
        // Four copies of the first requirement are set, one for each requirement text, and the
        // original list is restored afterwards; with it back, the second text is empty.
        ring._attributeRequirements = new[] { needs[0], needs[0], needs[0], needs[0] };
        TestGame.Frames(1);
        Assert.All(TestGame.Field<Text[]>(tip, "_equipAttributeRequirement"), t => Assert.Equal("<color=red>5 Mind</color> \n", t.text));
        ring._attributeRequirements = needs;
        TestGame.Frames(1);
        Assert.Equal(string.Empty, TestGame.Field<Text[]>(tip, "_equipAttributeRequirement")[1].text);
        Entry("Sapphire Ring").OnPointerExit(Pointer());
        // Leaving the entry hides the tooltip.
        Assert.False(TestGame.Field<MenuElement>(tip, "_toolTipMenuElement").isEnabled);
        Clean();
    }

    [Fact]
    public void A_quick_slot_takes_a_dragged_consumable_uses_it_by_key_and_is_saved()
    {
        Player player = Solo();
        QuickItemSlot slot = QuickItemActionBarGUI._current._quickItemSlots[0];
        ItemListDataEntry potions = Entry("Health Potion");
        potions.OnPointerDown(Pointer());
        // Released over the quick slot's object, the slot takes the potion and shows its count.
        potions.OnPointerUp(Pointer(slot.gameObject));
        TestGame.Frames(2);
        Assert.Equal("Health Potion", slot._setItemName);
        Assert.Equal("3", slot._quantityCounter.text);

        Get<StatusEntity>().Network_currentHealth = 50;
        // F1 uses the first quick slot: health goes from 50 to 75 and the count from 3 to 2.
        TestGame.Press(KeyCode.F1, 1, 2);
        Assert.Equal(75, Get<StatusEntity>()._currentHealth);
        Assert.Equal("2", slot._quantityCounter.text);

        // The data folder is kept so that the restart below reads the same saved files.
        string data = TestGame.DataPath;
        // F12 leaves the game. The wait holds until the main menu is back and the server has
        // stopped, and by then the slot's item name is in the character file.
        TestGame.Press(KeyCode.F12, 1, 2);
        Assert.True(TestGame.Until(() => MainMenuManager._current != null && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu && !NetworkServer.active, 5));
        Assert.Equal("Health Potion", ProfileDataManager._current._characterFiles[0]._quickItemSlotProfile[0]);

        // Solo with a data path enters the saved character without creating one. The quick slot
        // comes back, and its count matches the held quantity.
        Solo(data);
        Assert.True(TestGame.Until(() => QuickItemActionBarGUI._current._quickItemSlots[0]._setItemName == "Health Potion", 2));
        TestGame.Frames(1);
        Assert.Equal(Held("Health Potion")._quantity.ToString(), QuickItemActionBarGUI._current._quickItemSlots[0]._quantityCounter.text);
        Clean();
    }

    [Fact]
    public void A_drop_table_spawns_its_rolls_tagged_for_the_player()
    {
        Player player = Solo();
        Menu(false);
        // The rows are Slime Gel up to 4, Leather Cap, and Sapphire Ring with weight -1. With a
        // currency median of 20 the roll gives three objects (gel, cap and coins), and the ring
        // does not drop.
        ItemDropEntity drops = Breakable(new Vector3(1.2f, 0f, 0f), Drop("Slime Gel", 100, 4), Drop("Leather Cap"), Drop("Sapphire Ring", -1));
        drops._currencyMedian = 20;
        drops.DropItem(player.netIdentity);
        TestGame.Frames(2);
        Assert.Equal(3, Dropped.Length);
        // Every drop is tagged with the player's identity.
        Assert.All(Dropped, o => Assert.Equal(player.netIdentity, o._taggedID));
        ItemObject gel = Dropped.Single(o => o._itemStruct._itemName == "Slime Gel");
        Assert.InRange(gel._itemStruct._quantity, 1, 4);
        // The cap's rolled defense is exactly 1.
        Assert.InRange(Dropped.Single(o => o._itemStruct._itemName == "Leather Cap")._itemStruct._statStruct._defense, 1, 1);
        ItemObject coins = Dropped.Single(o => o._currencyDropAmount > 0);
        int amount = coins._currencyDropAmount;
        // The coins come to between 17 and 22, around the median of 20.
        Assert.InRange(amount, 17, 22);

        // the tagged player's coins fly to it once they land
        Assert.True(TestGame.Until(() => Inventory._currentCurrency == amount && !coins, 3));
        PickUp(2);
        Assert.Equal(gel._itemStruct._quantity, Held("Slime Gel")._quantity);
        Assert.NotNull(Held("Leather Cap"));

        // an interacted drop table drops its items once, then its coins in bursts
        ItemDropEntity chest = Breakable(new Vector3(-1.2f, 0f, 0f), Drop("Leather Cap"));
        // The trigger is given the player as its last network ID before the table is interacted
        // with.
        chest.gameObject.AddComponent<InteractTrigger>()._lastNetID = player.netIdentity;
        chest._currencyMedian = 20;
        chest.Interactable_DropItems();
        TestGame.Seconds(1f);
        // After one second there is one cap and there are two coin objects.
        Assert.Single(Dropped, o => o._itemStruct._itemName == "Leather Cap");
        Assert.Equal(2, Dropped.Count(o => o._currencyDropAmount > 0));
        Clean();
    }

    [Fact]
    public void Stacks_fill_up_to_their_maximum_and_gear_never_stacks()
    {
        Solo();
        // 60 + 39 = 99 fills one stack to the Slime Gel maximum, and one more starts a second
        // stack of 1.
        Give("Slime Gel", 60);
        Give("Slime Gel", 39);
        Assert.Equal(new[] { 99 }, Inventory._heldItems.Where(i => i._itemName == "Slime Gel").Select(i => i._quantity));
        Give("Slime Gel", 1);
        Assert.Equal(new[] { 99, 1 }, Inventory._heldItems.Where(i => i._itemName == "Slime Gel").Select(i => i._quantity));
        Give("Leather Cap");
        Give("Leather Cap");
        Assert.Equal(2, Inventory._heldItems.Count(i => i._itemName == "Leather Cap"));
        // Slot counts: 3 starting gear + 2 caps = 5 equipment slots, the potion stack as 1
        // consumable slot, and the two gel stacks as 2 trade slots. The menu lists one entry per
        // held item.
        Assert.Equal((5, 1, 2), (Inventory._usedEquipmentSlots, Inventory._usedConsumableItemSlots, Inventory._usedTradeItemSlots));
        Assert.Equal(Inventory._heldItems.Count, Entries.Length);

        // a struct that names only the item gives one of it, in a stack as large as the item's own
        Inventory.Cmd_GetItem(new ItemStruct { _itemName = "Mana Potion" }, 0, false);
        // One potion was given above; 5 more join it, making a single stack of 6.
        Give("Mana Potion", 5);
        Assert.Equal(new[] { 6 }, Inventory._heldItems.Where(i => i._itemName == "Mana Potion").Select(i => i._quantity));
        Clean();
    }

    [Fact]
    public void A_full_tab_refuses_what_would_go_into_it()
    {
        Solo();
        Menu(false);
        // Three equipment slots, all taken by the starting gear; two consumable slots, one of them
        // used; one trade slot.
        Inventory.Network_maxInventoryStruct = new MaxInventorySlotStruct { _maxEquipmentSlots = 3, _maxConsumableItemSlots = 2, _maxTradeItemSlots = 1 };
        // The cap is refused with a prompt and stays on the ground.
        Spawn("Leather Cap", 1);
        PickUp();
        Assert.Equal("Full Equipment Inventory", Prompt);
        Assert.Single(Dropped);
        Assert.Null(Held("Leather Cap"));

        // Unspawned, so PickUp goes for the potion next.
        Dropped[0].UnspawnObject();
        Spawn("Mana Potion", 1);
        PickUp();
        Assert.Empty(Dropped);
        Assert.NotNull(Held("Mana Potion"));
        Clean();
    }

    [Fact]
    public void Gear_asks_for_its_level_and_its_stats_come_and_go_with_it()
    {
        Player player = Solo();
        Give("Sapphire Ring", 1, new StatStruct { _magicAttack = 2, _defense = 1 });
        RightClick("Sapphire Ring");
        // At level 1, the ring's level 5 requirement refuses it with a chat line.
        Assert.Equal("Cannot equip, not high enough level. (REQ LVL: 5)", LastMessage);
        Assert.Null(Slot("Ring")._scriptableEquip);

        // The level is set to 5 and stats are recalculated before the retry, and the ring's 1
        // defense is added.
        Get<PlayerStats>().Network_currentLevel = 5;
        Get<PlayerStats>().Apply_StatCalculations();
        int defense = Stats._defense;
        RightClick("Sapphire Ring");
        Assert.Equal("Sapphire Ring", Slot("Ring")._scriptableEquip._itemName);
        Assert.Equal(defense + 1, Stats._defense);

        // Taking off the worn Leather Top lowers defense by 2, from defense + 1 to defense - 1.
        RightClick("Leather Top", true);
        Assert.Null(Slot("Chest")._scriptableEquip);
        Assert.Equal(defense - 1, Stats._defense);

        // dropping worn gear takes it off
        Entry("Sapphire Ring", true).OnPointerEnter(Pointer());
        // R on the worn ring drops it and removes its 1 defense, leaving defense - 2.
        TestGame.Press(KeyCode.R, 1, 2);
        Assert.Null(Slot("Ring")._scriptableEquip);
        Assert.Equal(defense - 2, Stats._defense);
        Clean();
    }

    /// <summary>
    /// Two games run here: this process hosts "Holder", and a second process joins as "Guest"
    /// through the port. A drop tagged for the guest stays out of the host's reach until its tag
    /// clears. Then a potion the guest drops is picked up by the host.
    /// </summary>
    [Fact]
    public void Loot_tagged_for_one_player_waits_for_its_tag_and_what_one_drops_another_picks_up()
    {
        TestGame.Start();
        TestGame.CreateCharacter(1, "Guest");
        TestGame.CreateCharacter(0, "Holder");
        int port = TestGame.FreePort();
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)port;
        Player host = TestGame.EnterGame(0, 1);
        Assert.True(TestGame.Until(() => host._currentPlayerCondition == PlayerCondition.Active, 5));
        using Process client = TestGame.JoinFromAnotherProcess(port);
        try
        {
            Player guest = null;
            // Waits in real time, up to 40, for the guest's player to appear in the host's scene
            // with its four starting items.
            Assert.True(TestGame.RealtimeUntil(() => (guest = Object.FindObjectsOfType<Player>().FirstOrDefault(p => p._nickname == "Guest")) != null
                && guest.GetComponent<PlayerInventory>()._heldItems.Count == 4 && guest.gameObject.scene == host.gameObject.scene, 40));
            // The host moves 1.5 units along x from the guest.
            TestGame.Move(host, guest.transform.position + new Vector3(1.5f, 0f, 0f));

            // The offset is from the host. Currency range is 0, and the drop is tagged for the
            // guest.
            ItemDropEntity drops = Breakable(new Vector3(1.2f, -1.85f, 0f), Drop("Slime Gel"));
            drops._currencyRange = 0;
            drops.DropItem(guest.netIdentity);
            TestGame.Seconds(1.7f);
            // The host's interact, 1.7 seconds later, does not take the guest's item.
            TestGame.Press(InputControlManager.current.interact, 1, 2);
            TestGame.Seconds(0.3f);
            Assert.False(Dropped.Single()._isPickedUp);
            // Once the tag clears, within 3, the host can pick the item up.
            Assert.True(TestGame.Until(() => Dropped.Single()._taggedID == null, 3));
            PickUp();
            Assert.Equal(1, Held("Slime Gel")._quantity);

            PlayerInventory guestItems = guest.GetComponent<PlayerInventory>();
            // The guest's command as the server runs it on arrival (its process cannot be driven from here, and the host
            // has no authority to send a command for the guest's object).
            typeof(PlayerInventory).GetMethod("UserCode_Cmd_DropItem__Int32__Int32", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(guestItems, new object[] { guestItems._heldItems.FindIndex(i => i._itemName == "Health Potion"), 1 });
            // One of the guest's three potions is dropped and two are kept.
            Assert.Equal(2, guestItems._heldItems.Find(i => i._itemName == "Health Potion")._quantity);
            TestGame.Frames(2);
            Assert.True(TestGame.Until(() => Dropped.Length == 1 && Dropped[0]._canPickUp, 3));
            PickUp();
            // The host's own three potions plus the one the guest dropped make 4.
            Assert.Equal(4, Inventory._heldItems.Where(i => i._itemName == "Health Potion").Sum(i => i._quantity));
            Clean();
        }
        finally { client.Kill(true); }
    }
}
