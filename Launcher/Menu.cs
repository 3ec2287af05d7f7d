// The main menu's objects in the main scene: MainMenuManager with CharacterSelectManager and
// CharacterCreationManager; the objects Set_MenuCondition shows and hides (the main menu's stage and canvas, the
// character stage with a display model for each race and the select camera, the select and creation canvases),
// each manager's UI on its canvas, and the sliders' ranges.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Launcher.Blanks;
using static Launcher.MainScene;

namespace Launcher
{
    public static class Menu
    {
        public static MainMenuManager Build()
        {
            GameObject menu = Make("_mainMenuManager", null, typeof(MainMenuManager), typeof(CharacterSelectManager), typeof(CharacterCreationManager));
            var mainMenu = menu.GetComponent<MainMenuManager>();
            var select = menu.GetComponent<CharacterSelectManager>();
            var create = menu.GetComponent<CharacterCreationManager>();

            GameObject mainStage = Make("_mainMenuParent", menu.transform), mainCanvas = Make("_mainMenuCanvas", menu.transform);
            GameObject stage = Make("_characterMenuParent", menu.transform);
            GameObject selectCanvas = Make("_characterSelectUI", menu.transform), createCanvas = Make("_characterCreationUI", menu.transform);
            Set(mainMenu, "_mainMenuParentObject", mainStage);
            Set(mainMenu, "_mainMenuCamera", Make<Camera>("_mainMenuCamera", mainStage.transform));
            Set(mainMenu, "_mainMenuCanvasObject", mainCanvas);
            Set(mainMenu, "_mainMenuSelectionBarObject", Make("_mainMenuSelectionBar", mainCanvas.transform));
            mainMenu._characterMenuParentObject = stage;
            mainMenu._characterSelectUIObject = selectCanvas;
            mainMenu._characterCreationUIObject = createCanvas;
            mainMenu._joinServerElement = Element("_joinServerElement", menu.transform);
            Set(mainMenu, "_ipAddressField", Make<InputField>("_ipAddressField", mainMenu._joinServerElement.transform));
            Set(mainMenu, "_passwordField", Make<InputField>("_passwordField", mainMenu._joinServerElement.transform));
            OnCanvas(mainMenu, mainCanvas);

            // the select canvas is what Select_CharacterFile hides; the camera rig turns around the stage, its camera a child
            Set(select, "_characterSelectCanvasObject", selectCanvas);
            Transform rig = Make("_characterSelectCameraRig", stage.transform).transform;
            Make<Camera>("_characterSelectCamera", rig);
            Set(select, "_cameraTransform", rig);
            Set(select, "_characterSelectPrefab", Prefabs.CharacterSelectEntry);
            OnCanvas(select, selectCanvas);

            create._charSelectManager = select;
            create._scriptablePlayerRaces = Resources.LoadAll<ScriptablePlayerRace>("_RACE");
            create._raceDisplayModels = new PlayerRaceModel[create._scriptablePlayerRaces.Length];
            var icons = new Image[create._scriptablePlayerRaces.Length];
            for (int i = 0; i < create._raceDisplayModels.Length; i++)
            {
                create._raceDisplayModels[i] = Object.Instantiate(create._scriptablePlayerRaces[i]._raceModel, stage.transform).GetComponent<PlayerRaceModel>();
                icons[i] = Make<Image>("_raceIcon" + i, createCanvas.transform);
            }
            Set(create, "_raceIcons", icons);
            var tabs = new MenuElement[4];
            for (int i = 0; i < tabs.Length; i++) tabs[i] = Element("_customizationTab" + i, createCanvas.transform);
            Set(create, "_customizationTabs", tabs);
            OnCanvas(create, createCanvas);

            // blend shape weights 0..100 (the presets set 35.5 and 12), scales around the 1 the defaults set, the
            // colour ranges of ColorAdjustShader_Profile, the voice's pitch around 1
            Range(create, 0f, 100f, "_headSlider_muzzle", "_bodySlider_torsoWidth", "_bodySlider_armWidth", "_bodySlider_boobSize", "_bodySlider_bellySize", "_bodySlider_bottomWidth");
            Range(create, 0.8f, 1.2f, "_headSlider_headWidth", "_bodySlider_height", "_bodySlider_width", "_voicePitchSlider");
            Range(create, -360f, 360f, "_hueSlider", "_hairHueSlider", "_miscHueSlider");
            Range(create, -1f, 1f, "_brightnessSlider");
            Range(create, 0f, 2f, "_contrastSlider", "_saturationSlider");
            return mainMenu;
        }

        // the component's still-empty UI fields (text, buttons, fields, sliders, images) as blanks on its canvas
        static void OnCanvas(Component c, GameObject canvas)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType.Namespace == "UnityEngine.UI" && !f.FieldType.IsArray && !(f.GetValue(c) is Object o && o))
                    f.SetValue(c, Blank(f.FieldType, f.Name, canvas));
        }

        static void Range(Component c, float min, float max, params string[] sliders)
        {
            foreach (string name in sliders)
            {
                var slider = (Slider)Get(c, name);
                slider.minValue = min;
                slider.maxValue = max;
            }
        }
    }
}
