// Items: the item object prefab and the pooled item objects, the item parts of the player prefab, and the item menu, quick slots and tooltips of the in-game menu.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Launcher.Blanks;
using static Launcher.MainScene;

namespace Launcher
{
    public static class Items
    {
        /// <summary>
        /// Eight slot tags; EquipSlots uses each index as the slot's ID, so "Helm" is 0 and
        /// "Shield" is 7.
        /// </summary>
        static readonly string[] EquipTags = { "Helm", "Chest", "Leggings", "Cape", "Ring", "Weapon", "Alt Weapon", "Shield" };

        // The dropped item or coins: its body (the capsule it lands on, on the Interactable layer where PlayerInteract finds it), the nametag
        // under its own canvas (switched off by distance), and the sprite, gear and coin displays.
        public static GameObject ItemObject() => EngineHost.BuildPrefab(() =>
        {
            // The coin pickup prefab is registered while this prefab is built, so it exists once
            // ItemObject is called.
            EngineHost.RegisterPrefab("_ITEM/coinPickup", EngineHost.BuildPrefab(() => Make("coinPickup", null, typeof(ParticleSystem))));
            var go = new GameObject("_itemObject", typeof(Mirror.NetworkIdentity), typeof(Mirror.NetworkTransform), typeof(Rigidbody),
                typeof(CapsuleCollider), typeof(global::ItemObject), typeof(ItemObjectVisual));
            go.layer = LayerMask.NameToLayer("Interactable");
            go.GetComponent<CapsuleCollider>().radius = 0.35f;
            go.GetComponent<CapsuleCollider>().height = 0.7f;
            go.GetComponent<global::ItemObject>()._rb = go.GetComponent<Rigidbody>();
            var visual = go.GetComponent<ItemObjectVisual>();
            visual._itemNameText = Make<Text>("_itemNameText", Make("_nametagCanvas", go.transform).transform);
            visual._itemVisualObject = Make("_itemVisualObject", go.transform, typeof(TrailRenderer), typeof(AudioSource));
            Transform shown = visual._itemVisualObject.transform;
            GameObject sprite = Make("_spriteVisual", shown);
            Set(visual, "_spriteVisualContainer", sprite);
            Set(visual, "_itemVisualSpriteRend", Make<SpriteRenderer>("_sprite", sprite.transform));
            GameObject equip = Make("_equipMeshVisual", shown);
            Set(visual, "_equipMeshVisualContainer", equip);
            // Each mesh part is a child named like its field, holding a MeshFilter and
            // MeshRenderer; the field gets the renderer.
            foreach (string part in new[] { "_chestPieceMeshObject", "_armsMeshObject", "_robeSkirtObject", "_baseLeggingsMeshObject", "_lowerLeggingsMeshObject", "_weaponMeshObject" })
                Set(visual, part, Make(part, equip.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>());
            GameObject coins = Make("_currencyMeshVisual", shown);
            Set(visual, "_currencyMeshVisualContainer", coins);
            // Four coin displays, _coins0 to _coins3, under the currency container.
            Set(visual, "_currencyMeshes", Enumerable.Range(0, 4).Select(i => Make("_coins" + i, coins.transform)).ToArray());
            // Fill runs last, so only fields still empty after the wiring above get blanks.
            Fill(go);
            return go;
        });

        public static void Player(GameObject player) { }

        public static void Menu(ItemMenuCell itemCell, EquipMenuCell equipCell, QuickItemActionBarGUI quickItems, QuickSwapWeaponGUI quickSwap, ToolTipManager tips)
        {
            // One entry prefab is shared by both cells, replacing the one Hud's Cell gave them.
            GameObject entry = ItemEntry();
            itemCell._listDataObject_prefab = entry;
            equipCell._listDataObject_prefab = entry;

            // a slot for each place of the largest tab, each a button the entry selects
            MaxInventorySlotStruct max = Resources.Load<StatLogics>("_GAME/statLogics")._maxInventorySlotStruct;
            // The container holds enough slots for the largest tab: with limits of 12, 8 and 10 it
            // gets 12.
            int slots = System.Math.Max(max._maxEquipmentSlots, System.Math.Max(max._maxConsumableItemSlots, max._maxTradeItemSlots));
            Transform slotContainer = Make("_slotContainer", itemCell.transform, typeof(RectTransform)).transform;
            for (int i = 0; i < slots; i++) Make("_itemSlot" + i, slotContainer, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ItemSlotUI));
            Set(itemCell, "_slotContainer", slotContainer);
            itemCell._itemCell_gearContent = Make("_gearContent", itemCell.transform, typeof(RectTransform)).transform;
            itemCell._itemCell_consumableContent = Make("_consumableContent", itemCell.transform, typeof(RectTransform)).transform;
            itemCell._itemCell_tradeContent = Make("_tradeContent", itemCell.transform, typeof(RectTransform)).transform;
            Set(itemCell, "_itemCell_quantityDropPromptElement", Element("_quantityDropPrompt", itemCell.transform));
            // This array was created in Hud.Build with one slot per InventoryTab value; each slot
            // now gets a button.
            var tabs = (Button[])Get(itemCell, "_inventoryTabButtons");
            for (int i = 0; i < tabs.Length; i++)
            {
                // The copy gives each listener its own tab number; capturing i would give every
                // button the loop's final value, e.g. 3 with three tabs.
                int tab = i;
                tabs[i] = Make<Button>("_tabButton" + i, itemCell.transform);
                tabs[i].onClick.AddListener(() => itemCell.Init_InventoryTab(tab));
            }
            // Each cell gets its own array of eight slots, with its own children.
            Set(itemCell, "_equipSlots", EquipSlots(itemCell.transform));
            Set(equipCell, "_equipSlots", EquipSlots(equipCell.transform));

            // the quick slots scale back after a press or a drop, as their MenuElement lerps them
            foreach (QuickItemSlot slot in quickItems._quickItemSlots)
            {
                // The MenuElement added next scales the slot through this RectTransform.
                slot.gameObject.AddComponent<RectTransform>();
                var element = slot.gameObject.AddComponent<MenuElement>();
                element.isEnabled = true;
                // The field's enum type is not named here, so its value is built from the field's
                // type with Enum.ToObject; Set alone could not make it.
                var lerp = typeof(MenuElement).GetField("lerpType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                lerp.SetValue(element, System.Enum.ToObject(lerp.FieldType, 1));
                // Both entries are (1,1), so the element lerps back to normal scale.
                Set(element, "rectValue", new[] { Vector2.one, Vector2.one });
                Set(element, "lerpSpeed", 12f);
            }

            // These elements start null; the later Fill over every scene root in MainScene.Build
            // fills null elements of engine-typed arrays.
            Set(tips._equipToolTip, "_equipAttributeRequirement", new Text[3]);
            Set(tips._equipToolTip, "_equipClassRequirement", new Text[2]);
        }

        // The item menu's list entry: its Image is what the pointer hits (switched off while it is dragged).
        static GameObject ItemEntry() => EngineHost.BuildPrefab(() =>
        {
            var go = new GameObject("_itemEntry", typeof(RectTransform), typeof(Image), typeof(ItemListDataEntry));
            Fill(go);
            return go;
        });

        /// <summary>
        /// Builds the slots from EquipTags, each with an Image and a Button under cell, such as
        /// "_equipSlot_Alt Weapon" with ID 6.
        /// </summary>
        static EquipMenuCell_EquipSlot[] EquipSlots(Transform cell) => EquipTags.Select((tag, i) => new EquipMenuCell_EquipSlot
        {
            _equipSlot_ID = i,
            _equipSlot_tag = tag,
            _equipSlot_Icon = Make<Image>("_equipSlot_" + tag, cell),
            _equipSlot_Button = Make<Button>("_equipSlotButton_" + tag, cell),
        }).ToArray();
    }
}
