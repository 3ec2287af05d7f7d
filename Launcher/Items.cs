// Items: the item object prefab and the pooled item objects, the item parts of the player prefab, and the item menu, quick slots and tooltips of the in-game menu.
using UnityEngine;
using static Launcher.Blanks;

namespace Launcher
{
    public static class Items
    {
        public static GameObject ItemObject() => EngineHost.BuildPrefab(() =>
        {
            var go = new GameObject("_itemObject", typeof(Mirror.NetworkIdentity), typeof(Mirror.NetworkTransform), typeof(Rigidbody), typeof(global::ItemObject), typeof(ItemObjectVisual));
            Set(go.GetComponent<ItemObjectVisual>(), "_currencyMeshes", new GameObject[4]); // a coin pile for each size the drop amount selects
            Fill(go);
            return go;
        });
        public static void Player(GameObject player) { }
        public static void Menu(ItemMenuCell itemCell, EquipMenuCell equipCell, QuickItemActionBarGUI quickItems, QuickSwapWeaponGUI quickSwap, ToolTipManager tips) { }
    }
}
