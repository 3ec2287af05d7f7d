// The main menu: host settings, menu conditions, character creation, character select and delete, each
// pressed through the methods the menu's buttons, fields and sliders call; then the rules they rest on.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the main menu through the same methods its buttons, fields and sliders call. It reads the
/// results from private UI fields by reflection, from the profile files on disk and from the
/// network state. Select and Creation are components beside the menu manager. SelectSlot puts the
/// character select screen into a host mode and selects one slot, and the select, delete and enter
/// tests build on it. Each test starts a fresh game, or restarts on the same data folder to check
/// what was saved, and ends by asserting that no errors were logged.
/// </summary>
public class MenuTests
{
    static MainMenuManager Menu => MainMenuManager._current;
    static CharacterSelectManager Select => Menu.GetComponent<CharacterSelectManager>();
    static CharacterCreationManager Creation => Menu.GetComponent<CharacterCreationManager>();
    static T Field<T>(object target, string name) => TestGame.Field<T>(target, name);
    /// <summary>
    /// The path of a slot's character file under the data folder; Saved parses that file with
    /// JsonUtility.
    /// </summary>
    static string SlotFile(int slot) => Path.Combine(TestGame.DataPath, "profileCollections", "atl_characterProfile_" + slot);
    static CharacterFile Saved(int slot) => JsonUtility.FromJson<CharacterFile>(File.ReadAllText(SlotFile(slot)));
    /// <summary>
    /// The list's entries, inactive ones included.
    /// </summary>
    static CharacterSelectListDataEntry[] Entries => Field<Transform>(Select, "_characterSelectListContent").GetComponentsInChildren<CharacterSelectListDataEntry>(true);
    /// <summary>
    /// Reads as "nickname | info", such as "Zell | Lv. 1 Freelancer" or "Empty Slot | -".
    /// </summary>
    static string EntryText(int slot) => Field<Text>(Entries[slot], "_characterNicknameText").text + " | " + Field<Text>(Entries[slot], "_characterInfoText").text;
    static bool Interactable(object target, string button) => Field<Selectable>(target, button).interactable;

    static void Type(string field, string text) => Field<InputField>(Menu, field).text = text;
    /// <summary>
    /// In the order the host settings test types them: name, password, port, max connections, then
    /// three message lines.
    /// </summary>
    static string[] HostFields => new[] { "_serverNameInput", "_serverPasswordInput", "_serverPortInput", "_serverMaxConnectionsInput", "_serverMotd1Input", "_serverMotd2Input", "_serverMotd3Input" };
    static string[] HostFieldTexts => HostFields.Select(f => Field<InputField>(Menu, f).text).ToArray();

    // the character select screen in a host mode, with a slot selected
    static void SelectSlot(int slot, int hostMode = 0)
    {
        Menu.Set_HostMode(hostMode);
        Menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        Entries[slot].Select_CharacterData();
        TestGame.Frames(2);
    }

    /// <summary>
    /// Typed host settings are saved, and an unsaved change is dropped when the menu condition
    /// changes. A restart loads the settings into the fields and the network manager, and hosting
    /// with them listens on the saved port.
    /// </summary>
    [Fact]
    public void Host_settings_are_saved_loaded_back_after_a_restart_and_hosted_with()
    {
        TestGame.Start();
        int port = TestGame.FreePort();
        string[] typed = { "Realm", "secret", port.ToString(), "4", "Hello", "Be nice", "Have fun" };
        for (int i = 0; i < typed.Length; i++) Type(HostFields[i], typed[i]);
        Menu.Save_HostSettingsToProfile();
        // Typed but not saved: returning to the main menu puts the saved name back.
        Type("_serverNameInput", "unsaved");
        Menu.Set_MenuCondition((int)MainMenuCondition.MainMenu);
        Assert.Equal(typed, HostFieldTexts);

        TestGame.Start(TestGame.DataPath);
        Assert.Equal(typed, HostFieldTexts);
        AtlyssNetworkManager network = AtlyssNetworkManager._current;
        Assert.Equal(new[] { "Realm", "secret", "Hello", "Be nice", "Have fun" }, new[] { network._serverName, network._serverPassword, network._serverMotd1, network._serverMotd2, network._serverMotd3 });
        Assert.Equal(4, network.maxConnections);
        Assert.Equal(port, network.GetComponent<TelepathyTransport>().port);

        TestGame.CreateCharacter(0, "Host");
        SelectSlot(0, hostMode: 1);
        Select.Select_CharacterFile();
        Assert.True(TestGame.Until(() => NetworkServer.active && NetworkClient.isConnected));
        TestGame.Frames(2);
        // A plain TCP connection to the saved port succeeds, so the host is listening there.
        using (var client = new TcpClient()) client.Connect(IPAddress.Loopback, port);
        Assert.False(network._inSoloMode);
        // The host console shows the saved name, password, port and max connections.
        Assert.Equal(new[] { "Realm", "Password: secret", $"Port: {port} (TCP)", "Connections: 1 / 4" },
            new[] { "_serverNameText", "_serverPasswordText", "_serverPortText", "_serverConnectionsText" }.Select(t => Field<Text>(HostConsole._current, t).text));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Menu_conditions_show_their_objects_the_host_mode_names_the_start_and_quit_ends_the_program()
    {
        TestGame.Start();
        GameObject[] shown = { Field<GameObject>(Menu, "_mainMenuParentObject"), Field<GameObject>(Menu, "_mainMenuCanvasObject"), Menu._characterMenuParentObject,
            Menu._characterSelectUIObject, Menu._characterCreationUIObject, Menu._inGameUIObject, Menu._inGameMenuUIObject };
        // Each string reads the seven objects in the order of shown, with 1 for active. Condition
        // 1 shows the character menu parent and the select screen, and 2 swaps select for
        // creation. Condition 3 shows none, 5 shows the two in-game objects, and the last row
        // checks that returning to 0 restores the main menu. The main menu camera is on only for
        // condition 0.
        var expected = new (int condition, string active)[] { (0, "1100000"), (1, "0011000"), (2, "0010100"), (3, "0000000"), (5, "0000011"), (0, "1100000") };
        foreach (var (condition, active) in expected)
        {
            Menu.Set_MenuCondition(condition);
            TestGame.Frames(2);
            Assert.Equal(active, string.Concat(shown.Select(o => o.activeSelf ? "1" : "0")));
            Assert.Equal(condition == 0, Field<Camera>(Menu, "_mainMenuCamera").enabled);
        }
        Menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        // Host modes 2, 1 and 0 each set their own name in the select screen's header.
        foreach (var (mode, header) in new[] { (2, "Join Game"), (1, "Host Game"), (0, "Singleplayer") })
        {
            Menu.Set_HostMode(mode);
            TestGame.Frames(1);
            Assert.Equal(header, Field<Text>(Select, "_gameModeTypeHeader").text);
        }
        Assert.Empty(TestGame.Errors);
        Menu.Quit_Game();
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void Character_creation_shows_the_choices_on_the_race_model_and_writes_them_to_the_slot()
    {
        TestGame.Start();
        Menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        // Slot 2 is empty, so creation writes there.
        Entries[2].Select_CharacterData();
        Menu.Set_MenuCondition((int)MainMenuCondition.CharacterCreation);
        Creation.SelectRace(1);
        Creation.RandomizeAll();
        Creation.DefaultAll();
        Creation.SelectBodyPreset_Female();
        Field<Slider>(Creation, "_bodySlider_height").value = 1.1f;
        Field<Slider>(Creation, "_hueSlider").value = 90f;
        PlayerRaceModel model = Creation._raceDisplayModels[1];
        // These are the next ear and hair indices, wrapping to 0 past the last: with 3 ears and
        // ear 2 set, ear becomes 0. Each Apply method called with 1 must land on these indices.
        int ear = (model._SetEarIndex + 1) % model._earDisplays.Length, hair = (model._SetHairIndex + 1) % model._hairStyles.Length;
        foreach (string apply in new[] { "Ear", "Eye", "Mouth", "Hair", "Misc", "Tail", "Texture" })
            typeof(CharacterCreationManager).GetMethod("Apply_" + apply + "Value").Invoke(Creation, new object[] { 1 });
        Creation.SelectCustomizationTab(3);
        Creation.Apply_WeaponValue(1);
        Creation.Apply_ChestpieceValue(1);
        Creation.Apply_LeggingsValue(-1);
        Creation.Apply_ArmorDyeValue(1);
        TestGame.Seconds(0.5f);
        Assert.False(Interactable(Creation, "_createCharacterButton"));   // no name yet

        var equip = model.GetComponent<RaceModelEquipDisplay>();
        // Only race 1's model is shown, and the header names that race.
        Assert.Equal(new[] { false, true }, Creation._raceDisplayModels.Select(m => m.gameObject.activeSelf));
        Assert.Equal("Poon", Field<Text>(Creation, "_raceDescriptionHeader").text);
        // Height 1.1 scales the armature's y. After the female preset, the bottom blend shape
        // reads 35.5, the same value that is saved.
        Assert.Equal(new Vector3(1f, 1.1f, 1f), model._armatureTransform.localScale);
        Assert.Equal(35.5f, model._baseBodyMesh.GetBlendShapeWeight(1));
        Assert.True(model._earDisplays[ear].transform.parent.gameObject.activeSelf);
        Assert.True(model._hairStyles[hair].gameObject.activeSelf);
        Assert.Equal((1, 90f, true), (equip._chestDyeIndex, model._setSkinColorProfile._hue, Field<MenuElement[]>(Creation, "_customizationTabs")[3].isEnabled));
        Assert.Contains(equip._backWeaponRenders.Concat(equip._rightHandWeaponRenders).Concat(equip._leftHandWeaponRenders), r => r.gameObject.activeSelf);

        // A name enables the create button. Creating returns to character select and writes slot
        // 2.
        Field<InputField>(Creation, "_characterNameInputField").text = "Bram";
        TestGame.Frames(1);
        Assert.True(Interactable(Creation, "_createCharacterButton"));
        Creation.CreateCharacter();
        TestGame.Frames(2);

        Assert.Equal(MainMenuCondition.CharacterSelect, Menu._mainMenuCondition);
        CharacterFile file = Saved(2);
        PlayerAppearance_Profile look = file._appearanceProfile;
        Assert.False(file._isEmptySlot);
        Assert.Equal(("Bram", "Poon", 1), (file._nickName, look._setRaceTag, file._statsProfile._currentLevel));
        // The saved appearance holds the slider, preset and hue values shown on the model.
        Assert.Equal((1.1f, 35.5f, 12f, 90f, true), (look._heightWeight, look._bottomWeight, look._boobWeight, look._setSkinColorProfile._hue, look._displayBoobs));
        Assert.Equal((ear, hair, 1, 1), (look._setEar, look._setHairStyle, look._chestDyeIndex, look._legsDyeIndex));
        StatStruct stats = file._statsProfile._baseStatStruct;
        // The base stats shown on the creation counters are the saved ones, each from 1 to 5.
        Assert.Equal(new[] { "_attackStatCounter", "_defenseStatCounter", "_magicAttackStatCounter", "_rangedAttackStatCounter" }.Select(c => Field<Text>(Creation, c).text),
            new[] { stats._attack, stats._defense, stats._magicAttack, stats._rangedAttack }.Select(s => s.ToString()));
        Assert.All(new[] { stats._attack, stats._defense, stats._magicAttack, stats._rangedAttack }, s => Assert.InRange(s, 1, 5));
        // The starting inventory for race 1: three Health Potions, plus a worn Leather Top,
        // Leather Pants and Short Bow.
        Assert.Equal(new[] { ("Health Potion", false, 3), ("Leather Top", true, 1), ("Leather Pants", true, 1), ("Short Bow", true, 1) },
            file._inventoryProfile.Select(i => (i._itemName, i._isEquipped, i._quantity)));
        Assert.Equal("Bram | Lv. 1 Freelancer", EntryText(2));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Character_select_lists_shows_deletes_and_enters_the_selected_character()
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Nix", race: 0);
        TestGame.CreateCharacter(1, "Tova", race: 1);
        SelectSlot(1);
        // Seven slots are listed, and the third is empty.
        Assert.Equal(7, Entries.Length);
        Assert.Equal(new[] { "Nix | Lv. 1 Freelancer", "Tova | Lv. 1 Freelancer", "Empty Slot | -" }, new[] { 0, 1, 2 }.Select(EntryText));
        // Selecting Tova marks her entry. Race 1's model then shows her saved width, height,
        // bottom weight and ear, with a weapon in the right hand.
        Assert.True(Field<Image>(Entries[1], "_selectedImage").enabled);
        CharacterFile tova = Saved(1);
        PlayerRaceModel model = Creation._raceDisplayModels[1];
        Assert.Equal(new[] { false, true }, Creation._raceDisplayModels.Select(m => m.gameObject.activeSelf));
        Assert.Equal(new Vector3(tova._appearanceProfile._widthWeight, tova._appearanceProfile._heightWeight, 1f), model._armatureTransform.localScale);
        Assert.Equal(tova._appearanceProfile._bottomWeight, model._baseBodyMesh.GetBlendShapeWeight(1));
        Assert.True(model._earDisplays[tova._appearanceProfile._setEar].transform.parent.gameObject.activeSelf);
        Assert.Contains(model.GetComponent<RaceModelEquipDisplay>()._rightHandWeaponRenders, r => r.gameObject.activeSelf);
        // On a used slot, create is off while delete and enter are on; after the delete, these
        // swap.
        Assert.Equal((false, true, true), (Interactable(Select, "_characterCreateButton"), Interactable(Select, "_characterDeleteButton"), Interactable(Select, "_enterGameButton")));

        Select.Init_DeleteCharacterPrompt(true);
        // The exact nickname enables the confirm button.
        Field<InputField>(Select, "_characterDeleteConfirmInput").text = "Tova";
        TestGame.Frames(1);
        Assert.True(Interactable(Select, "_characterDeleteConfirmButton"));
        Select.Init_DeleteCharacter();
        TestGame.Frames(2);
        Assert.True(Saved(1)._isEmptySlot);
        Assert.Equal("Empty Slot | -", EntryText(1));
        Assert.All(Creation._raceDisplayModels, m => Assert.False(m.gameObject.activeSelf));
        Assert.Equal((true, false, false), (Interactable(Select, "_characterCreateButton"), Interactable(Select, "_characterDeleteButton"), Interactable(Select, "_enterGameButton")));

        // In join mode, entering opens the join server element and hides the select screen without
        // starting a client.
        SelectSlot(0, hostMode: 2);
        Select.Select_CharacterFile();
        TestGame.Frames(2);
        Assert.True(Menu._joinServerElement.isEnabled);
        Assert.False(Menu._characterSelectUIObject.activeSelf);
        Assert.False(NetworkClient.active);

        // The join element is closed before solo mode is tried.
        Menu._joinServerElement.isEnabled = false;
        // In solo mode, entering starts a server that does not listen and marks the game as solo.
        SelectSlot(0, hostMode: 0);
        Select.Select_CharacterFile();
        Assert.True(TestGame.Until(() => Menu._mainMenuCondition == MainMenuCondition.In_Game));
        Assert.True(NetworkServer.active && NetworkServer.dontListen && AtlyssNetworkManager._current._inSoloMode);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Empty_and_used_slots_are_kept_in_their_files_and_listed_after_a_restart()
    {
        TestGame.Start();
        // A fresh start writes files for all seven slots, each of them empty.
        Assert.All(Enumerable.Range(0, 7), slot => Assert.True(Saved(slot)._isEmptySlot));
        TestGame.CreateCharacter(3, "Zell");
        // After a restart, slot 3 lists Zell, and selecting it loads her file into the profile
        // manager. Selecting empty slot 4 hides every race model.
        TestGame.Start(TestGame.DataPath);
        SelectSlot(3);
        Assert.Equal("Zell | Lv. 1 Freelancer", EntryText(3));
        Assert.Equal("Zell", ProfileDataManager._current._characterFile._nickName);
        Assert.Single(Creation._raceDisplayModels, m => m.gameObject.activeSelf);
        Assert.Equal((false, true), (Interactable(Select, "_characterCreateButton"), Interactable(Select, "_enterGameButton")));
        SelectSlot(4);
        Assert.Equal("Empty Slot | -", EntryText(4));
        Assert.All(Creation._raceDisplayModels, m => Assert.False(m.gameObject.activeSelf));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Delete_confirmation_needs_the_exact_nickname_and_a_cancel_keeps_the_file()
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Nix");
        SelectSlot(0);
        Select.Init_DeleteCharacterPrompt(true);
        // Empty text, lower case, a trailing space and a prefix all keep the confirm button off,
        // so the match is exact and case-sensitive.
        foreach (string typed in new[] { "", "nix", "Nix ", "Ni" })
        {
            Field<InputField>(Select, "_characterDeleteConfirmInput").text = typed;
            TestGame.Frames(1);
            Assert.False(Interactable(Select, "_characterDeleteConfirmButton"));
        }
        // While the prompt is open, every select button and every slot entry is disabled.
        Assert.Equal((false, false, false, false), (Interactable(Select, "_characterCreateButton"), Interactable(Select, "_characterDeleteButton"), Interactable(Select, "_enterGameButton"), Interactable(Select, "_returnButton")));
        Assert.All(Entries, e => Assert.False(e._characterFileSelectButton.interactable));

        // Cancelling clears the typed text, enables the buttons again and keeps the file.
        Select.Init_DeleteCharacterPrompt(false);
        TestGame.Frames(1);
        Assert.Equal(string.Empty, Field<InputField>(Select, "_characterDeleteConfirmInput").text);
        Assert.Equal((true, true), (Interactable(Select, "_enterGameButton"), Entries[1]._characterFileSelectButton.interactable));
        Assert.Equal("Nix", Saved(0)._nickName);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Host_settings_that_are_not_numbers_are_not_saved()
    {
        TestGame.Start();
        string[] saved = HostFieldTexts;
        // A port with a letter, an empty port, or a word for max connections makes the whole save
        // fail. After the menu condition reset, even the renamed server shows its saved name
        // again.
        foreach (var (field, typed) in new[] { ("_serverPortInput", "77a7"), ("_serverPortInput", ""), ("_serverMaxConnectionsInput", "four") })
        {
            Type("_serverNameInput", "Renamed");
            Type(field, typed);
            Menu.Save_HostSettingsToProfile();
            Menu.Set_MenuCondition((int)MainMenuCondition.MainMenu);
            Assert.Equal(saved.Skip(1).Prepend("Renamed"), HostFieldTexts);
        }
        // Spaces around a number are accepted: the port saves as 7000 and the field shows "7000".
        Type("_serverPortInput", " 7000 ");
        Menu.Save_HostSettingsToProfile();
        Assert.Equal(7000, ProfileDataManager._current._hostSettingsProfile._serverPort);
        Assert.Equal("7000", Field<InputField>(Menu, "_serverPortInput").text);
        Assert.Empty(TestGame.Errors);
    }
}
