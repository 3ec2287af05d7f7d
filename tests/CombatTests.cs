// Combat and creeps (issue 10), played solo in the Outer Field: attacks with a sword, a bow and a staff, blocking,
// swapping and sheathing; health, regeneration and conditions; death and release; creeps from their spawners;
// a breakable crate; then the damage, threat and creep rules. Animation events belong to clips (art): the tests call
// them as the clips would (the player's hitbox, projectile and weapon force events, a creep's attack hitbox, the
// slime's jump).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{


    static KeyCode Attack => InputControlManager.current.attack;

    // Solo play, then through the hub's portal into the Outer Field once its creeps are out; before runs first.
    static Player Field(Action before = null)
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Fighter");
        AtlyssNetworkManager._current.GetComponent<Mirror.TelepathyTransport>().port = (ushort)TestGame.FreePort();
        before?.Invoke();
        Player player = TestGame.EnterGame(0);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active, 5));
        Move(player, new Vector3(0f, 1f, 23.5f), Vector3.forward);
        TestGame.Frames(3);
        Press(InputControlManager.current.interact);
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Field && player._currentGameCondition == GameCondition.In_Game
            && UnityEngine.Object.FindObjectsOfType<Creep>().Count(c => c._currentCreepCondition == CreepCondition.Active) == 3, 10));
        return player;
    }

    static void Move(Player player, Vector3 position, Vector3 forward)
    {
        player.GetComponent<CharacterController>().enabled = false;
        player.transform.SetPositionAndRotation(position, Quaternion.LookRotation(forward));
        player.GetComponent<CharacterController>().enabled = true;
    }
    static void Press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        TestGame.Frames(1);
        EngineHost.SetKey(key, false);
    }
    // what equipping ends with (PlayerEquipment.Apply_EquipItem): the item in its slot
    static void Equip(Player player, string slot, string item)
    {
        EquipData equip = player.GetComponent<PlayerEquipment>()._equips.First(e => e._equipTag == slot);
        equip._scriptableEquip = Resources.Load<ScriptableEquipment>("_ITEM/" + item);
        equip._heldItem = new ItemData { _itemName = equip._scriptableEquip._itemName, _statStruct = equip._scriptableEquip._statArray, _isEquipped = true };
        TestGame.Frames(2);
    }
    static Creep Creep(string name) => UnityEngine.Object.FindObjectsOfType<Creep>().First(c => c._creepBaseName == name);
    static StatusEntity Status(Component c) => c.GetComponent<StatusEntity>();
    static PlayerModelAnimManager Clips(Player player) => player.GetComponentInChildren<PlayerModelAnimManager>();
    // the player some way before the creep, facing it
    static void Face(Player player, Creep creep, float distance)
    {
        Vector3 at = creep.transform.position + creep.transform.forward * distance;
        Move(player, new Vector3(at.x, 1f, at.z), -creep.transform.forward);
        TestGame.Frames(1);
    }
    // frames in which a slime's jump clip, once begun, calls its event (which sets the next jump's cooldown)
    static void Run(float seconds)
    {
        for (int f = 0; f < seconds * 60f; f++)
        {
            foreach (JumperCreep jumper in UnityEngine.Object.FindObjectsOfType<JumperCreep>())
                if (TestGame.Field<bool>(jumper, "_isJumpAttacking") && TestGame.Field<float>(jumper, "_currentCooldownRate") <= 0f)
                    jumper.Behavior_OnAttack();
            TestGame.Frames(1);
        }
    }
    // the attack key, the swing clip opening the hitbox, and the weapon's cooldown
    static void Swing(Player player)
    {
        Press(Attack);
        Clips(player).Init_HitboxCollider();
        Run(0.85f);
    }
    // the player before a creep whose attack clip opens its hitbox, again while the player evades (2 %)
    static void CreepHit(Creep creep, Player player)
    {
        Collider box = creep._creepObject.GetComponentInChildren<DamageCollider>(true).GetComponent<Collider>();
        StatusEntity self = Status(player);
        int health = self._currentHealth, stamina = self._currentStamina;
        for (int i = 0; i < 3 && self._currentHealth == health && self._currentStamina > stamina - 10; i++)
        {
            Face(player, creep, 3f);
            box.enabled = true;
            TestGame.Frames(3);
            box.enabled = false;
        }
    }
    // the clip's event again while the creep evades (under 1 %)
    static void Landed(StatusEntity target, Action attack)
    {
        int health = target._currentHealth;
        for (int i = 0; i < 3 && target._currentHealth == health; i++) attack();
        Assert.True(target._currentHealth < health);
    }
    static string[] Floating() => UnityEngine.Object.FindObjectsOfType<FloatingValue>().Select(f => f.GetComponentInChildren<TMPro.TextMeshPro>().text).ToArray();
    static ProjectileObject Projectile(string name) => UnityEngine.Object.FindObjectsOfType<ProjectileObject>().FirstOrDefault(p => p.name == name);

    [Fact]
    public void Sword_bow_and_staff_attacks_hit_a_creep()
    {
        Player player = Field();
        PlayerCombat combat = player.GetComponent<PlayerCombat>();
        Creep boar = Creep("Rageboar");
        StatusEntity health = Status(boar);
        Equip(player, "Weapon", "weapon_woodenSword");
        Face(player, boar, 3f);
        Press(Attack); // unsheathes, and swings at once
        Assert.Equal(WeaponSheathCondition.Unsheathed, combat._currentSheathCondition);
        Assert.Equal(SwingState.Swing_Two, combat._currentSwingState);
        Assert.Equal(PlayerAction.Attacking, player._currentPlayerAction);
        Landed(health, () => { Clips(player).Init_HitboxCollider(); TestGame.Frames(12); });
        int dealt = 85 - health._currentHealth;
        Assert.Contains(dealt.ToString(), Floating());
        Assert.Equal(player, boar._playerTagged);
        Assert.False(combat._meleeHitBox.enabled); // closed after the weapon type's hitbox time
        Run(0.65f); // the swing cooldown (0.8 s) passes, the combo (1.08 s) holds
        Swing(player);
        Assert.Equal(SwingState.Swing_Three, combat._currentSwingState);
        Swing(player);
        Assert.Equal(SwingState.Swing_One, combat._currentSwingState);

        Equip(player, "Weapon", "weapon_shortBow");
        Assert.Equal(WeaponCombatType.Ranged, combat._currentScriptableWeaponType._combatType);
        EngineHost.SetKey(Attack, true);
        Face(player, boar, 8f);
        Assert.Equal(PlayerAction.Attacking, player._currentPlayerAction);
        Landed(health, () =>
        {
            Clips(player).Init_RangedWeaponAttack(0);
            ProjectileObject arrow = Projectile("_projectile_arrow");
            Assert.True(TestGame.Until(() => !arrow.gameObject.activeSelf, 1)); // back in its pool once it hit
        });
        EngineHost.SetKey(Attack, false);

        Equip(player, "Weapon", "weapon_oakStaff");
        StatusEntity self = Status(player);
        int mana = self._currentMana;
        TestGame.Seconds(1f);
        EngineHost.SetKey(Attack, true);
        TestGame.Seconds(2.2f);
        Assert.True(combat._isChargingWeapon);
        Assert.Equal(SwingState.Swing_Three, combat._currentSwingState);
        EngineHost.SetKey(Attack, false);
        TestGame.Frames(1);
        Assert.False(combat._isChargingWeapon);
        Face(player, boar, 8f);
        Landed(health, () => { Clips(player).Init_RangedWeaponAttack((int)combat._currentSwingState); TestGame.Seconds(0.5f); });
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "_hitEffect_Fire");
        Assert.Equal(mana, self._currentMana); // weapon attacks cost no mana as written; skills do
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_shield_blocks_a_hit_the_alt_weapon_swaps_in_and_the_weapon_is_sheathed()
    {
        Player player = Field();
        PlayerCombat combat = player.GetComponent<PlayerCombat>();
        StatusEntity self = Status(player);
        Creep boar = Creep("Rageboar");
        Equip(player, "Weapon", "weapon_woodenSword");
        Equip(player, "Alt Weapon", "weapon_shortBow");
        Equip(player, "Shield", "shield_woodenBuckler");
        Press(KeyCode.Z);
        Assert.Equal(WeaponSheathCondition.Unsheathed, combat._currentSheathCondition);
        EngineHost.SetKey(KeyCode.Mouse1, true);
        TestGame.Seconds(1f);
        Assert.True(combat._isBlocking);
        Assert.Equal(PlayerAction.Blocking, player._currentPlayerAction);
        Assert.True(self._currentStamina < 100);
        int stamina = self._currentStamina;
        CreepHit(boar, player);
        Assert.Equal(100, self._currentHealth);
        Assert.Equal(stamina - 10, self._currentStamina);
        Assert.Contains("blocked", Floating());
        EngineHost.SetKey(KeyCode.Mouse1, false);
        TestGame.Seconds(1f);
        Assert.False(combat._isBlocking);

        TestGame.Seconds(6f); // the command buffer after unsheathing (0.65 drained at a tenth a second)
        Press(KeyCode.Q);
        Assert.True(combat._isUsingAltWeapon);
        TestGame.Frames(1);
        Assert.Equal("Short Bow", combat._equippedWeapon._itemName);
        TestGame.Seconds(6.5f);
        Press(KeyCode.Z);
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
        int taken = 100 - self._currentHealth;
        Assert.True(taken > 0);
        Assert.Contains(taken.ToString(), Floating());

        ScriptableSkill mend = Resources.Load<ScriptableSkill>("_SKILL/skill_mend");
        mend.Init_SkillInput(self, 0);
        mend.Init_SkillBehavior(self, 0);
        TestGame.Frames(1);
        Assert.Equal(42, self._currentMana);
        Assert.Equal("Mend", Assert.Single(self._appliedConditions)._scriptableCondition._conditionName);
        ConditionListDataEntry entry = Assert.Single(InGameUI._current._conditionDataEntires);
        TestGame.Seconds(1f);
        Assert.Equal("4", TestGame.Field<Text>(entry, "_conditionDurationCounter").text);
        Assert.True(TestGame.Until(() => self._currentHealth == 100, 4));
        Assert.True(TestGame.Until(() => self._appliedConditions.Count == 0, 4));
        Assert.Empty(InGameUI._current._conditionDataEntires);
        Assert.Equal(42, self._currentMana); // mana regenerates only 7.5 s after it was spent

        PlayerStats stats = player.GetComponent<PlayerStats>();
        PlayerMove move = player.GetComponent<PlayerMove>();
        float speed = move._movSpeed;
        foreach (string name in new[] { "combatStatCondition_bulwark", "movementCondition_haste", "polymorphCondition_critter" })
            Resources.Load<ScriptableCondition>("_CONDITION/" + name).Apply_ConditionToEntity(self);
        TestGame.Frames(1);
        Assert.Equal(4, stats._bonusStatStruct._defense);
        Assert.Equal(speed + 8f, move._movSpeed);
        Assert.Equal(3, InGameUI._current._conditionDataEntires.Count);
        CreepHit(boar, player); // the critter form ends on a hit
        Assert.DoesNotContain(self._appliedConditions, c => c._scriptableCondition._conditionName == "Critter Form");
        Assert.True(TestGame.Until(() => move._movSpeed == speed, 9));
        Assert.True(TestGame.Until(() => stats._bonusStatStruct._defense == 0, 5));
        Assert.True(self._currentMana > 42);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_player_at_zero_health_dies_and_releasing_returns_it_to_the_hub_restored()
    {
        Player player = Field();
        StatusEntity self = Status(player);
        Creep boar = Creep("Rageboar");
        self.Change_Health(3);
        CreepHit(boar, player);
        Assert.Equal(PlayerCondition.Dead, player._currentPlayerCondition);
        Assert.Equal(0, self._currentMana);
        Assert.Contains("Fighter has died.", TestGame.Field<Text>(HostConsole._current, "_consoleTextField").text);
        DeathPromptManager prompt = UnityEngine.Object.FindObjectOfType<DeathPromptManager>();
        Assert.False(TestGame.Field<MenuElement>(prompt, "_deathPromptElement").isEnabled);
        TestGame.Seconds(1.5f);
        Assert.True(TestGame.Field<MenuElement>(prompt, "_deathPromptElement").isEnabled);
        Assert.True(TestGame.Field<Button>(prompt, "_releaseSoulButton").interactable);
        prompt.Init_ReleaseSoul();
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Hub && player._currentPlayerCondition == PlayerCondition.Active, 10));
        Assert.Equal(100, self._currentHealth);
        Assert.Equal(50, self._currentMana);
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), player.transform.position) < 1.5f);
        Assert.False(TestGame.Field<MenuElement>(prompt, "_deathPromptElement").isEnabled);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Creeps_wander_see_chase_attack_and_die_for_experience_and_coins_then_respawn()
    {
        Player player = Field();
        Creep boar = Creep("Rageboar"), slime = Creep("Slime");
        Assert.Equal((3, 85, "Rageboar"), (boar._creepLevel, Status(boar)._currentHealth, boar._creepDisplayName));
        Assert.IsType<CombatCreep>(boar._creepBehavior);
        Assert.IsType<JumperCreep>(slime._creepBehavior);
        Transform wander = slime._pathFindCtrl._target; // the wander point the slime walks to, moved now and then
        Assert.Equal(slime.gameObject.scene, wander.gameObject.scene);
        Vector3 point = wander.position;
        Assert.True(TestGame.Until(() => wander.position != point, 13));

        Move(player, boar.transform.position + boar.transform.forward * 20f, -boar.transform.forward);
        Assert.True(TestGame.Until(() => boar._aggroedNetObj == player.netIdentity, 5));
        Assert.True(TestGame.Until(() => boar._pathFindCtrl._isStoppedAndNearTarget && Vector3.Distance(boar.transform.position, player.transform.position) < 7f, 10));
        var combatCreep = (CombatCreep)boar._creepBehavior;
        Assert.True(TestGame.Until(() => TestGame.Field<float>(combatCreep, "_currentAttackRateBuffer") > 2.9f, 4)); // an attack clip began
        CreepHit(boar, player);
        Assert.True(Status(player)._currentHealth < 100);

        player.GetComponent<PlayerTargeting>()._targetedEntity = Status(slime);
        TestGame.Frames(2);
        TargetInfoDisplayManager target = TargetInfoDisplayManager._current;
        Assert.Equal("Slime (lv-1)", TestGame.Field<Text>(target, "_targetNameField").text);
        Assert.Equal(1f, TestGame.Field<CanvasGroup>(target, "_displayGroup").alpha);
        Equip(player, "Weapon", "weapon_woodenSword");
        PlayerStats stats = player.GetComponent<PlayerStats>();
        foreach (Creep other in UnityEngine.Object.FindObjectsOfType<Creep>().Where(c => c != slime && c != boar)) other.transform.position += Vector3.right * 25f; // out of the swings' reach
        for (int i = 0; i < 40 && slime._currentCreepCondition != CreepCondition.Dead; i++)
        {
            Face(player, slime, 3f);
            Swing(player);
            if (i == 0) Assert.Equal(Status(slime)._currentHealth / 40f, TestGame.Field<Image>(target, "_targetHealthFill").fillAmount);
        }
        Assert.Equal(CreepCondition.Dead, slime._currentCreepCondition);
        Assert.Equal((int)(0.25f * (int)(100 * Mathf.Pow(1.12f, 1))), stats._currentExp); // 25 % of the level's experience by the table
        Assert.True(TestGame.Until(() => player.GetComponent<PlayerInventory>()._currentCurrency > 0, 3)); // its coins, tagged to the player
        Assert.Equal(0f, TestGame.Field<CanvasGroup>(target, "_displayGroup").alpha);
        Assert.True(TestGame.Until(() => slime._currentCreepCondition == CreepCondition.Active, 5));
        Assert.Equal(40, Status(slime)._currentHealth);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_crate_takes_a_hit_a_swing_and_breaks_on_the_third()
    {
        Player player = Field();
        Equip(player, "Weapon", "weapon_woodenSword");
        BreakableObject crate = UnityEngine.Object.FindObjectOfType<BreakableObject>();
        GameObject[] looks = TestGame.Field<GameObject[]>(crate, "_objectVisualObjects");
        Move(player, new Vector3(8f, 1f, 0f), Vector3.forward);
        Press(KeyCode.Z);
        for (int hit = 1; hit <= 4; hit++)
        {
            Swing(player);
            Assert.Equal(Math.Min(hit, 3), crate._currentHit);
            Assert.Equal(Math.Min(hit, 3), Array.FindIndex(looks, l => l.activeSelf));
        }
        Assert.False(TestGame.Field<Collider>(crate, "_breakableCollider").enabled);
        Assert.Empty(TestGame.Errors);
    }
}
