// The player prefab (the network manager's playerPrefab), as the project's prefab file would hold it: the Player*
// components, the race model's container and rotater, the melee hitboxes, the equip slots and the effects.
using UnityEngine;
using Mirror;
using static Launcher.Blanks;

namespace Launcher
{
    /// <summary>
    /// Builds the networked player object inside EngineHost.BuildPrefab. One root carries the
    /// networking, the character controller and every Player* component, and child objects are made
    /// for the parts those components reference: the race model rotater and its container, the
    /// levelup and footstep effects, two melee hitboxes, the cast effect and the chat canvas. After
    /// its own wiring it hands the root to World, Items, Skills and Combat in turn to add their
    /// parts, then calls Fill last with two fields excluded.
    /// </summary>
    public static class PlayerPrefab
    {
        /// <summary>
        /// One EquipData is made per entry in this order, so _equips has eight slots and a slot's
        /// index follows its position in this list.
        /// </summary>
        static readonly string[] EquipTags = { "Helm", "Chest", "Leggings", "Cape", "Ring", "Weapon", "Alt Weapon", "Shield" };

        public static GameObject Build() => EngineHost.BuildPrefab(() =>
        {
            GameObject player = Make("_player", null, typeof(NetworkIdentity), typeof(NetworkTransform), typeof(CharacterController),
                typeof(Player), typeof(StatusEntity), typeof(PlayerStats), typeof(PlayerInventory), typeof(PlayerEquipment),
                typeof(PlayerCasting), typeof(PlayerCombat), typeof(PlayerMove), typeof(PlayerVisual), typeof(PlayerSound),
                typeof(PlayerInteract), typeof(PlayerTargeting), typeof(PlayerClimbing), typeof(PlayerWater),
                typeof(PlayerGroundConstraint), typeof(PlayerDungeoneering), typeof(PlayerLexicon), typeof(ChatBehaviour));
            player.layer = LayerMask.NameToLayer("PlayerObject");

            var visual = player.GetComponent<PlayerVisual>();
            // The container nests under the rotater, so turning the rotater turns whatever race
            // model is later placed in the container.
            visual._raceModelRotater = Make<RotateObject>("_raceModelRotater", player.transform);
            visual._levelupEffect = Make<ParticleSystem>("_levelupEffect", player.transform);
            // The ring is a child of the levelup effect, so it moves and toggles with that effect.
            Make<LerpScale>("_levelupRing", visual._levelupEffect.transform);
            Set(visual, "_raceModelContainer", Make("_raceModelContainer", visual._raceModelRotater.transform).transform);

            var combat = player.GetComponent<PlayerCombat>();
            combat._unarmedScriptableWeaponType = Resources.Load<ScriptableWeaponType>("_WEAPONTYPE/weaponType_unarmed");
            // HitBox stores the box's DamageCollider in the named non-public combat field and
            // returns the box's collider for the public one, so each hitbox wires two fields from
            // one object.
            combat._meleeHitBox = HitBox(player, "_meleeHitBox", combat, "_meleeDamageCollider");
            combat._meleeJumpHitBox = HitBox(player, "_meleeJumpHitBox", combat, "_meleeJumpDamageCollider");
            // A three-slot array of nulls, which the Fill call below is told to leave empty.
            Set(combat, "_rangeProjectileParticles", new ParticleSystem[3]);

            var equips = new EquipData[EquipTags.Length];
            for (int i = 0; i < equips.Length; i++) equips[i] = new EquipData { _equipTag = EquipTags[i] };
            player.GetComponent<PlayerEquipment>()._equips = equips;

            var sound = player.GetComponent<PlayerSound>();
            sound._generalSounds = new AudioClip[7];
            // Footstep sounds and footstep effects are both sized to the number of GroundMaterial
            // values, so one index per ground material reaches both arrays. If that enum had five
            // values, each array would have five slots.
            sound._footstepSounds = new AudioClip[System.Enum.GetValues(typeof(GroundMaterial)).Length];
            visual._footStepEffects = new ParticleSystem[sound._footstepSounds.Length];
            for (int i = 0; i < visual._footStepEffects.Length; i++) visual._footStepEffects[i] = Make<ParticleSystem>("_footStepEffect" + i, player.transform);
            player.GetComponent<PlayerCasting>()._playerCastEffect = Make<PlayerCastEffect>("_playerCastEffect", player.transform);
            // the chat field, in the chat canvas, sends its line at the end of an edit
            var chat = player.GetComponent<ChatBehaviour>();
            // A one-slot array whose element stays null here.
            Set(chat, "_chatTextGroups", new CanvasGroup[1]);
            GameObject chatCanvas = Make("_chatCanvas", player.transform);
            var chatInput = Make<UnityEngine.UI.InputField>("_chatInput", chatCanvas.transform);
            // onEndEdit passes the field's text to its listener, so chat.Send must take a single
            // string.
            chatInput.onEndEdit.AddListener(chat.Send);
            Set(chat, "_chatCanvasObject", chatCanvas);
            Set(chat, "_chatInput", chatInput);

            // These four run after the core wiring, so the components and child objects made above
            // already exist when they add their parts.
            World.Player(player);
            Items.Player(player);
            Skills.Player(player);
            Combat.Player(player);
            // empty on the prefab: the race model is made from the character's race, the projectile particles from the weapon
            Fill(player, "PlayerVisual._raceModelObject", "PlayerCombat._rangeProjectileParticles");
            return player;
        });

        static Collider HitBox(GameObject player, string name, PlayerCombat combat, string damageField)
        {
            GameObject box = Make(name, player.transform, typeof(BoxCollider), typeof(DamageCollider));
            box.GetComponent<BoxCollider>().isTrigger = true;
            Set(combat, damageField, box.GetComponent<DamageCollider>());
            return box.GetComponent<BoxCollider>();
        }
    }
}
