// The prefabs the game instantiates, as the project's prefab files would hold them (components and wiring;
// the art is blank): list entries, the player, the creep, the item object and the pooled objects.
using System;
using UnityEngine;
using Mirror;
using static Launcher.Blanks;

namespace Launcher
{
    /// <summary>
    /// Builds the shared prefabs through EngineHost.BuildPrefab and keeps them in static fields.
    /// The list entries are bare objects with a RectTransform and their entry component. The
    /// floating damage number is registered under a resource path rather than stored, and the
    /// player, item object and creep come from PlayerPrefab, Items and Combat. Each prefab built
    /// here goes through Fill before it is returned.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Each field stays null until Build runs. Menu.Build reads CharacterSelectEntry, so Build
        /// has to come first.
        /// </summary>
        public static GameObject Player, Creep, ItemObject, Container, PeerListEntry, InstanceListEntry, CharacterSelectEntry,
            ConditionEntry, ItemEntry, AttributeEntry, SkillEntry;

        public static void Build()
        {
            // With no types listed, the container holds only its Transform.
            Container = Prefab("_container");
            PeerListEntry = Prefab("_peerListEntry", typeof(RectTransform), typeof(HC_PeerListEntry));
            InstanceListEntry = Prefab("_instanceListEntry", typeof(RectTransform), typeof(HC_InstanceListEntry));
            CharacterSelectEntry = Prefab("_characterSelectEntry", typeof(RectTransform), typeof(CharacterSelectListDataEntry));
            ConditionEntry = Prefab("_conditionEntry", typeof(RectTransform), typeof(ConditionListDataEntry));
            ItemEntry = Prefab("_itemEntry", typeof(RectTransform), typeof(ItemListDataEntry));
            AttributeEntry = Prefab("_attributeEntry", typeof(RectTransform), typeof(AttributeListDataEntry));
            SkillEntry = Prefab("_skillEntry", typeof(RectTransform), typeof(SkillListDataEntry));
            EngineHost.RegisterPrefab("_COMBATELEMENT/damageNumber", DamageNumber());
            Player = PlayerPrefab.Build();
            ItemObject = Items.ItemObject();
            Creep = Combat.Creep();
        }

        // The floating number GameManager.Spawn_FloatingText takes from the pool: a gradient for each FloatTextColor.
        static GameObject DamageNumber() => EngineHost.BuildPrefab(() =>
        {
            GameObject number = Make("damageNumber", null, typeof(FloatingValue));
            // The text sits under the LerpScale container, so scaling the container scales the
            // number.
            Transform container = Make("_numberContainer", number.transform, typeof(LerpScale)).transform;
            Make("_text", container, typeof(TMPro.TextMeshPro));
            Set(number.GetComponent<FloatingValue>(), "_setNumberContainer", container);
            number.GetComponent<FloatingValue>()._floatGradients = new TMPro.TMP_ColorGradient[Enum.GetValues(typeof(FloatTextColor)).Length];
            Fill(number);
            return number;
        });

        static GameObject Prefab(string name, params Type[] components) => EngineHost.BuildPrefab(() =>
        {
            // This GameObject constructor adds each listed component type when the object is
            // created.
            var go = new GameObject(name, components);
            Fill(go);
            return go;
        });
    }
}
