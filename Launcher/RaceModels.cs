// The race model prefabs ("_PREFAB/_RACE/<race asset name>"), as the project's model prefabs would hold them:
// PlayerRaceModel with RaceModelEquipDisplay and the bones, meshes and display objects they drive (blank art).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using static Launcher.Blanks;

namespace Launcher
{
    /// <summary>
    /// Builds one race model prefab for each JSON file in the _RACE folder under
    /// Game.ResourcesFolder, registers it as "_PREFAB/_RACE/" plus the file name, then links each
    /// loaded race to its model. Build assembles a root with the model, equip display and animator
    /// components, a bone chain, skinned body and armour meshes, and rows of hidden display objects
    /// for looks and equipment. Registration comes before Link because the races are loaded only
    /// afterwards. Link then sizes the body and armour material arrays from the race's largest
    /// material index.
    /// </summary>
    public static class RaceModels
    {
        const int Looks = 3;     // ears, hair styles, misc objects and tails a model offers
        const int Displays = 8;  // helms, robe skirts, cuffs and weapon renders: above every index the item data names

        public static void Register()
        {
            // GetFiles returns full paths, and the Select keeps only the bare file name, so
            // ".../_RACE/raceA.json" is registered as "_PREFAB/_RACE/raceA". Each foreach
            // iteration has its own name variable, so every BuildPrefab lambda builds its own
            // model.
            foreach (string name in Directory.GetFiles(Path.Combine(Game.ResourcesFolder, "_RACE"), "*.json").Select(Path.GetFileNameWithoutExtension))
                EngineHost.RegisterPrefab("_PREFAB/_RACE/" + name, EngineHost.BuildPrefab(() => Build(name)));
            // the model and its race refer to each other: the race is read once its model is registered
            foreach (ScriptablePlayerRace race in Resources.LoadAll<ScriptablePlayerRace>("_RACE"))
                if (race._raceModel != null) Link(race._raceModel.GetComponent<PlayerRaceModel>(), race);
        }

        static void Link(PlayerRaceModel model, ScriptablePlayerRace race)
        {
            model._scriptablePlayerRace = race;
            // The slot count is the largest of the four indices plus one, so each index falls in
            // range. Indices 0, 2, 1 and 3 give four slots.
            int slots = new[] { race._headMaterialIndex, race._bodyMaterialIndex, race._upperLegMaterialIndex, race._lowerLegMaterialIndex }.Max() + 1;
            // Body and armour each get their own array of the same length, so the armour mesh
            // takes material indices the same way the body does.
            model._baseBodyMesh.materials = Materials(slots);
            model.GetComponent<RaceModelEquipDisplay>()._armorBodyMesh.materials = Materials(slots);
        }

        static GameObject Build(string name)
        {
            // the Animator and the animation events' receiver sit on the root, found first by GetComponentInChildren
            GameObject root = Make(name, null, typeof(PlayerRaceModel), typeof(RaceModelEquipDisplay), typeof(Animator),
                typeof(PlayerModelAnimManager), typeof(RenderModify));
            Transform model = root.transform;
            var race = root.GetComponent<PlayerRaceModel>();
            var equip = root.GetComponent<RaceModelEquipDisplay>();

            // The bone chain runs Armature, hips, spine, chest and head, with both hands under
            // chest. The dynamic bones, display rows and weapon positions below hang off these
            // bones.
            Transform armature = Node("Armature", model), hips = Node("hips", armature), spine = Node("spine", hips);
            Transform chest = Node("chest", spine), head = Node("head", chest), handR = Node("hand_R", chest), handL = Node("hand_L", chest);
            race._armatureTransform = armature;
            race._headBoneTransform = head;
            race._boobDynamicBones = new[] { Make<DynamicBone>("boob_L", chest), Make<DynamicBone>("boob_R", chest) };
            race._assDynamicBones = new[] { Make<DynamicBone>("ass_L", hips), Make<DynamicBone>("ass_R", hips) };
            // The belly's single dynamic bone is still stored as a one-element array.
            race._bellyDynamicBone = new[] { Make<DynamicBone>("belly", spine) };

            // The last argument is the blend shape count passed to Shapes. The body and armour
            // body both use 4, so they match slot for slot.
            race._baseBodyMesh = Skinned("body", model, 4);
            race._baseArmMesh = Skinned("arms", model, 1);
            race._baseBoobMesh = Skinned("boobs", model, 1);
            race._baseFeetMesh = Skinned("feet", model, 0);
            race._faceMesh = Skinned("face", model, 2);
            // The face's materials are replaced after Skinned returns the renderer.
            race._faceMesh.materials = Materials(2); // eyes, mouth
            equip._armorBodyMesh = Skinned("armor_body", model, 4);
            equip._armorArmMesh = Skinned("armor_arms", model, 1);
            equip._armorBoobMesh = Skinned("armor_boobs", model, 1);
            equip._armorFeetMesh = Skinned("armor_feet", model, 0);

            // ears and tails: the renderer sits under the object that is switched on and off (its parent)
            Set(race, "_earDisplayContainer", Row("ear", Node("_ears", head), Looks, o => Skinned("mesh", o.transform, 0), typeof(EarDisplayElement), typeof(Animator)));
            Set(race, "_tailDisplayContainer", Row("tail", Node("_tails", hips), Looks, o => Skinned("mesh", o.transform, 0), typeof(Animator)));
            // Hair and misc objects carry their MeshRenderer on the switched object itself, so
            // these rows need no child mesh.
            Set(race, "_hairStyleDisplayContainer", Row("hair", Node("_hairStyles", head), Looks, null, typeof(MeshRenderer)));
            Set(race, "_miscDisplayContainer", Row("misc", Node("_misc", head), Looks, null, typeof(MeshRenderer)));

            Transform helms = Row("helm", Node("_helms", head, typeof(EquipDisplayArray)), Displays, null, typeof(MeshFilter), typeof(MeshRenderer));
            equip._helms = helms.GetComponent<EquipDisplayArray>();
            // Row has already deactivated every helm, so GetComponentsInChildren needs
            // includeInactive set to true. Without it, the display array would come back empty.
            equip._helms._displayArray = helms.GetComponentsInChildren<MeshRenderer>(true).Select(r => r.gameObject).ToArray();
            // Robe skirts set two blend shape slots, and the cuffs one each.
            Set(equip, "_robeSkirtObjectContainer", Row("robeSkirt", Node("_robeSkirts", model), Displays, o => Shapes(o, 2), typeof(SkinnedMeshRenderer)));
            Set(equip, "_armCuffObjectContainer", Row("armCuff", Node("_armCuffs", model), Displays, o => Shapes(o, 1), typeof(SkinnedMeshRenderer)));
            Set(equip, "_bootCuffObjectContainer", Row("bootCuff", Node("_bootCuffs", model), Displays, o => Shapes(o, 1), typeof(SkinnedMeshRenderer)));
            equip._neckCollarMesh = Make("neckCollar", chest, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            equip._shoulderPadRenders = new[] { "shoulderPad_L", "shoulderPad_R" }.Select(n => Make(n, chest, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>()).ToArray();
            equip._capeContainer = Make("_cape", chest);

            equip._backWeaponRenderContainer = Row("backWeapon", Node("_backWeapons", chest), Displays, null, typeof(MeshFilter), typeof(MeshRenderer));
            equip._hipWeaponRenderContainer = Row("hipWeapon", Node("_hipWeapons", hips), Displays, null, typeof(MeshFilter), typeof(MeshRenderer));
            equip._hipWeaponPos_skinny = Node("hipWeaponPos_skinny", hips);
            equip._hipWeaponPos_medium = Node("hipWeaponPos_medium", hips);
            equip._hipWeaponPos_fat = Node("hipWeaponPos_fat", hips);
            equip._rightHandWeaponRenderContainer = Row("rightHandWeapon", Node("_rightHandWeapons", handR), Displays, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeleeWeaponTrail));
            equip._leftHandWeaponRenderContainer = Row("leftHandWeapon", Node("_leftHandWeapons", handL), Displays, null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeleeWeaponTrail));
            equip._sheathedShieldRender = Make<MeshRenderer>("shield_sheathed", chest);
            equip._unsheathedShieldRender = Make<MeshRenderer>("shield_unsheathed", handL);

            Fill(root);
            return root;
        }

        /// <summary>
        /// Node makes the object with any listed components and returns only its transform.
        /// </summary>
        static Transform Node(string name, Transform parent, params Type[] components) => Make(name, parent, components).transform;

        static SkinnedMeshRenderer Skinned(string name, Transform parent, int blendShapes) => Shapes(Make(name, parent, typeof(SkinnedMeshRenderer)), blendShapes);

        // the mesh's blend shape slots the code sets
        static SkinnedMeshRenderer Shapes(GameObject go, int blendShapes)
        {
            var mesh = go.GetComponent<SkinnedMeshRenderer>();
            // Only the highest slot, blendShapes - 1, is set. A count of 4 sets index 3, and a
            // count of 0 sets nothing.
            if (blendShapes > 0) mesh.SetBlendShapeWeight(blendShapes - 1, 0f);
            return mesh;
        }

        // count display objects under the container, each made by fit and switched off until the code shows it
        static Transform Row(string name, Transform container, int count, Action<GameObject> fit, params Type[] components)
        {
            // Objects are named with the name plus their index, so 8 helms run from "helm0" to
            // "helm7". fit runs before deactivation, so any child it adds goes inactive along with
            // its parent.
            for (int i = 0; i < count; i++)
            {
                GameObject item = Make(name + i, container, components);
                fit?.Invoke(item);
                item.SetActive(false);
            }
            return container;
        }

        /// <summary>
        /// Each blank Material is named "material" plus its index, with no parent object.
        /// </summary>
        static Material[] Materials(int count) => Enumerable.Range(0, count).Select(i => (Material)Blank(typeof(Material), "material" + i, null)).ToArray();
    }
}
