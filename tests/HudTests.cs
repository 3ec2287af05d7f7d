// The HUD, menus and presentation: the HUD's values, the tab menu, an error prompt, the appearance on
// the race model, the pool, and a map instance's day and night.
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    /// <summary>
    /// Builds the single-player setup every test here shares. It starts the test game, creates a
    /// character named Keeper in slot 0, enters the game with that character and lets two seconds
    /// pass before returning the player.
    /// </summary>
    static Player Solo()
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Keeper");
        Player player = TestGame.EnterGame(0);
        TestGame.Seconds(2);
        return player;
    }
    /// <summary>
    /// Reads the text of a UI Text field on the given owner, looked up by field name through
    /// TestGame.Field, so the tests can check HUD fields by name.
    /// </summary>
    static string Text(object owner, string field) => TestGame.Field<Text>(owner, field).text;

    /// <summary>
    /// Compares the HUD labels with live player state wherever a value comes from status or stats,
    /// so health and mana follow those components. A new character is expected at level 1 with
    /// experience shown as 0 (0.00%).
    /// </summary>
    [Fact]
    public void The_HUD_shows_the_main_players_values()
    {
        Player player = Solo();
        InGameUI hud = InGameUI._current;
        StatusEntity status = player.GetComponent<StatusEntity>();
        StatStruct stats = player.GetComponent<PlayerStats>()._statStruct;
        Assert.Equal("Keeper", Text(hud, "_text_mainPlayerNickname"));
        Assert.Equal("Lv. 1 Novice", Text(hud, "_text_mainPlayerClassInfo"));
        Assert.Equal($"{status._currentHealth}", Text(hud, "_text_currentHealthCounter"));
        Assert.Equal($"{stats._maxHealth}", Text(hud, "_text_maxHealthCounter"));
        Assert.Equal($"{stats._maxMana}", Text(hud, "_text_maxManaCounter"));
        Assert.Equal("0 (0.00%)", Text(hud, "_text_experienceCounter"));
        Assert.Equal("Sanctum", TestGame.Field<TMPro.TextMeshProUGUI>(hud, "_text_sceneCardName").text);
        Assert.Equal("FPS: 60 | RTT: 0ms", Text(hud, "fpsCounter"));
        Assert.Equal(1f, TestGame.Field<CanvasGroup>(hud, "_baseCanvasGroup").alpha);

        // One second passes after adding the currency before the counter is read, so the check
        // allows time for the HUD to refresh rather than expecting it on the same frame.
        player.GetComponent<PlayerInventory>().AddCurrency(5);
        TestGame.Seconds(1);
        Assert.Equal("5", Text(hud, "_text_currencyCounter"));

        // In this test, the position alone is what brings up the context prompt; three frames
        // after the move, it must be enabled and read TELEPORT.
        TestGame.Move(player, new Vector3(0f, 1f, 23.5f));
        TestGame.Frames(3);
        Assert.True(TestGame.Field<MenuElement>(hud, "_contextPromptElement").isEnabled);
        Assert.Equal("TELEPORT", Text(hud, "_contextPromptText"));
        // Any error collected during the test fails it, even when every shown value matched.
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_stat_menu_key_opens_the_tab_menu_whose_cells_are_stepped_through()
    {
        Player player = Solo();
        TabMenu menu = TabMenu._current;
        // The key is held for two frames and released for two more to make one full press. The
        // same press is repeated further down and must close the menu and clear the player's UI
        // flag.
        EngineHost.SetKey(InputControlManager.current.statMenu, true);
        TestGame.Frames(2);
        EngineHost.SetKey(InputControlManager.current.statMenu, false);
        TestGame.Frames(2);
        Assert.True(menu._isOpen);
        Assert.True(player._inUI);
        var cells = TestGame.Field<TabMenuCell[]>(menu, "_menuCells");
        // After one step, the second cell is enabled and the first is not, and the next-cell
        // button is labelled with the third cell's tag, the cell one more step would reach.
        menu.SelectNextCell();
        TestGame.Frames(2);
        Assert.True(cells[1]._menuCellElement.isEnabled);
        Assert.False(cells[0]._menuCellElement.isEnabled);
        Assert.Equal(cells[2]._menuCell_tag, TestGame.Field<Button>(menu, "_button_nextCell").GetComponentInChildren<Text>().text);
        // The cell's canvas alpha is read only after a second and compared to two decimal places,
        // so a fade that is still settling near 1 passes.
        TestGame.Seconds(1);
        Assert.Equal(1f, TestGame.Field<CanvasGroup>(cells[1]._menuCellElement, "_canvasGroup").alpha, 2);
        EngineHost.SetKey(InputControlManager.current.statMenu, true);
        TestGame.Frames(2);
        EngineHost.SetKey(InputControlManager.current.statMenu, false);
        TestGame.Frames(2);
        Assert.False(menu._isOpen);
        Assert.False(player._inUI);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void An_error_prompt_shows_its_message_and_fades()
    {
        Solo();
        // The message must appear at once at full alpha. After five seconds, the alpha only needs
        // to be below 0.05, not exactly zero.
        ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
        CanvasGroup group = TestGame.Field<CanvasGroup>(ErrorPromptTextManager.current, "errorPromptGroup");
        Assert.Equal("Full", TestGame.Field<Text>(ErrorPromptTextManager.current, "errorPromptText").text);
        Assert.Equal(1f, group.alpha);
        TestGame.Seconds(5);
        Assert.True(group.alpha < 0.05f);
    }

    [Fact]
    public void The_appearance_is_applied_to_the_race_model()
    {
        Player player = Solo();
        PlayerVisual visual = player.GetComponent<PlayerVisual>();
        // The saved profile must match the model: width and height weights become the x and y of
        // the armature scale with z at 1, and muzzle weight, skin hue and ear index must be equal.
        PlayerAppearance_Profile saved = ProfileDataManager._current._characterFile._appearanceProfile;
        Assert.NotNull(visual._playerRaceModel);
        Assert.Equal(visual._raceModelObject.transform.parent, TestGame.Field<Transform>(visual, "_raceModelContainer"));
        Assert.Equal(new Vector3(saved._widthWeight, saved._heightWeight, 1f), visual._playerRaceModel._armatureTransform.localScale);
        Assert.Equal(saved._muzzleWeight, visual._playerRaceModel._muzzleWeight);
        Assert.Equal(saved._setSkinColorProfile._hue, visual._playerRaceModel._setSkinColorProfile._hue);
        Assert.Equal(saved._setEar, visual._playerRaceModel._SetEarIndex);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_pool_hands_out_a_floating_number_and_takes_it_back()
    {
        Player player = Solo();
        GameManager._current.Spawn_FloatingText("+12", player.netIdentity, FloatTextColor.Exp, 2f);
        // The spawned number is found as the active object in the damageNumber pool, so this
        // relies on no other number from that pool being active at that moment.
        GameObject number = PoolManager._current.objectPools.Find(p => p._poolTag == "damageNumber")._objectPool.Find(o => o.activeSelf);
        Assert.Equal("+12", number.GetComponentInChildren<TMPro.TextMeshPro>().text);
        Assert.Equal(player.transform, number.GetComponent<FloatingValue>()._setFollowObject);
        // After two seconds, the number must be inactive again, and the next damageNumber request
        // must return that same object, which shows it was reused.
        TestGame.Seconds(2);
        Assert.False(number.activeSelf);
        Assert.Same(number, PoolManager._current.RequestObject("damageNumber", 1f));

        GameObject[] hits = new GameObject[5]; // the fifth past the pool's four, made, for the time asked too
        // Each blockHit asks for two seconds. At 1.5 seconds, all five must still be active, and
        // at 2.5 seconds, all must be off.
        for (int i = 0; i < hits.Length; i++) hits[i] = PoolManager._current.RequestObject("blockHit", 2f);
        TestGame.Seconds(1.5f);
        Assert.All(hits, h => Assert.True(h.activeSelf));
        TestGame.Seconds(1f);
        Assert.All(hits, h => Assert.False(h.activeSelf));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_map_instance_turns_between_day_and_night_on_its_cycle()
    {
        Solo();
        MapInstance hub = GameManager._current._loadedHubScene;
        // The night flag is recorded and must differ 13 seconds later, so the hub's cycle has to
        // switch within that time.
        bool night = hub._isCurrentlyNight;
        TestGame.Seconds(13);
        Assert.NotEqual(night, hub._isCurrentlyNight);
        Launcher.Blanks.Set(hub, "_directionalLightObj", null); // a map without a directional light
        // With the light cleared, ten frames must pass without any collected error.
        TestGame.Frames(10);
        Assert.Empty(TestGame.Errors);
    }
}
