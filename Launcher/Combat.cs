// Combat and creeps: the creep prefab and its models, the projectiles and hit effects, the combat parts of the player prefab, and the creep spawners and breakables in the map scenes.
using System;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using static Launcher.Blanks;

namespace Launcher
{
    public static class Combat
    {
        // The creep base (the network manager's _creepObject): Spawn_CreepObject adds the model the creep's data names.
        public static GameObject Creep() => EngineHost.BuildPrefab(() =>
        {
            Register();
            var go = new GameObject("_creep", typeof(NetworkIdentity), typeof(NetworkTransform), typeof(Rigidbody), typeof(StatusEntity), typeof(global::Creep),
                typeof(PathfindController), typeof(WanderBehavior), typeof(ItemDropEntity), typeof(RenderModify));
            var creep = go.GetComponent<global::Creep>();
            go.GetComponent<Rigidbody>().drag = 2f;
            creep._creepSubCollider = go.AddComponent<CapsuleCollider>();
            creep._creepSubCollider.radius = 1.25f;
            creep._creepSubCollider.height = 2.5f;

            var path = go.GetComponent<PathfindController>();
            var push = Make<CapsuleCollider>("_pushCollider", go.transform); // as tall as the body: the creep stands on it while the body is off
            push.radius = 0.75f;
            push.height = 2.5f;
            path._pushCollider = push;
            Set(path, "_rayCaster_jumpCheck", Make("_rayCaster_jumpCheck", go.transform).transform);
            Set(path, "_rayCaster_ledgeCheck", Make("_rayCaster_ledgeCheck", go.transform).transform);
            ((Transform)Get(path, "_rayCaster_ledgeCheck")).localPosition = new Vector3(0f, 0f, 2f);

            // the line of sight: a cone ahead (ReCreate sizes it from the creep's data), seeing players unless ground is between
            GameObject sight = Make("_lineOfSight", go.transform, typeof(MeshCollider), typeof(CustomPrimitiveColliders.ConeCollider), typeof(CreepLineOfSight));
            sight.transform.localPosition = new Vector3(0f, 1f, 0f);
            sight.GetComponent<MeshCollider>().isTrigger = true;
            creep._cLineOfSight = sight.GetComponent<CreepLineOfSight>();
            Set(creep._cLineOfSight, "_baseCreep", creep);
            creep._cLineOfSight._coneCollider = sight.GetComponent<CustomPrimitiveColliders.ConeCollider>();
            creep._cLineOfSight._layerMask = LayerMask.GetMask("Ground", "PlayerObject");

            // the name tag and aggro icon (the tag leaves the creep; its text's parent is switched off at death)
            Transform tag = Make("_creepTagPos", go.transform).transform;
            Set(creep, "_creepTagPos", tag);
            Set(creep, "_creepTagText", Make<Text>("_creepTagText", Make("_creepTag", tag).transform));
            GameObject aggro = Make("_aggroIconPos", tag, typeof(Animator), typeof(AudioSource));
            Set(creep, "_aggroIconPos", aggro.transform);
            Set(creep, "_aggroIconAnim", aggro.GetComponent<Animator>());
            creep._creepAggroASrc = aggro.GetComponent<AudioSource>();
            creep._creepDynamicASrc = Make<AudioSource>("_creepDynamicAudio", go.transform);

            Set(creep, "_spawnInEffect", Effect("_spawnInEffect", go.transform, false, true));
            Set(creep, "_hurtEffect", Effect("_hurtEffect", go.transform, false, false));
            Set(creep, "_bloodEffect", Effect("_bloodEffect", go.transform, true, false));
            Set(creep, "_deathBloodEffect", Effect("_deathBloodEffect", go.transform, true, true));

            foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = LayerMask.NameToLayer("CreepObject");
            // the sight cone and the push collider are no targets: the project's collision matrix keeps them from hitboxes and projectiles
            sight.layer = path._pushCollider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            creep._creepObject = go; // kept empty on the prefab: Spawn_CreepObject makes the model, the spawner or wandering sets the target
            Fill(go);
            creep._creepObject = null;
            path._target = null;
            return go;
        });

        // A particle effect; the blood effects have a sub-emitter (their first child system), some play a sound.
        static ParticleSystem Effect(string name, Transform parent, bool subEmitter, bool audio)
        {
            var effect = Make<ParticleSystem>(name, parent);
            if (subEmitter) Make<ParticleSystem>("_subEmitter", effect.transform);
            if (audio) Make<AudioSource>("_audio", effect.transform);
            return effect;
        }

        // The creep models, projectiles and hit effects the data and the code name by path.
        static void Register()
        {
            EngineHost.RegisterPrefab("_PREFAB/_ENTITY/_CREEPMODEL/_creepModel_slime", Model("_creepModel_slime", typeof(JumperCreep), 1.5f, 1.5f, m =>
            {
                Set(m, "_creepJumpAttackCollider", m.GetComponentInChildren<SphereCollider>(true));
                Set(m, "_chanceToJumpAtTarget", 35);
                Set(m, "_jumpAtTargetCooldown_time", 2f);
                Set(m, "_jumpAtTargetCooldown_range", 1.5f);
            }));
            EngineHost.RegisterPrefab("_PREFAB/_ENTITY/_CREEPMODEL/_creepModel_rageboar", Model("_creepModel_rageboar", typeof(CombatCreep), 4f, 3f, null));
            EngineHost.RegisterPrefab("_ITEM/_PROJECTILE/_projectile_arrow", Projectile("_projectile_arrow", DamageType.Ranged, DamageWeight.Light));
            EngineHost.RegisterPrefab("_ITEM/_PROJECTILE/_projectile_fireBolt", Projectile("_projectile_fireBolt", DamageType.Magic, DamageWeight.Medium));
            foreach (string effect in new[] { "_hitEffect_Normal", "_hitEffect_Fire", "critHit", "blockHit" })
                EngineHost.RegisterPrefab("_COMBATELEMENT/" + effect, EngineHost.BuildPrefab(() =>
                {
                    var fx = Make<ParticleSystem>(effect, null);
                    Make<AudioSource>("_audio", fx.transform);
                    return fx.gameObject;
                }));
        }

        // A creep model: its Animator and behaviour on the root, a mesh, and the attack hitbox its clips open, reaching
        // from the creep to past its stopping distance.
        static GameObject Model(string name, Type behavior, float ahead, float radius, Action<CreepBehavior> fit) => EngineHost.BuildPrefab(() =>
        {
            GameObject model = Make(name, null, typeof(Animator), behavior);
            Make<SkinnedMeshRenderer>("_mesh", model.transform);
            GameObject hitbox = Make("_attackHitbox", model.transform, typeof(SphereCollider), typeof(DamageCollider));
            hitbox.transform.localPosition = new Vector3(0f, 0f, ahead);
            var box = hitbox.GetComponent<SphereCollider>();
            box.isTrigger = true;
            box.radius = radius;
            box.enabled = false;
            var damage = hitbox.GetComponent<DamageCollider>();
            damage._parentObject = model;
            Set(damage, "_applyDirectionalForce", true);
            fit?.Invoke(model.GetComponent<CreepBehavior>());
            foreach (Transform t in model.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = LayerMask.NameToLayer("CreepObject");
            Fill(model);
            return model;
        });

        // A pooled projectile (under _ITEM, so PoolManager pools it): its trigger and damage collider on the root.
        static GameObject Projectile(string name, DamageType type, DamageWeight weight) => EngineHost.BuildPrefab(() =>
        {
            GameObject go = Make(name, null, typeof(SphereCollider), typeof(ProjectileObject), typeof(DamageCollider));
            go.GetComponent<SphereCollider>().isTrigger = true;
            go.GetComponent<SphereCollider>().radius = 0.35f;
            var damage = go.GetComponent<DamageCollider>();
            damage._dmgType = type;
            damage._dmgWeight = weight;
            Set(damage, "_applyDirectionalForce", true);
            Fill(go);
            damage._parentObject = null; // the shooter, set when fired
            return go;
        });

        // The hitboxes (the player's) ahead of the player, the jump attack's around it; where projectiles leave, the air attack's wall check, the block orb.
        public static void Player(GameObject player)
        {
            var combat = player.GetComponent<PlayerCombat>();
            combat._meleeHitBox.GetComponent<DamageCollider>()._parentObject = combat._meleeJumpHitBox.GetComponent<DamageCollider>()._parentObject = player;
            combat._meleeHitBox.transform.localPosition = new Vector3(0f, 0f, 2f);
            combat._meleeJumpHitBox.transform.localScale = new Vector3(5f, 3f, 5f);
            combat._rangeWeaponBulletPos = Make("_rangeWeaponBulletPos", player.transform).transform;
            combat._rangeWeaponBulletPos.localPosition = new Vector3(0f, 0.5f, 1f);
            Set(combat, "_airAttackCastPos", Make("_airAttackCastPos", player.transform).transform);
            player.GetComponent<PlayerVisual>()._blockOrbEffect = Make<LerpScale>("_blockOrbEffect", player.transform);
            ((Transform)Get(combat, "_airAttackCastPos")).localPosition = new Vector3(0f, 1f, 0f);
        }

        public static void Hub(MapInstance map) { }

        // The field's creeps: a hostile rageboar and two neutral slimes; the surface their wandering samples; a crate to break.
        public static void Field(MapInstance map)
        {
            GameObject surface = Make("_navigationSurface", map._environmentGroup.transform, typeof(BoxCollider));
            surface.layer = LayerMask.NameToLayer("AI_Navigation");
            surface.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
            surface.transform.position = new Vector3(0f, -0.5f, 0f);
            Spawner(map, "creep_rageboar", new Vector3(0f, 0f, 40f), 1, 1f);
            Spawner(map, "creep_slime", new Vector3(-30f, 0f, 20f), 2, 6f);

            GameObject crate = Make("_breakableCrate", map.transform, typeof(BoxCollider), typeof(BreakableObject));
            crate.transform.position = new Vector3(8f, 1f, 4f);
            crate.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1.5f);
            crate.GetComponent<Rigidbody>().isKinematic = true;
            var breakable = crate.GetComponent<BreakableObject>();
            Set(breakable, "_maxHits", 3);
            Set(breakable, "_breakableCollider", crate.GetComponent<BoxCollider>());
            var looks = new GameObject[4]; // intact, then one look a hit taken
            for (int i = 0; i < looks.Length; i++)
            {
                looks[i] = Make("_crateVisual" + i, crate.transform, typeof(MeshFilter), typeof(MeshRenderer));
                looks[i].SetActive(i == 0);
            }
            Set(breakable, "_objectVisualObjects", looks);
            Set(breakable, "_breakEffect", Make<ParticleSystem>("_breakEffect", crate.transform));
        }

        static void Spawner(MapInstance map, string creep, Vector3 position, int count, float radius)
        {
            var spawner = Make<CreepSpawner>("_creepSpawner_" + creep, map.transform);
            spawner.transform.position = position;
            Set(spawner, "_creepToSpawn", Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/" + creep));
            Set(spawner, "_creepCount", count);
            Set(spawner, "_spawnRadius", radius);
            Set(spawner, "_timeBetweenSpawns_floor", 1);
            Set(spawner, "_timeBetweenSpawns_ceiling", 3);
        }
    }
}
