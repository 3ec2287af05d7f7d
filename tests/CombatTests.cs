// Combat and creeps, solo in the Outer Field: a test a job, then the damage and threat rules. Animation
// events belong to clips (art): the tests call them as the clips would (the player's hitbox, projectile, force and
// dash events, a creep's attack hitbox, the slime's jump).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class CombatTests
{

    /// <summary>
    /// Read each time, so it follows the bindings of the game the test started.
    /// </summary>
    static KeyCode Attack => InputControlManager.current.attack;

    // Solo play, then through the hub's portal into the Outer Field once its three creeps are out, plain ones (no roll of
    // 0 to 99 is at most a chance of -1); before runs first and may set a special override's chance again.
    static Player Field(Action before = null)
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Fighter");
        // Each run takes a free port for the host's transport, so tests running side by side do
        // not share one.
        AtlyssNetworkManager._current.GetComponent<Mirror.TelepathyTransport>().port = (ushort)TestGame.FreePort();
        // The override chances are set before entering, since the Field's creeps are rolled as
        // they spawn.
        foreach (ScriptableCreep creep in Resources.LoadAll<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP"))
            foreach (SpecialCreepOverride special in creep._specialCreepOverrides) special._specialCreepOverrideChance = -1;
        before?.Invoke();
        Player player = TestGame.EnterGame(0);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active, 5));
        // The hub's portal stands here; the interact key sends the player through it.
        Move(player, new Vector3(0f, 1f, 23.5f), Vector3.forward);
        TestGame.Press(InputControlManager.current.interact);
        // Waits up to 10 s for the Field scene, the in-game state and all three creeps active.
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Field && player._currentGameCondition == GameCondition.In_Game
            && Object.FindObjectsOfType<Creep>().Count(c => c._currentCreepCondition == CreepCondition.Active) == 3, 10));
        return player;
    }
    static void Move(Player player, Vector3 position, Vector3 forward)
    {
        // The rotation is set after the move, and one frame lets the game take in both before the
        // caller's next step.
        TestGame.Move(player, position);
        player.transform.rotation = Quaternion.LookRotation(forward);
        TestGame.Frames(1);
    }
    // what equipping ends with (PlayerEquipment.Apply_EquipItem): the item in its slot
    static void Equip(Player player, string slot, string item) => Equip(player, slot, Resources.Load<ScriptableEquipment>("_ITEM/" + item));
    static void Equip(Player player, string slot, ScriptableEquipment item)
    {
        // First throws when the player has no slot with that tag, failing the test at once.
        EquipData equip = player.GetComponent<PlayerEquipment>()._equips.First(e => e._equipTag == slot);
        equip._scriptableEquip = item;
        equip._heldItem = new ItemData { _itemName = equip._scriptableEquip._itemName, _statStruct = equip._scriptableEquip._statArray };
        // Two frames for the new item to be picked up before the caller acts.
        TestGame.Frames(2);
    }
    // a bow whose one projectile is a particle effect
    static ScriptableWeapon ParticleBow(string projectile)
    {
        // The short bow's weapon type and mesh make it equip and fire as a bow.
        ScriptableWeapon bow = ScriptableObject.CreateInstance<ScriptableWeapon>(), shortBow = Resources.Load<ScriptableWeapon>("_ITEM/weapon_shortBow");
        (bow._itemName, bow.weaponType, bow.weaponMesh) = (projectile + " Bow", shortBow.weaponType, shortBow.weaponMesh);
        bow._weaponProjectiles = new[] { EngineHost.BuildPrefab(() => new GameObject(projectile, typeof(ParticleSystem), typeof(DamageCollider))) };
        return bow;
    }
    // a combat stat condition, found by its name as the data's are
    static ScriptableCombatStatCondition Condition(string name, float duration, StatStruct addition)
    {
        var condition = ScriptableObject.CreateInstance<ScriptableCombatStatCondition>();
        (condition._conditionName, condition._duration, condition._statStructAddition) = (name, duration, addition);
        // Listed in the game manager's cache, so a lookup by name finds it as it finds the data's
        // conditions.
        TestGame.Field<System.Collections.Generic.List<ScriptableCondition>>(GameManager._current, "_cachedScriptableConditions").Add(condition);
        return condition;
    }
    /// <summary>
    /// First throws when no creep of that base name is out.
    /// </summary>
    static Creep Creep(string name) => Object.FindObjectsOfType<Creep>().First(c => c._creepBaseName == name);
    static StatusEntity Status(Component c) => c.GetComponent<StatusEntity>();
    static PlayerModelAnimManager Clips(Player player) => player.GetComponentInChildren<PlayerModelAnimManager>();
    /// <summary>
    /// The texts of the floating numbers now shown, which the asserts look for damage, "miss" or
    /// "blocked" in.
    /// </summary>
    static string[] Floating() => Object.FindObjectsOfType<FloatingValue>().Select(f => f.GetComponentInChildren<TMPro.TextMeshPro>().text).ToArray();
    // the player some way before the creep, facing it
    static void Face(Player player, Creep creep, float distance)
        => Move(player, Vector3.Scale(creep.transform.position + creep.transform.forward * distance, new Vector3(1f, 0f, 1f)) + Vector3.up, -creep.transform.forward);
    // frames in which a slime's jump clip, once begun, calls its event (which sets the next jump's cooldown)
    static void Run(float seconds)
    {
        // One frame per sixtieth of a second, as the seconds in these tests' comments assume.
        for (int f = 0; f < seconds * 60f; f++)
        {
            // The jump's event fires only while a jump is on and its cooldown has run out, so it
            // is called once per jump as the clip would.
            foreach (JumperCreep jumper in Object.FindObjectsOfType<JumperCreep>())
                if (TestGame.Field<bool>(jumper, "_isJumpAttacking") && TestGame.Field<float>(jumper, "_currentCooldownRate") <= 0f) jumper.Behavior_OnAttack();
            TestGame.Frames(1);
        }
    }
    // the attack key, the swing clip opening the hitbox, and the weapon's cooldown
    static void Swing(Player player)
    {
        TestGame.Press(Attack);
        Clips(player).Init_HitboxCollider();
        // 0.85 s outlasts the sword's swing cooldown of 0.8 s, so the next Swing starts a new one.
        Run(0.85f);
    }
    // the player before a creep whose attack clip opens its hitbox, again while the player evades (2 %)
    static void CreepHit(Creep creep, Player player)
    {
        Collider box = creep._creepObject.GetComponentInChildren<DamageCollider>(true).GetComponent<Collider>();
        StatusEntity self = Status(player);
        int health = self._currentHealth, stamina = self._currentStamina;
        // Up to three tries, stopping at the first that costs health or at least 10 stamina (a
        // block), so one evade does not fail the caller.
        for (int i = 0; i < 3 && self._currentHealth == health && self._currentStamina > stamina - 10; i++)
        {
            // The player is faced again on each try, wherever the last one left the player.
            Face(player, creep, 3f);
            // The hitbox is open for three frames, as the creep's attack clip would open and close
            // it.
            box.enabled = true;
            TestGame.Frames(3);
            box.enabled = false;
        }
    }
    // the clip's event again while the creep evades (< 1 %)
    static void Landed(StatusEntity target, Action attack)
    {
        int health = target._currentHealth;
        // Three tries so one evade does not fail the test, but one of them must land.
        for (int i = 0; i < 3 && target._currentHealth == health; i++) attack();
        Assert.True(target._currentHealth < health);
    }

    [Fact]
    public void Sword_bow_and_staff_attacks_hit_a_creep()
    {
        Player player = Field();
        PlayerCombat combat = player.GetComponent<PlayerCombat>();
        Creep boar = Creep("Rageboar");
        StatusEntity health = Status(boar);
        Equip(player, "Weapon", "weapon_woodenSword");
        Face(player, boar, 3f);
        TestGame.Press(Attack); // unsheathes, and swings at once
        Assert.Equal((WeaponSheathCondition.Unsheathed, SwingState.Swing_Two, PlayerAction.Attacking), (combat._currentSheathCondition, combat._currentSwingState, player._currentPlayerAction));
        // Twelve frames give the hitbox time to touch the boar and close again.
        Landed(health, () => { Clips(player).Init_HitboxCollider(); TestGame.Frames(12); });
        // A plain Rageboar starts at 85 health, so the missing health is the number shown.
        Assert.Contains((85 - health._currentHealth).ToString(), Floating());
        Assert.Equal(player, boar._playerTagged);
        Assert.False(combat._meleeHitBox.enabled); // closed after the weapon type's hitbox time
        Run(0.65f); // the swing cooldown (0.8 s) passes, the combo (1.08 s) holds
        Swing(player);
        Assert.Equal(SwingState.Swing_Three, combat._currentSwingState);
        Swing(player);
        Assert.Equal(SwingState.Swing_One, combat._currentSwingState);
        // The hitbox is opened twice, six frames apart; the second keeps it open at frame 12 and
        // it is shut by frame 18.
        Clips(player).Init_HitboxCollider();
        TestGame.Frames(6);
        Clips(player).Init_HitboxCollider(); // a quick second swing: its hitbox stays its own time
        TestGame.Frames(6);
        Assert.True(combat._meleeHitBox.enabled);
        TestGame.Frames(6);
        Assert.False(combat._meleeHitBox.enabled);

        Equip(player, "Weapon", "weapon_shortBow");
        // The key is held, not pressed, so the bow stays attacking while the player is faced.
        EngineHost.SetKey(Attack, true);
        Face(player, boar, 8f);
        Assert.Equal(PlayerAction.Attacking, player._currentPlayerAction);
        Landed(health, () =>
        {
            // The event fires projectile slot 0; the arrow is found by its pool object's name.
            Clips(player).Init_RangedWeaponAttack(0);
            ProjectileObject arrow = Object.FindObjectsOfType<ProjectileObject>().First(p => p.name == "_projectile_arrow");
            Assert.True(TestGame.Until(() => !arrow.gameObject.activeSelf, 1)); // back in its pool once it hit
        });
        EngineHost.SetKey(Attack, false);

        Equip(player, "Weapon", "weapon_oakStaff");
        int mana = Status(player)._currentMana;
        TestGame.Seconds(1f);
        EngineHost.SetKey(Attack, true);
        // Holding the key 2.2 s charges the staff up to its third swing state.
        TestGame.Seconds(2.2f);
        Assert.True(combat._isChargingWeapon && combat._currentSwingState == SwingState.Swing_Three);
        EngineHost.SetKey(Attack, false);
        TestGame.Frames(1);
        Assert.False(combat._isChargingWeapon);
        Face(player, boar, 8f);
        // The charged swing state picks which projectile the event fires.
        Landed(health, () => { Clips(player).Init_RangedWeaponAttack((int)combat._currentSwingState); TestGame.Seconds(0.5f); });
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "_hitEffect_Fire");
        Assert.Equal(mana, Status(player)._currentMana); // weapon attacks cost no mana as written; skills do

        // The array is read once; the asserts below show each equip reuses it in place.
        ParticleSystem[] particles = TestGame.Field<ParticleSystem[]>(combat, "_rangeProjectileParticles");
        Equip(player, "Weapon", ParticleBow("_projectile_spark")); // one projectile for three slots
        Assert.Equal("_projectile_spark(Clone)", particles[0].name);
        Equip(player, "Weapon", ParticleBow("_projectile_ember"));
        Assert.Equal("_projectile_ember(Clone)", particles[0].name);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_shield_blocks_a_hit_the_alt_weapon_swaps_in_and_the_weapon_is_sheathed()
    {
        Player player = Field();
        PlayerCombat combat = player.GetComponent<PlayerCombat>();
        StatusEntity self = Status(player);
        Equip(player, "Weapon", "weapon_woodenSword");
        Equip(player, "Alt Weapon", "weapon_shortBow");
        Equip(player, "Shield", "shield_woodenBuckler");
        // Z unsheathes; Mouse1, held, raises the shield.
        TestGame.Press(KeyCode.Z);
        EngineHost.SetKey(KeyCode.Mouse1, true);
        TestGame.Seconds(1f);
        Assert.True(combat._isBlocking);
        int stamina = self._currentStamina;
        CreepHit(Creep("Rageboar"), player);
        // A blocked hit leaves health at 100 and costs 10 stamina.
        Assert.Equal((100, stamina - 10), (self._currentHealth, self._currentStamina));
        Assert.Contains("blocked", Floating());
        EngineHost.SetKey(KeyCode.Mouse1, false);
        TestGame.Seconds(1f);
        Assert.False(combat._isBlocking);

        TestGame.Seconds(6f); // the command buffer after unsheathing (0.65 drained at a tenth a second)
        // Q swaps to the alt weapon, whose item shows after one frame.
        TestGame.Press(KeyCode.Q);
        Assert.True(combat._isUsingAltWeapon);
        TestGame.Frames(1);
        Assert.Equal("Short Bow", combat._equippedWeapon._itemName);
        // The buffer is waited out again before Z, which now sheathes.
        TestGame.Seconds(6.5f);
        TestGame.Press(KeyCode.Z);
        Assert.Equal(WeaponSheathCondition.Sheathed, combat._currentSheathCondition);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_hit_shows_its_damage_and_skills_apply_conditions_that_tick_show_and_expire()
    {
        Player player = Field();
        StatusEntity self = Status(player);
        Creep boar = Creep("Rageboar");
        CreepHit(boar, player);
        Assert.True(self._currentHealth < 100);
        // The player starts at 100 health, so the missing health is the number shown.
        Assert.Contains((100 - self._currentHealth).ToString(), Floating());

        ScriptableSkill mend = Resources.Load<ScriptableSkill>("_SKILL/skill_mend");
        // The skill's input and behaviour are called on slot 0 as casting it would.
        mend.Init_SkillInput(self, 0);
        mend.Init_SkillBehavior(self, 0);
        TestGame.Frames(1);
        // 42 mana is left after the cast, which the later check compares against.
        Assert.Equal(42, self._currentMana);
        Assert.Equal("Mend", Assert.Single(self._appliedConditions)._scriptableCondition._conditionName);
        ConditionListDataEntry entry = Assert.Single(InGameUI._current._conditionDataEntries);
        TestGame.Seconds(1f);
        // One second in, Mend's counter reads 4.
        Assert.Equal("4", TestGame.Field<Text>(entry, "_conditionDurationCounter").text);
        // Mend heals back to 100 and then ends within 4 s each.
        Assert.True(TestGame.Until(() => self._currentHealth == 100, 4));
        Assert.True(TestGame.Until(() => self._appliedConditions.Count == 0, 4));
        Assert.Empty(InGameUI._current._conditionDataEntries);

        PlayerStats stats = player.GetComponent<PlayerStats>();
        PlayerMove move = player.GetComponent<PlayerMove>();
        float speed = move._movSpeed;
        foreach (string name in new[] { "combatStatCondition_bulwark", "movementCondition_haste", "polymorphCondition_critter" })
            Resources.Load<ScriptableCondition>("_CONDITION/" + name).Apply_ConditionToEntity(self);
        TestGame.Frames(1);
        // Bulwark adds 4 defense and haste 8 speed, with one entry per condition.
        Assert.Equal((4, speed + 8f, 3), (stats._bonusStatStruct._defense, move._movSpeed, InGameUI._current._conditionDataEntries.Count));
        ScriptableCombatStatCondition guard = Condition("Guard", 10f, new StatStruct { _attack = 2 });
        // Guard ends on a hit, as the critter form does.
        guard._cancelOnHit = true;
        guard.Apply_ConditionToEntity(self);
        TestGame.Frames(1);
        CreepHit(boar, player); // the critter form and the guard end on a hit
        Assert.DoesNotContain(self._appliedConditions, c => c._scriptableCondition._cancelOnHit);
        // Haste runs out within 9 s and Bulwark within 5 s more.
        Assert.True(TestGame.Until(() => move._movSpeed == speed, 9));
        Assert.True(TestGame.Until(() => stats._bonusStatStruct._defense == 0, 5));
        Assert.True(self._currentMana > 42); // regenerating since 7.5 s after it was spent

        // a creep's conditions run out as a player's do; one ending leaves the other's bonus and the creep's other stats
        Resources.Load<ScriptableCondition>("_CONDITION/combatStatCondition_bulwark").Apply_ConditionToEntity(Status(boar));
        Condition("Ward", 1f, new StatStruct { _attack = 2 }).Apply_ConditionToEntity(Status(boar));
        TestGame.Frames(1);
        // Ward's 2 on an attack of 8 makes 10; once Ward ends, the attack is 8 again and defense
        // and crit chance stay as they were.
        Assert.Equal((10, 7, 2f), (boar._creepStatStruct._attack, boar._creepStatStruct._defense, boar._creepStatStruct._critChance));
        Assert.True(TestGame.Until(() => Status(boar)._appliedConditions.Count == 1, 3));
        Assert.Equal((8, 7, 2f), (boar._creepStatStruct._attack, boar._creepStatStruct._defense, boar._creepStatStruct._critChance));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_player_at_zero_health_dies_and_releasing_returns_it_to_the_hub_restored()
    {
        Player player = Field();
        StatusEntity self = Status(player);
        Creep boar = Creep("Rageboar");
        (boar._parentCreepSpawner, boar._aggroedNetObj) = (null, player.netIdentity); // a creep spawned without a spawner, after the player
        // At 1 health the next hit kills.
        self.Change_Health(1);
        CreepHit(boar, player);
        // Death empties the mana and writes the death to the host console.
        Assert.Equal((PlayerCondition.Dead, 0), (player._currentPlayerCondition, self._currentMana));
        Assert.Contains("Fighter has died.", TestGame.Field<Text>(HostConsole._current, "_consoleTextField").text);
        TestGame.Frames(2);
        Assert.False(boar._isDeAggroed); // given up where it is
        DeathPromptManager prompt = Object.FindObjectOfType<DeathPromptManager>();
        // The prompt is hidden at death and shown with its release button usable after 1.5 s.
        Assert.False(TestGame.Field<MenuElement>(prompt, "_deathPromptElement").isEnabled);
        TestGame.Seconds(1.5f);
        Assert.True(TestGame.Field<MenuElement>(prompt, "_deathPromptElement").isEnabled && TestGame.Field<Button>(prompt, "_releaseSoulButton").interactable);
        prompt.Init_ReleaseSoul();
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Hub && player._currentPlayerCondition == PlayerCondition.Active, 10));
        // Releasing restores 100 health and 50 mana at the hub's start, within 1.5 of (0, 1, 0).
        Assert.Equal((100, 50), (self._currentHealth, self._currentMana));
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), player.transform.position) < 1.5f);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Creeps_spawn_wander_see_chase_attack_and_die_for_experience_and_coins_then_respawn()
    {
        Player player = Field(() =>
        {
            // A chance of 100 makes the boar always roll its first override.
            Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/creep_rageboar")._specialCreepOverrides[0]._specialCreepOverrideChance = 100;
            // Without a health bar; checked on the first swing below.
            Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/creep_slime")._showHealthBar = false;
        });
        Creep boar = Creep("Rageboar"), slime = Creep("Slime");
        Assert.Equal((1, 40, "Slime"), (slime._creepLevel, Status(slime)._currentHealth, slime._creepDisplayName));
        Assert.Equal((true, "Elder Rageboar", 5, 180), (boar._isSpecialCreep, boar._creepDisplayName, boar._creepLevel, Status(boar)._currentHealth)); // its override's
        Assert.Equal("Leather Cap", boar.GetComponent<ItemDropEntity>()._itemDrops[0]._item._itemName);
        Assert.IsType<JumperCreep>(slime._creepBehavior);
        Transform wander = slime._pathFindCtrl._target; // the wander point the slime walks to, moved now and then
        Vector3 point = wander.position;
        // The wander point moves within 13 s.
        Assert.True(TestGame.Until(() => wander.position != point, 13));

        // Twenty ahead of the boar and facing it, so the boar sees the player and chases.
        Move(player, boar.transform.position + boar.transform.forward * 20f, -boar.transform.forward);
        Assert.True(TestGame.Until(() => boar._aggroedNetObj == player.netIdentity, 5));
        Assert.True(TestGame.Until(() => boar._pathFindCtrl._isStoppedAndNearTarget && Vector3.Distance(boar.transform.position, player.transform.position) < 7f, 10));
        var combatCreep = (CombatCreep)boar._creepBehavior;
        Assert.True(TestGame.Until(() => TestGame.Field<float>(combatCreep, "_currentAttackRateBuffer") > 2.9f, 4)); // an attack clip began
        Launcher.Blanks.Set(combatCreep, "_randomizeSwingState", false); // then its clips in turn, up to its three swings
        Assert.True(TestGame.Until(() => TestGame.Field<SwingState>(combatCreep, "_currentSwingState") == SwingState.Swing_Three, 7));
        Assert.True(TestGame.Until(() => TestGame.Field<SwingState>(combatCreep, "_currentSwingState") == SwingState.Swing_One, 4));
        CreepHit(boar, player);
        Assert.True(Status(player)._currentHealth < 100);

        player.GetComponent<PlayerTargeting>()._targetedEntity = Status(slime);
        TestGame.Frames(2);
        TargetInfoDisplayManager target = TargetInfoDisplayManager._current;
        Assert.Equal(("Slime (lv-1)", 1f), (TestGame.Field<Text>(target, "_targetNameField").text, TestGame.Field<CanvasGroup>(target, "_displayGroup").alpha));
        Equip(player, "Weapon", "weapon_woodenSword");
        PlayerStats stats = player.GetComponent<PlayerStats>();
        // Up to 40 swings until the slime dies; the other creeps are moved off each time so only
        // the slime is struck.
        for (int i = 0; i < 40 && slime._currentCreepCondition != CreepCondition.Dead; i++)
        {
            foreach (Creep other in Object.FindObjectsOfType<Creep>().Where(c => c != slime && c != boar))
                other.transform.position = slime.transform.position + Vector3.right * 25f; // out of the swings' reach, each time it wanders back
            Face(player, slime, 3f);
            Swing(player);
            // The target bar's fill is health over the slime's 40.
            if (i == 0) Assert.Equal(Status(slime)._currentHealth / 40f, TestGame.Field<Image>(target, "_targetHealthFill").fillAmount);
            if (i == 0) Assert.False(TestGame.Field<GameObject>(Status(slime), "_healthBarObject").activeSelf); // a slime shows no health bar
        }
        Assert.Equal(CreepCondition.Dead, slime._currentCreepCondition);
        // Level 1 needs 100 × 1.12 = 112 experience; a quarter of that is 28.
        Assert.Equal((int)(0.25f * (int)(100 * Mathf.Pow(1.12f, 1))), stats._currentExp); // 25 % of the level's experience by the table
        Assert.True(TestGame.Until(() => player.GetComponent<PlayerInventory>()._currentCurrency > 0, 3)); // its coins, tagged to the player
        // The target display hides once the slime is dead, and the slime is back at full 40 within
        // 5 s.
        Assert.Equal(0f, TestGame.Field<CanvasGroup>(target, "_displayGroup").alpha);
        Assert.True(TestGame.Until(() => slime._currentCreepCondition == CreepCondition.Active, 5));
        Assert.Equal(40, Status(slime)._currentHealth);

        // a spawner by distance takes its creeps away while no player is near, and brings as many back
        CreepSpawner spawner = slime._parentCreepSpawner;
        Launcher.Blanks.Set(spawner, "_spawnByDistance", true);
        Launcher.Blanks.Set(spawner, "_distanceDetectionRadius", 30f);
        // 60 away is past the 30 radius, so both slimes go; back at the spawner, both return.
        Move(player, spawner.transform.position + new Vector3(60f, 1f, 0f), Vector3.forward);
        Assert.True(TestGame.Until(() => !Object.FindObjectsOfType<Creep>().Any(c => c._creepBaseName == "Slime"), 2));
        Move(player, spawner.transform.position + Vector3.up, Vector3.forward);
        Assert.True(TestGame.Until(() => Object.FindObjectsOfType<Creep>().Count(c => c._creepBaseName == "Slime" && c._currentCreepCondition == CreepCondition.Active) == 2, 10));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_crate_takes_a_hit_a_swing_and_breaks_on_the_third()
    {
        Player player = Field();
        Equip(player, "Weapon", "weapon_woodenSword");
        BreakableObject crate = Object.FindObjectOfType<BreakableObject>();
        GameObject[] looks = TestGame.Field<GameObject[]>(crate, "_objectVisualObjects");
        Move(player, new Vector3(8f, 1f, 0f), Vector3.forward);
        // Z unsheathes; four swings show the hit count and the shown look stop at 3, the broken
        // one.
        TestGame.Press(KeyCode.Z);
        for (int hit = 1; hit <= 4; hit++)
        {
            Swing(player);
            Assert.Equal(Math.Min(hit, 3), crate._currentHit);
            Assert.Equal(Math.Min(hit, 3), Array.FindIndex(looks, l => l.activeSelf));
        }
        // Once broken, the crate's collider is off.
        Assert.False(TestGame.Field<Collider>(crate, "_breakableCollider").enabled);

        // a crate as the component comes, one look and one hit: the hit breaks it and hides its look
        var plain = new GameObject("_plainCrate", typeof(BoxCollider), typeof(BreakableObject)).GetComponent<BreakableObject>();
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(plain.gameObject, crate.gameObject.scene);
        plain.transform.position = crate.transform.position;
        // Kinematic so it stays where placed; its collider is set before Fill leaves the rest
        // blank.
        plain.GetComponent<Rigidbody>().isKinematic = true;
        Launcher.Blanks.Set(plain, "_breakableCollider", plain.GetComponent<BoxCollider>());
        Launcher.Blanks.Fill(plain.gameObject);
        Swing(player);
        Assert.Equal(1, plain._currentHit);
        Assert.False(TestGame.Field<GameObject[]>(plain, "_objectVisualObjects")[0].activeSelf);
        Assert.Empty(TestGame.Errors);
    }

    // Damage rules: attack squared over attack plus defense, give or take 3, at least 1; a critical hit adds the
    // attack and its bonus; a weapon force knocks the creep back; frames of invulnerability make a hit miss; a creep's
    // hitbox spares creeps.
    [Fact]
    public void Damage_follows_attack_and_defense_criticals_force_invulnerability_and_sides()
    {
        Player player = Field();
        Creep boar = Creep("Rageboar"), slime = Creep("Slime");
        StatusEntity health = Status(boar);
        Equip(player, "Weapon", "weapon_woodenSword");
        PlayerStats stats = player.GetComponent<PlayerStats>();
        StatStruct st = stats._statStruct;
        // Crit chance 0 rules out critical hits for the first check.
        st._critChance = 0f;
        stats.Network_statStruct = st;
        // With the boar's defense of 3, an attack of 9 gives 81 / 12 = 6.
        int a = st._attack, hit = a * a / (a + 3);
        Face(player, boar, 3f);
        TestGame.Press(KeyCode.Z);
        Landed(health, () => { Clips(player).Init_HitboxCollider(); TestGame.Frames(12); });
        // Damage is that value give or take 3, and never under 1.
        Assert.InRange(85 - health._currentHealth, Math.Max(1, hit - 3), hit + 3);

        st._critChance = 100f;
        stats.Network_statStruct = st;
        // A critical hit adds the attack plus its critical bonus on top.
        int before = health._currentHealth, bonus = (int)(a + st._criticalAttackBonus);
        Clips(player).Set_WeaponForce(2); // the third swing's force, 20
        Face(player, boar, 3f);
        Landed(health, () => { Clips(player).Init_HitboxCollider(); TestGame.Frames(2); });
        Assert.InRange(before - health._currentHealth, Math.Max(1, hit - 3) + bonus, hit + 3 + bonus);
        Assert.Contains("Critical!", Floating());
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "critHit");
        Assert.True(boar._creepRB.velocity.y > 0.5f && boar._pathFindCtrl._disablePathing); // knocked back

        // A trigger dealing a fixed 7, placed on the boar once the player has stepped 10 back out
        // of the way.
        DamageCollider pure = new GameObject("_pureDamage", typeof(BoxCollider), typeof(DamageCollider)).GetComponent<DamageCollider>();
        pure.GetComponent<BoxCollider>().isTrigger = true;
        Launcher.Blanks.Set(pure, "_isPureDamage", true);
        Launcher.Blanks.Set(pure, "_damage", 7);
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(pure.gameObject, boar.gameObject.scene);
        before = health._currentHealth;
        Move(player, player.transform.position - boar.transform.forward * 10f, -boar.transform.forward);
        pure.transform.position = boar.transform.position;
        TestGame.Frames(2);
        Assert.Equal(before - 7, health._currentHealth); // pure damage, as it is
        Object.Destroy(pure.gameObject);

        StatusEntity self = Status(player);
        // Ten frames let the earlier hits settle before the next check.
        TestGame.Frames(10);
        slime.transform.position = boar.transform.position + boar.transform.forward * 6.5f; // behind the player, in the boar's reach
        Clips(player).Init_IFrameTime(1f); // the dash clip's invulnerable frames
        CreepHit(boar, player);
        // No damage lands through the invulnerable frames, and the boar's hitbox leaves the slime
        // at 40.
        Assert.Equal(100, self._currentHealth);
        Assert.Contains("miss", Floating());
        Assert.Equal(40, Status(slime)._currentHealth);
        // One second lets the invulnerable frames run out, so the next hit lands.
        TestGame.Seconds(1f);
        CreepHit(boar, player);
        Assert.True(self._currentHealth < 100);
        Assert.Empty(TestGame.Errors);
    }

    // Threat: an attacker new to a creep gets its threat once, the others lose what one gains, and 140 or the most
    // threat takes the aggro; a creep led past its distance from the spawner gives up, heals, goes home and cannot be hurt.
    [Fact]
    public void Threat_picks_the_target_and_a_creep_too_far_from_its_spawner_gives_up()
    {
        // A give-up distance of 25 makes the slime, moved 60 from the spawner below, lead the boar
        // past it.
        Player player = Field(() => Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/creep_rageboar")._deAggroThreshold = 25f);
        Creep boar = Creep("Rageboar"), slime = Creep("Slime");
        StatusEntity health = Status(boar);
        Equip(player, "Weapon", "weapon_woodenSword");
        Face(player, boar, 3f);
        TestGame.Press(KeyCode.Z);
        Landed(health, () => { Clips(player).Init_HitboxCollider(); TestGame.Frames(12); });
        // A new attacker gets a threat of 5, once.
        Assert.Equal(5f, Assert.Single(boar._creepThreatSlots)._currentThreat);
        Assert.Equal(player.netIdentity, boar._aggroedNetObj);
        // The slime gains 150 and the player loses as much, 5 - 150 = -145, so the slime takes the
        // aggro and becomes the path target.
        boar.Add_Threat(slime.netIdentity, 150f);
        TestGame.Frames(1);
        Assert.Equal(new[] { -145f, 150f }, boar._creepThreatSlots.Select(t => t._currentThreat));
        Assert.Equal(slime.netIdentity, boar._aggroedNetObj);
        Assert.Equal(slime.transform, boar._pathFindCtrl._target);

        // 60 behind the spawner, past the boar's 25.
        slime.transform.position = boar._parentCreepSpawner.transform.position + new Vector3(0f, 3f, -60f);
        Assert.True(TestGame.Until(() => boar._isDeAggroed, 10));
        TestGame.Frames(1);
        Assert.Empty(boar._creepThreatSlots);
        // Giving up clears all threat and heals the boar to its full 85.
        Assert.Equal(85, health._currentHealth);
        Face(player, boar, 3f);
        // A hit while it gives up does no damage.
        Clips(player).Init_HitboxCollider();
        TestGame.Frames(2);
        Assert.Equal(85, health._currentHealth);
        Assert.True(TestGame.Until(() => !boar._isDeAggroed, 10)); // home again
        Assert.True(Vector3.Distance(boar.transform.position, boar._parentCreepSpawner.transform.position) < 11f);
        Assert.Empty(TestGame.Errors);
    }
}
