// Stats and skills: experience and levels, attribute points, classes, the skill library, ranks, loadout,
// casting from the action bar, the saved profiles and the skill tooltip; then the rules they rest on.
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test plays a solo character named Caster and works on stats and skills through the stats
/// menu, the action bar, key presses and server commands called directly.
/// </summary>
public class SkillTests
{
    /// <summary>
    /// race picks the character's race, which sets the skill library: race 0 gives Mend then
    /// Quickstep, race 1 Mend then Bulwark.
    /// </summary>
    static Player Solo(int race = 0)
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Caster", race);
        return Enter();
    }

    /// <summary>
    /// Enter is shared with tests that edit the file or restart TestGame before entering; it takes
    /// a free port, enters slot 0 and waits for the player to be Active.
    /// </summary>
    static Player Enter()
    {
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)TestGame.FreePort();
        Player player = TestGame.EnterGame(0);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active, 5));
        TestGame.Frames(2);
        return player;
    }

    /// <summary>
    /// Each loop gives what is left to the threshold from a source at the player's own level, so
    /// each gain makes exactly one level: 100 at level 1 with 0 exp, then 125 at level 2. Two
    /// frames pass before the caller asserts.
    /// </summary>
    static void LevelTo(Player player, int level)
    {
        PlayerStats stats = player.GetComponent<PlayerStats>();
        while (stats._currentLevel < level) stats.GainExp(stats._statStruct._maxExp - stats._currentExp, stats._currentLevel);
        TestGame.Frames(2);
    }


    static void ToggleMenu() => TestGame.Press(InputControlManager.current.statMenu, 1, 1);
    static string Text(object owner, string field) => TestGame.Field<Text>(owner, field).text;
    /// <summary>
    /// Prompt reads the error prompt text, where refusals such as "On Cooldown" or "Cannot Attune
    /// Here" appear.
    /// </summary>
    static string Prompt => Text(ErrorPromptTextManager.current, "errorPromptText");
    static string Log => Text(HostConsole._current, "_consoleTextField");
    /// <summary>
    /// Attribute and Skill cast menu entries by index; in these tests attribute 2 raises mana,
    /// attribute 3 is Vitality and skill 0 is Mend.
    /// </summary>
    static AttributeListDataEntry Attribute(int i) => (AttributeListDataEntry)TabMenu._current._statsCell._listDataEntries[i];
    static SkillListDataEntry Skill(int i) => (SkillListDataEntry)TabMenu._current._skillsCell._listDataEntries[i];
    /// <summary>
    /// Attributes returns the four attribute values in menu order; SlotSkill gives null for an
    /// empty loadout slot.
    /// </summary>
    static int[] Attributes(Player player) => player.GetComponent<PlayerStats>()._playerAttributes.Select(a => a._attributeValue).ToArray();
    static string SlotSkill(Player player, int slot) => player.GetComponent<PlayerCasting>()._skillLoadoutSlots[slot]._scriptSkill?._skillName;

    static void RankUp(int skill) { Skill(skill).Init_UpgradeSkillRank(); TestGame.Frames(2); }   // a click on the rank-up button

    // Drags the skill's entry onto an action bar slot and lets go of the mouse there.
    static void Drag(int skill, int slot)
    {
        // The mouse button stays down from the start of the drag until the pointer is over the
        // slot, where its release drops the skill.
        EngineHost.SetKey(KeyCode.Mouse0, true);
        Skill(skill).Init_DragSkillIcon();
        TestGame.Frames(1);
        ActionBarManager._current.Init_SkillToolTip(slot); // the pointer enters the slot
        TestGame.Frames(1);
        EngineHost.SetKey(KeyCode.Mouse0, false);
        TestGame.Frames(2);
        ActionBarManager._current.Disable_SkillToolTip();
        TestGame.Seconds(0.4f); // the cell's command buffer
    }

    [Fact]
    public void Experience_raises_the_level_at_the_threshold_with_its_effect_text_points_and_stats()
    {
        Player player = Solo();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        // The level-1 threshold is 100: 60 stays below it, and a second 60 makes 120, so the level
        // rises to 2 with 20 carried over and a threshold of 125.
        Assert.Equal(100, stats._statStruct._maxExp);
        stats.GainExp(60, 1);
        Assert.Equal((1, 60), (stats._currentLevel, stats._currentExp));
        stats.GainExp(60, 1);
        TestGame.Frames(2);
        Assert.Equal((2, 20, 125), (stats._currentLevel, stats._currentExp, stats._statStruct._maxExp));
        // The new level brings 2 attribute points and 1 skill point.
        Assert.Equal((2, 1), (stats._currentAttributePoints, stats._currentSkillPoints));
        // the attributes (3 points each) count from level 2: vitality 8 health a point, mind 5 mana
        Assert.Equal((124, 65), (stats._statStruct._maxHealth, stats._statStruct._maxMana));
        // Health is filled to the new maximum of 124.
        Assert.Equal(124, player.GetComponent<StatusEntity>()._currentHealth);
        Assert.True(player.GetComponent<PlayerVisual>()._levelupEffect.isEmitting);
        // "+60 EXP" floats as a TextMeshPro value, and the game logic messages and console log
        // report the gain and the level.
        Assert.Contains(Object.FindObjectsOfType<FloatingValue>(), f => f.GetComponentInChildren<TMPro.TextMeshPro>().text == "+60 EXP");
        var chat = player.GetComponent<ChatBehaviour>()._gameLogicMessages;
        Assert.Contains("Gained experience. (+60)", chat);
        Assert.Contains("<color=yellow><b>You are now level 2!</b></color>", chat);
        Assert.Contains("Caster leveled up to 2.", Log);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Attribute_points_are_projected_in_the_stats_menu_and_applied_through_the_command()
    {
        Player player = Solo();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        LevelTo(player, 2);
        ToggleMenu();
        StatsMenuCell cell = TabMenu._current._statsCell;
        Assert.Equal("Vitality", Attribute(3)._dataNameText.text);
        // Two pending points on Vitality use up level 2's two points, so the counter shows 0,
        // projected health is +16 (2 × 8) and attribute 0 can no longer be raised.
        Attribute(3).Init_ApplyAttributePoint();
        Attribute(3).Init_ApplyAttributePoint();
        TestGame.Frames(2);
        Assert.Equal("0", Text(cell, "_statsCell_attributePointCounter"));
        Assert.Equal("124 <color=lime>+(16)</color>", Text(cell, "_statsCell_maxHealthCounter"));
        Assert.False(Attribute(0)._attributeButton_singlePoint.interactable);
        // Moving one pending point from Vitality to attribute 0 projects +8 health and +1 attack.
        Attribute(3).Init_RemoveAttributePoint();
        Attribute(0).Init_ApplyAttributePoint();
        TestGame.Frames(2);
        Assert.Equal("124 <color=lime>+(8)</color>", Text(cell, "_statsCell_maxHealthCounter"));
        Assert.Equal($"{stats._statStruct._attack} <color=lime>+(1)</color>", Text(cell, "_statsCell_attackCounter"));
        Assert.True(TestGame.Field<Button>(cell, "_statsCell_applyAttributePointsButton").interactable);
        int attack = stats._statStruct._attack;
        // Applying commits the pending points: the attributes become 4, 3, 3, 4, health 132 and
        // attack one higher, and the counter shows no projection.
        cell.Apply_AttributePoints();
        TestGame.Frames(2);
        Assert.Equal(new[] { 4, 3, 3, 4 }, Attributes(player));
        Assert.Equal(0, stats._currentAttributePoints);
        Assert.Equal((132, attack + 1), (stats._statStruct._maxHealth, stats._statStruct._attack));
        Assert.Equal("132", Text(cell, "_statsCell_maxHealthCounter"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_class_id_is_kept_in_the_profile_and_a_player_without_a_class_object_shows_the_empty_class()
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Caster");
        // The class ID is written into the profile before entering; the player keeps it while the
        // menu and HUD show Novice, and it is still in the file after the level-up.
        ProfileDataManager._current._characterFiles[0]._statsProfile._baseClassID = "Fighter";
        Player player = Enter();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        Assert.Equal("Fighter", stats._currentBaseClassID);
        Assert.Equal("Novice", Text(TabMenu._current._statsCell, "_statsCell_baseClassTag"));
        LevelTo(player, 2);
        Assert.Equal("Fighter", ProfileDataManager._current._characterFiles[0]._statsProfile._baseClassID);
        Assert.Equal("Lv. 2 Novice", Text(InGameUI._current, "_text_mainPlayerClassInfo"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Skills_come_from_the_race_are_ranked_up_with_skill_points_and_dragged_into_the_loadout()
    {
        Player player = Solo(1);
        PlayerCasting casting = player.GetComponent<PlayerCasting>();
        // Race 1's library holds Mend then Bulwark; reaching level 3 gives 2 skill points.
        Assert.Equal(new[] { "Mend", "Bulwark" }, casting._skillLibrary.Select(s => s._skillName));
        LevelTo(player, 3);
        ToggleMenu();
        Assert.Equal("[Rank 0 / 2]", Text(Skill(1), "_skillRankText"));
        // Ranking a skill from 0 to 1 puts it into the first free slot: Bulwark, ranked first,
        // takes slot 0 and Mend slot 1, using both points.
        RankUp(1);
        Assert.Equal("[Rank 1 / 2]", Text(Skill(1), "_skillRankText"));
        Assert.Equal("Bulwark", SlotSkill(player, 0));
        RankUp(0);
        Assert.Equal("Mend", SlotSkill(player, 1));
        Assert.Equal("0", Text(TabMenu._current._skillsCell, "_skillsCell_skillPointCounter"));

        // Dragging Mend onto slot 4 moves it and empties slot 1; dragging Bulwark onto slot 4
        // replaces Mend, empties slot 0 and leaves Mend out of the loadout.
        Drag(0, 4);
        Assert.Equal(("Mend", null), (SlotSkill(player, 4), SlotSkill(player, 1)));
        Drag(1, 4);
        Assert.Equal(("Bulwark", null), (SlotSkill(player, 4), SlotSkill(player, 0)));
        Assert.False(casting._playerSkillStructs[0]._isAppliedToLoadout);

        // Clearing empties every slot but keeps both skills at rank 1.
        TabMenu._current._skillsCell.Clear_SkillLoadout();
        TestGame.Frames(2);
        Assert.All(casting._skillLoadoutSlots, s => Assert.Null(s._scriptSkill));
        Assert.Equal(new[] { 1, 1 }, casting._playerSkillStructs.Select(s => s._rank));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_skill_is_cast_from_the_action_bar_with_its_cast_time_mana_cost_cooldown_and_effect()
    {
        Player player = Solo();
        LevelTo(player, 2);
        // Level 2's single skill point ranks up Mend, which lands in slot 0 with hotkey "1" and a
        // mana cost of 8.
        RankUp(0);
        StatusEntity status = player.GetComponent<StatusEntity>();
        PlayerCasting casting = player.GetComponent<PlayerCasting>();
        ActionBarManager bar = ActionBarManager._current;
        TestGame.Frames(1);
        Assert.Equal(("1", "8"), (TestGame.Field<Text[]>(bar, "_actionSlotHotkeys")[0].text, TestGame.Field<Text[]>(bar, "_actionSlotManaCounters")[0].text));
        // Pressing 1 starts the cast at once: 8 of the 65 mana is spent, the cast bar shows Mend
        // and the channel effect plays.
        TestGame.Press(KeyCode.Alpha1, 1, 1);
        Assert.True(casting._isCasting);
        Assert.Equal(65 - 8, status._currentMana);
        Assert.True(TestGame.Field<GameObject>(bar, "_castBarObject").activeSelf);
        Assert.Equal("Mend", Text(bar, "_castBarTag"));
        ParticleSystem Effect(string name) => TestGame.Field<ParticleSystem>(casting._playerCastEffect, name);
        Assert.True(Effect("_channelEffect").isEmitting);
        // The cast takes 1 second: still casting after 0.5, done after 1.1, when the cast effect
        // replaces the channel effect and the Mend condition is applied.
        TestGame.Seconds(0.5f);
        Assert.True(casting._isCasting);
        TestGame.Seconds(0.6f);
        Assert.False(casting._isCasting);
        Assert.False(TestGame.Field<GameObject>(bar, "_castBarObject").activeSelf);
        Assert.Equal((false, true), (Effect("_channelEffect").isEmitting, Effect("_castEffect").isEmitting));
        Assert.Contains(status._appliedConditions, c => c._scriptableCondition._conditionName == "Mend");
        // The 12-second cooldown has just begun, so 11 to 12 remain and the slot's cooldown image
        // is nearly full.
        Assert.InRange(casting._skillCoolDowns[0], 11f, 12f);
        Image cooldown = TestGame.Field<Image[]>(bar, "_skillCoolDowns")[0];
        Assert.True(cooldown.enabled);
        Assert.InRange(cooldown.fillAmount, 0.9f, 1f);
        // Pressing again during the cooldown is refused with a prompt and no cast starts.
        TestGame.Press(KeyCode.Alpha1, 1, 1);
        Assert.Equal("On Cooldown", Prompt);
        Assert.False(casting._isCasting);
        // Mend lasts 5 seconds, so after 5 more it is gone.
        TestGame.Seconds(5f);
        Assert.DoesNotContain(status._appliedConditions, c => c._scriptableCondition._conditionName == "Mend");
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_stats_and_skills_profiles_are_saved_in_the_character_file_and_restored_at_the_next_start()
    {
        Player player = Solo();
        LevelTo(player, 2);
        RankUp(0);
        ToggleMenu();
        // Two points go to attribute 2 before level 3, which then adds 2 unspent attribute points
        // and a skill point.
        Attribute(2).Init_ApplyAttributePoint();
        Attribute(2).Init_ApplyAttributePoint();
        TabMenu._current._statsCell.Apply_AttributePoints();
        TestGame.Frames(2);
        LevelTo(player, 3);
        // The rank is already in the in-memory character file before the restart.
        Assert.Equal(1, ProfileDataManager._current._characterFiles[0]._skillsProfile._skillStructs[0]._rank);

        // Restarting TestGame on the same data path makes Enter load the character from the saved
        // file.
        TestGame.Start(TestGame.DataPath);
        player = Enter();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        Assert.Equal((3, 0), (stats._currentLevel, stats._currentExp));
        Assert.Equal((2, 1), (stats._currentAttributePoints, stats._currentSkillPoints));
        Assert.Equal(new[] { 3, 3, 5, 3 }, Attributes(player));
        // Attribute 2 at 5 gives 50 + 5 × 5 = 75 mana.
        Assert.Equal(50 + 5 * 5, stats._statStruct._maxMana);
        Assert.Equal("Mend", SlotSkill(player, 0));
        // Mend's rank limit shows 3, while Bulwark's showed 2.
        Assert.Equal("[Rank 1 / 3]", Text(Skill(0), "_skillRankText"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_skill_tooltip_shows_the_rank_cost_cast_time_cooldown_and_conditions()
    {
        Player player = Solo();
        LevelTo(player, 2);
        RankUp(0);
        ToggleMenu();
        SkillToolTip tip = ToolTipManager._current._skillToolTip;
        // The skills menu tooltip shows the current rank's effect and, for the next rank, the
        // level it requires, in red while not reached.
        Skill(0).Init_SkillToolTipInfo();
        TestGame.Frames(1);
        Assert.Equal(("Mend", "[Rank 1 / 3]"), (tip._toolTipName.text, tip._toolTipSubName.text));
        Assert.Equal(("8 Mana", "1 sec Cast", "12 sec Cooldown"), (Text(tip, "_manaCost"), Text(tip, "_castTime"), Text(tip, "_coolDown")));
        Assert.StartsWith("Support skill. Channel a soothing light", tip._toolTipDescription.text);
        string conditions = Text(tip, "_skillConditionsListing");
        Assert.Contains("[Current Rank 1]</color> \nHeals 6 Health. Lasts for 5 sec. Repeats effect every 1 sec. Refreshes when re-applied.", conditions);
        Assert.Contains("[Next Rank 2]</color> \n<color=red>Requires Lv. 4</color>", conditions);
        Skill(0).Disable_SkillToolTip();
        // The action bar's tooltip for slot 0 leaves out the next rank.
        ActionBarManager._current.Init_SkillToolTip(0);
        TestGame.Frames(1);
        Assert.DoesNotContain("Next Rank", Text(tip, "_skillConditionsListing"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Level_thresholds_follow_the_stat_logics_and_experience_depends_on_the_level_difference()
    {
        Player player = Solo();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        // 300 from a level-1 source gives one level only: 300 − 100 leaves 200 exp at level 2,
        // above the new threshold of 125.
        stats.GainExp(300, 1);
        Assert.Equal((2, 200), (stats._currentLevel, stats._currentExp)); // one level a gain, the rest kept
        // Exp is reset through the network setter so the level-difference cases below start from
        // 0.
        stats.Network_currentExp = 0;
        stats.GainExp(100, 1);
        Assert.Equal(70, stats._currentExp); // a level below: 30 % less
        stats.GainExp(100, 0);
        Assert.Equal(70 + 39, stats._currentExp); // two below: 100 * 0.4f, truncated
        // A level-3 source gives 102, making 211; minus 125 leaves 86 at level 3.
        stats.GainExp(100, 3);
        Assert.Equal((3, 109 + 102 - 125), (stats._currentLevel, stats._currentExp)); // a level above: 2 % more
        Assert.Equal(140, stats._statStruct._maxExp); // floor(100 * 1.12^3)
        // A level-10 source, far above level 3, gives 35 % of 140, which is 49, making 135.
        stats.GainExp(100, 10);
        Assert.Equal(86 + 49, stats._currentExp); // far above: capped at 35 % of the threshold
        // A level-5 source gives 135: 135 + 135 = 270, minus 140 leaves 130 at level 4.
        stats.GainExp(100, 5);
        Assert.Equal((4, 135 + 135 - 140), (stats._currentLevel, stats._currentExp));
        // Writing 99 through the network setter and letting a frame pass shows the clamp.
        stats.Network_currentAttributePoints = 99;
        TestGame.Frames(1);
        Assert.Equal(4 * 2, stats._currentAttributePoints); // points are capped at the level's share

        // Once LevelTo reaches 32, neither a large gain from a level-32 source nor a direct
        // OnLevelUp raises the level, and the exp is left at 0.
        LevelTo(player, 32);
        Assert.Equal(32, stats._currentLevel);
        stats.GainExp(10000, 32);
        stats.OnLevelUp();
        Assert.Equal((32, 0), (stats._currentLevel, stats._currentExp));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Attribute_points_are_spent_only_as_held_and_the_command_refuses_forged_or_excess_points()
    {
        Player player = Solo();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        LevelTo(player, 2);
        // Both calls are refused: the first claims 9 for one point, the second spends 3 points
        // while 2 are held; attributes and points stay unchanged.
        stats.Cmd_ApplyAttributePoints(new[] { 9, 3, 3, 3 }, new[] { 1, 0, 0, 0 });
        stats.Cmd_ApplyAttributePoints(new[] { 6, 3, 3, 3 }, new[] { 3, 0, 0, 0 });
        Assert.Equal(new[] { 3, 3, 3, 3 }, Attributes(player));
        Assert.Equal(2, stats._currentAttributePoints);
        // With 2 points held, a request spending 4 raises only the first two attributes by one
        // each, leaving attribute 3 at 3 and no points.
        stats.Cmd_ApplyAttributePoints(new[] { 4, 4, 3, 5 }, new[] { 1, 1, 0, 2 });
        Assert.Equal(new[] { 4, 4, 3, 3 }, Attributes(player));
        Assert.Equal(0, stats._currentAttributePoints);
        ToggleMenu();
        // With no points left, neither applying nor removing puts an entry into its applying
        // state, and attribute 0 still shows 4.
        Attribute(0).Init_ApplyAttributePoint();
        Attribute(1).Init_RemoveAttributePoint();
        TestGame.Frames(2);
        Assert.False(Attribute(0)._isApplyingAttributePoints || Attribute(1)._isApplyingAttributePoints);
        Assert.Equal("4", Text(Attribute(0), "_attributeValueText"));

        // Level 3 brings 2 points; one pending point leaves the counter at 1.
        LevelTo(player, 3);
        Attribute(3).Init_ApplyAttributePoint();
        TestGame.Frames(2);
        Assert.Equal("1", Text(TabMenu._current._statsCell, "_statsCell_attributePointCounter"));
        ToggleMenu(); // closing the menu cancels the spending
        TestGame.Frames(2);
        Assert.False(Attribute(3)._isApplyingAttributePoints);
        // After the cancel, the menu's phantom count and the held points agree at 2 and nothing
        // was applied.
        Assert.Equal((2, 2), (TabMenu._current._statsCell._phantomAtbPoints, stats._currentAttributePoints));
        Assert.Equal(3, Attributes(player)[3]);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Ranks_need_skill_points_and_the_level_and_stop_at_the_last_and_the_loadout_changes_only_in_safe_zones()
    {
        Player player = Solo();
        PlayerCasting casting = player.GetComponent<PlayerCasting>();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        // At level 1 there are no skill points: the button is disabled and the command leaves the
        // rank at 0.
        Assert.False(TestGame.Field<Button>(Skill(0), "_skillRankUpButton").interactable);
        casting.Cmd_UpgradeSkillRank(0);
        Assert.Equal(0, casting._playerSkillStructs[0]._rank);
        Skill(1).Init_DragSkillIcon(); // rank 0: nothing to drag
        Assert.False(TabMenu._current._skillsCell._isDraggingSkillIcon);

        // Level 3 gives 2 points; the first RankUp spends one and takes Mend to rank 1.
        LevelTo(player, 3);
        RankUp(0);
        Assert.False(TestGame.Field<Button>(Skill(0), "_skillRankUpButton").interactable); // rank 2 needs level 4
        // Both the click on the disabled button and a command for library index 7 fail, so the
        // rank stays 1 with 1 point left.
        RankUp(0);
        casting.Cmd_UpgradeSkillRank(7);
        Assert.Equal((1, 1), (casting._playerSkillStructs[0]._rank, stats._currentSkillPoints));
        // Level 8 adds 5 points, 6 in all; two RankUps reach rank 3 with 4 left, and a further
        // command at the last rank changes nothing.
        LevelTo(player, 8);
        RankUp(0);
        RankUp(0);
        casting.Cmd_UpgradeSkillRank(0);
        Assert.Equal((3, 4), (casting._playerSkillStructs[0]._rank, stats._currentSkillPoints));
        Assert.Equal("[Rank 3 / 3]", Text(Skill(0), "_skillRankText"));
        // Quickstep, ranked from 0, goes to slot 1 because Mend holds slot 0.
        RankUp(1);
        Assert.Equal("Quickstep", SlotSkill(player, 1));

        TestGame.Move(player, new Vector3(0f, 1f, 23.5f)); // through the portal to the field
        TestGame.Frames(3);
        TestGame.Press(InputControlManager.current.interact, 1, 1);
        Assert.True(TestGame.Until(() => player._playerZoneType == ZoneType.Field && player._currentGameCondition == GameCondition.In_Game, 10));
        // In the field zone, the menu refuses dragging and clearing with prompts.
        Skill(0).Init_DragSkillIcon();
        Assert.Equal("Cannot Attune Here", Prompt);
        TabMenu._current._skillsCell.Clear_SkillLoadout();
        Assert.Equal("Cannot clear Skills Here", Prompt);
        // Commands sent directly are refused too: slot 5 stays empty and slots 0 and 1 keep their
        // skills.
        casting.Cmd_AssignSkillToLoadout(0, new SkillStruct { _skillLibraryIndex = 0, _rank = 3, _loadoutIndex = 5, _isAppliedToLoadout = true });
        casting.Cmd_ClearSkillLoadout();
        TestGame.Frames(2);
        Assert.Equal(("Mend", "Quickstep", null), (SlotSkill(player, 0), SlotSkill(player, 1), SlotSkill(player, 5)));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_global_cooldown_and_skill_cooldowns_hold_casts_back_and_an_attack_interrupts_a_cast()
    {
        Player player = Solo(1);
        PlayerCasting casting = player.GetComponent<PlayerCasting>();
        StatusEntity status = player.GetComponent<StatusEntity>();
        // Bulwark is ranked first and takes slot 0; Mend takes slot 1.
        LevelTo(player, 3);
        RankUp(1);
        RankUp(0);
        // Key 1 starts Bulwark; key 2 right after is refused by the global cooldown while Bulwark
        // goes on casting.
        TestGame.Press(KeyCode.Alpha1, 1, 1);
        TestGame.Press(KeyCode.Alpha2, 1, 1);
        Assert.Equal("On Cooldown", Prompt); // the global cooldown
        Assert.Equal("Bulwark", casting._currentCastSkill._skillName);
        TestGame.Seconds(0.25f);
        casting.Cmd_InitSkill("Mend", 0, 1); // a late request while Bulwark channels leaves its cooldown slot alone
        TestGame.Seconds(0.35f);
        // Once Bulwark is done, the bonus defense is 4 and its 30-second cooldown has begun.
        Assert.Equal(4, player.GetComponent<PlayerStats>()._bonusStatStruct._defense);
        Assert.InRange(casting._skillCoolDowns[0], 29f, 30f);

        int mana = status._currentMana;
        // Mend on key 2 starts and is interrupted by an attack 0.3 seconds in; its cooldown stays
        // at 0 and its Mend condition is never applied.
        TestGame.Press(KeyCode.Alpha2, 1, 1);
        Assert.True(casting._isCasting);
        TestGame.Seconds(0.3f);
        TestGame.Press(InputControlManager.current.attack, 1, 1);
        Assert.False(casting._isCasting);
        Assert.Equal("Interrupted", Prompt);
        TestGame.Seconds(1f);
        Assert.Equal((0f, mana - 8), (casting._skillCoolDowns[1], status._currentMana)); // the mana stays spent
        Assert.DoesNotContain(status._appliedConditions, c => c._scriptableCondition._conditionName == "Mend");

        ToggleMenu(); // the keys do nothing in the menu
        // The prompt still reads "Interrupted", so the key press in the menu raised no new prompt.
        TestGame.Press(KeyCode.Alpha2, 1, 1);
        Assert.False(casting._isCasting);
        Assert.Equal("Interrupted", Prompt);
        ToggleMenu();
        // After 30 seconds Bulwark's cooldown is over and key 1 casts again.
        TestGame.Seconds(30f);
        Assert.Equal(0f, casting._skillCoolDowns[0]);
        TestGame.Press(KeyCode.Alpha1, 1, 1);
        Assert.True(casting._isCasting);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_cast_needs_the_mana_and_the_server_refuses_a_cast_that_does_not_match_the_loadout()
    {
        Player player = Solo();
        PlayerCasting casting = player.GetComponent<PlayerCasting>();
        StatusEntity status = player.GetComponent<StatusEntity>();
        LevelTo(player, 2);
        RankUp(0);
        // Mana is brought to 5, under Mend's cost of 8, so the slot's mana counter turns red and
        // the key press is refused.
        status.Change_Mana(5);
        TestGame.Frames(1);
        Assert.Equal(Color.red, TestGame.Field<Text[]>(ActionBarManager._current, "_actionSlotManaCounters")[0].color);
        TestGame.Press(KeyCode.Alpha1, 1, 1);
        Assert.Equal("Not Enough Mana", Prompt);
        Assert.False(casting._isCasting);
        // Each of these commands is refused: too little mana, then, with 40 mana, the wrong slot,
        // a skill not in the slot, and a third argument of 3; the player stays idle at 40.
        casting.Cmd_InitSkill("Mend", 0, 0);
        status.Change_Mana(40);
        casting.Cmd_InitSkill("Mend", 1, 0);
        casting.Cmd_InitSkill("Quickstep", 0, 0);
        casting.Cmd_InitSkill("Mend", 0, 3);
        Assert.Equal((PlayerAction.Idle, 40), (player._currentPlayerAction, status._currentMana));
        // The matching command starts the cast for 8 mana.
        casting.Cmd_InitSkill("Mend", 0, 0);
        Assert.Equal((PlayerAction.Casting, 32), (player._currentPlayerAction, status._currentMana));
        casting.Cmd_InitCastInterrupt();
        casting.Cmd_InitSkill("Mend", 0, 0); // within the global cooldown the command started
        Assert.Equal((PlayerAction.Idle, 32), (player._currentPlayerAction, status._currentMana));
        // After 0.3 seconds the global cooldown is over, and the same command casts again: 32 − 8
        // = 24.
        TestGame.Seconds(0.3f);
        casting.Cmd_InitSkill("Mend", 0, 0);
        Assert.Equal((PlayerAction.Casting, 24), (player._currentPlayerAction, status._currentMana));
        Assert.Empty(TestGame.Errors);
    }
}
