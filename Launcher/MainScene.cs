// Build index 1, the main scene: the objects the game's managers live on, wired as the scene would hold them;
// every engine-typed field left empty gets a blank placeholder.
using UnityEngine;
using UnityEngine.EventSystems;
using Mirror;
using static Launcher.Blanks;

namespace Launcher
{
    public static class MainScene
    {
        public static void Build()
        {
            GameObject network = Make("_networkManager", null, typeof(TelepathyTransport), typeof(AtlyssNetworkManager), typeof(MapInstancingManager), typeof(ProfileDataSender));
            var manager = network.GetComponent<AtlyssNetworkManager>();
            manager.playerPrefab = Prefabs.Player;
            manager._networkObjectLibrary = new NetworkObjectLibrary { _itemObject = Prefabs.ItemObject, _creepObject = Prefabs.Creep };
            network.GetComponent<MapInstancingManager>()._hubMap = MapScenes.Hub;

            GameObject console = Make("_hostConsole", null, typeof(HostConsole), typeof(ConsoleCommandManager));
            Set(console.GetComponent<HostConsole>(), "_hostConsoleElement", Element("_hostConsoleElement", console.transform));
            Set(console.GetComponent<HostConsole>(), "_peerListDataEntryPrefab", Prefabs.PeerListEntry);
            Set(console.GetComponent<HostConsole>(), "_instanceListDataEntryPrefab", Prefabs.InstanceListEntry);

            Make("_profileDataManager", null, typeof(ProfileDataManager));
            Make("_gameManager", null, typeof(GameManager)).GetComponent<GameManager>()._statLogics = Resources.Load<StatLogics>("_GAME/statLogics");
            var pool = Make<PoolManager>("_poolManager", null);
            pool._emptyContainerFab = Prefabs.Container;
            Make("_inputControlManager", null, typeof(InputControlManager));
            Make("_settingsManager", null, typeof(SettingsManager));
            Make("_audioManager", null, typeof(AudioManager));
            Make("_loadSceneManager", null, typeof(LoadSceneManager));
            Make("_eventSystem", null, typeof(EventSystem));

            BuildInGameUI(BuildMenu());
            Make("_mainCamera", null, typeof(Camera), typeof(CameraFunction), typeof(CameraCollision), typeof(CameraWaterDetector), typeof(MouseWorldPosition));
            Fill(network); Fill(console);
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) Fill(root);
        }

        static MainMenuManager BuildMenu()
        {
            GameObject menu = Make("_mainMenuManager", null, typeof(MainMenuManager), typeof(CharacterSelectManager), typeof(CharacterCreationManager));
            var mainMenu = menu.GetComponent<MainMenuManager>();
            mainMenu._joinServerElement = Element("_joinServerElement", menu.transform);
            Set(menu.GetComponent<CharacterSelectManager>(), "_characterSelectPrefab", Prefabs.CharacterSelectEntry);

            var create = menu.GetComponent<CharacterCreationManager>();
            create._charSelectManager = menu.GetComponent<CharacterSelectManager>();
            create._scriptablePlayerRaces = Resources.LoadAll<ScriptablePlayerRace>("_RACE");
            create._raceDisplayModels = new PlayerRaceModel[create._scriptablePlayerRaces.Length];
            Transform stage = Make("_characterStage", menu.transform).transform;
            for (int i = 0; i < create._raceDisplayModels.Length; i++)
                create._raceDisplayModels[i] = Object.Instantiate(create._scriptablePlayerRaces[i]._raceModel, stage).GetComponent<PlayerRaceModel>();
            var tabs = new MenuElement[4];
            for (int i = 0; i < tabs.Length; i++) tabs[i] = Element("_customizationTab" + i, menu.transform);
            Set(create, "_customizationTabs", tabs);
            return mainMenu;
        }

        static void BuildInGameUI(MainMenuManager mainMenu)
        {
            GameObject hud = Make("_inGameUI", null, typeof(RectTransform), typeof(CanvasGroup));
            mainMenu._inGameUIObject = hud;
            var inGame = Make<InGameUI>("_inGameUI_display", hud.transform);
            Set(inGame, "_contextPromptElement", Element("_contextPromptElement", inGame.transform));
            Set(inGame, "_conditionIconPrefab", Prefabs.ConditionEntry);
            Make("_actionBar", hud.transform, typeof(ActionBarManager));
            var quickItems = Make<QuickItemActionBarGUI>("_quickItemBar", hud.transform);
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
            var equipCell = Cell<EquipMenuCell>("_equipCell", tabMenu.transform, Prefabs.ItemEntry);
            var statsCell = Cell<StatsMenuCell>("_statsCell", tabMenu.transform, Prefabs.AttributeEntry);
            var skillsCell = Cell<SkillsMenuCell>("_skillsCell", tabMenu.transform, Prefabs.SkillEntry);
            Set(tabMenu, "_menuCells", new TabMenuCell[] { itemCell, equipCell, statsCell, skillsCell });
            tabMenu._itemCell = itemCell;
            tabMenu._statsCell = statsCell;
            tabMenu._skillsCell = skillsCell;

            var tips = Make<ToolTipManager>("_toolTipManager", menuUI.transform);
            Set(tips, "_genericToolTip", Tooltip<TooltipElement>("_genericToolTip", tips.transform));
            Set(tips, "_skillToolTip", Tooltip<SkillToolTip>("_skillToolTip", tips.transform));
            Set(tips, "_itemToolTip", Tooltip<ItemToolTip>("_itemToolTip", tips.transform));
            Set(tips, "_equipToolTip", Tooltip<EquipToolTip>("_equipToolTip", tips.transform));
        }

        static T Cell<T>(string name, Transform parent, GameObject listEntry) where T : TabMenuCell
        {
            GameObject go = Make(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(T));
            Set(go.GetComponent<MenuElement>(), "_canvasGroup", go.GetComponent<CanvasGroup>());
            var cell = go.GetComponent<T>();
            cell._menuCell_tag = name;
            cell._listDataObject_prefab = listEntry;
            cell._menuCellPromptElement = Element("_menuCellPromptElement", go.transform);
            return cell;
        }

        static T Tooltip<T>(string name, Transform parent) where T : TooltipElement
        {
            GameObject go = Make(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(T));
            Set(go.GetComponent<T>(), "_toolTipMenuElement", Element("_toolTipMenuElement", go.transform));
            return go.GetComponent<T>();
        }

        // A UI element that fades and moves (MenuElement), with the CanvasGroup it fades.
        public static MenuElement Element(string name, Transform parent)
        {
            GameObject go = Make(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(MenuElement));
            Set(go.GetComponent<MenuElement>(), "_canvasGroup", go.GetComponent<CanvasGroup>());
            return go.GetComponent<MenuElement>();
        }
    }
}
