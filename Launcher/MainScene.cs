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
        /// <summary>
        /// Builds the managers first, then the menu and HUD, then the camera rig, and last fills
        /// every still-empty field in the scene.
        /// </summary>
        public static void Build()
        {
            GameObject network = Make("_networkManager", null, typeof(TelepathyTransport), typeof(AtlyssNetworkManager), typeof(MapInstancingManager), typeof(ProfileDataSender));
            var manager = network.GetComponent<AtlyssNetworkManager>();
            manager.playerPrefab = Prefabs.Player;
            // The network library takes the item and creep prefabs that Items and Combat build.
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
            Make("_loadSceneManager", null, typeof(Animator), typeof(LoadSceneManager));
            Make("_eventSystem", null, typeof(EventSystem));

            // Menu.Build returns the MainMenuManager that Hud.Build attaches the HUD and in-game
            // menu to.
            Hud.Build(Menu.Build());
            var cameraRig = Make<CameraFunction>("_cameraRig", null);
            cameraRig._mainCamera = Make("_mainCamera", cameraRig.transform, typeof(Camera), typeof(CameraCollision), typeof(WaterCamera), typeof(AudioLowPassFilter)).GetComponent<Camera>();
            World.Camera(cameraRig);
            Make("_underwaterAudio", cameraRig._mainCamera.transform, typeof(AudioSource));
            Make("_cameraWaterDetector", null, typeof(SphereCollider), typeof(CameraWaterDetector)).GetComponent<SphereCollider>().isTrigger = true;
            Make("_mouseWorldPosition", null, typeof(MouseWorldPosition));
            // The console is filled before the next line reads _consoleInputField, so it holds a
            // blank InputField the listener can attach to if it was empty.
            Fill(network); Fill(console);
            ((UnityEngine.UI.InputField)Get(console.GetComponent<HostConsole>(), "_consoleInputField")).onEndEdit.AddListener(console.GetComponent<HostConsole>().Send_ServerMessage);
            // Fill only replaces empty fields, so the network and console objects, filled above,
            // are left as they are.
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) Fill(root);
        }

        // A UI element that fades and moves (MenuElement), with the CanvasGroup it fades.
        public static MenuElement Element(string name, Transform parent)
        {
            // Wires the element to its own CanvasGroup, the one it fades.
            GameObject go = Make(name, parent, typeof(RectTransform), typeof(CanvasGroup), typeof(MenuElement));
            Set(go.GetComponent<MenuElement>(), "_canvasGroup", go.GetComponent<CanvasGroup>());
            return go.GetComponent<MenuElement>();
        }
    }
}
