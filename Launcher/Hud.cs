// The in-game UI in the main scene: the HUD (MainMenuManager._inGameUIObject) and the in-game menu
// (_inGameMenuUIObject: the tab menu with its cells, and the tooltips).
using UnityEngine;
using static Launcher.Blanks;
using static Launcher.MainScene;

namespace Launcher
{
    public static class Hud
    {
        /// <summary>
        /// Builds two root objects, the HUD and the in-game menu, and hands both to mainMenu; the
        /// menu's cells must exist before Items.Menu and Skills.Menu fill them at the end.
        /// </summary>
        public static void Build(MainMenuManager mainMenu)
        {
            GameObject hud = Make("_inGameUI", null, typeof(RectTransform), typeof(CanvasGroup));
            mainMenu._inGameUIObject = hud;
            var inGame = Make<InGameUI>("_inGameUI_display", hud.transform);
            Set(inGame, "_contextPromptElement", Element("_contextPromptElement", inGame.transform));
            Set(inGame, "_conditionIconPrefab", Prefabs.ConditionEntry);
            // One slot per ZoneType value, all left empty here.
            Set(inGame, "_zoneTypeGradients", new TMPro.TMP_ColorGradient[System.Enum.GetValues(typeof(ZoneType)).Length]);
            var actionBar = Make<ActionBarManager>("_actionBar", hud.transform);
            var quickItems = Make<QuickItemActionBarGUI>("_quickItemBar", hud.transform);
            // The slot count is the length of the array the component already holds; each slot is
            // replaced by a new child.
            for (int i = 0; i < quickItems._quickItemSlots.Length; i++) quickItems._quickItemSlots[i] = Make<QuickItemSlot>("_quickItemSlot" + i, quickItems.transform);
            var quickSwap = Make<QuickSwapWeaponGUI>("_quickSwapWeapon", hud.transform);
            Set(quickSwap, "_weaponQuickSwapSlot", Element("_weaponQuickSwapSlot", quickSwap.transform));
            Set(quickSwap, "_altWeaponQuickSwapSlot", Element("_altWeaponQuickSwapSlot", quickSwap.transform));
            Make("_targetInfoDisplay", hud.transform, typeof(TargetInfoDisplayManager));
            var death = Make<DeathPromptManager>("_deathPrompt", hud.transform);
            Set(death, "_deathPromptElement", Element("_deathPromptElement", death.transform));
            Make("_errorPrompt", hud.transform, typeof(ErrorPromptTextManager));

            GameObject menuUI = Make("_inGameMenuUI", null, typeof(RectTransform), typeof(CanvasGroup));
            mainMenu._inGameMenuUIObject = menuUI;
            var tabMenu = Make<TabMenu>("_tabMenu", menuUI.transform);
            Set(tabMenu, "_dollyElement", Element("_dollyElement", tabMenu.transform));
            var itemCell = Cell<ItemMenuCell>("_itemCell", tabMenu.transform, Prefabs.ItemEntry);
            // Both arrays get one slot per InventoryTab value; Items.Menu later reads
            // _inventoryTabButtons back and puts a button in each slot, so these Sets must come
            // before it.
            int tabs = System.Enum.GetValues(typeof(ItemMenuCell.InventoryTab)).Length;
            Set(itemCell, "_inventoryTabButtons", new UnityEngine.UI.Button[tabs]);
            Set(itemCell, "_tabButtonHighlights", new GameObject[tabs]);
            var equipCell = Cell<EquipMenuCell>("_equipCell", tabMenu.transform, Prefabs.ItemEntry);
            Set(equipCell, "_weaponSlotDisplay", Element("_weaponSlotDisplay", equipCell.transform));
            Set(equipCell, "_altWeaponSlotDisplay", Element("_altWeaponSlotDisplay", equipCell.transform));
            var statsCell = Cell<StatsMenuCell>("_statsCell", tabMenu.transform, Prefabs.AttributeEntry);
            var skillsCell = Cell<SkillsMenuCell>("_skillsCell", tabMenu.transform, Prefabs.SkillEntry);
            // The cell list runs item, equip, stats, skills.
            Set(tabMenu, "_menuCells", new TabMenuCell[] { itemCell, equipCell, statsCell, skillsCell });
            tabMenu._itemCell = itemCell;
            tabMenu._statsCell = statsCell;
            tabMenu._skillsCell = skillsCell;

            var tips = Make<ToolTipManager>("_toolTipManager", menuUI.transform);
            Set(tips, "_genericToolTip", Tooltip<TooltipElement>("_genericToolTip", tips.transform));
            Set(tips, "_skillToolTip", Tooltip<SkillToolTip>("_skillToolTip", tips.transform));
            Set(tips, "_itemToolTip", Tooltip<ItemToolTip>("_itemToolTip", tips.transform));
            Set(tips, "_equipToolTip", Tooltip<EquipToolTip>("_equipToolTip", tips.transform));
            Items.Menu(itemCell, equipCell, quickItems, quickSwap, tips);
            Skills.Menu(statsCell, skillsCell, actionBar);
        }

        /// <summary>
        /// Makes a menu cell as Element makes a MenuElement, wiring the object's MenuElement to its
        /// CanvasGroup, with its own prompt element as a child.
        /// </summary>
        static T Cell<T>(string name, Transform parent, GameObject listEntry) where T : TabMenuCell
        {
            GameObject go = Make(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(T));
            Set(go.GetComponent<MenuElement>(), "_canvasGroup", go.GetComponent<CanvasGroup>());
            var cell = go.GetComponent<T>();
            // The tag is the object's name, such as "_itemCell".
            cell._menuCell_tag = name;
            // Items.Menu replaces this entry for the item and equip cells with its own ItemEntry.
            cell._listDataObject_prefab = listEntry;
            cell._menuCellPromptElement = Element("_menuCellPromptElement", go.transform);
            return cell;
        }

        /// <summary>
        /// Each tooltip gets its own fading _toolTipMenuElement child.
        /// </summary>
        static T Tooltip<T>(string name, Transform parent) where T : TooltipElement
        {
            GameObject go = Make(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(T));
            Set(go.GetComponent<T>(), "_toolTipMenuElement", Element("_toolTipMenuElement", go.transform));
            return go.GetComponent<T>();
        }
    }
}
