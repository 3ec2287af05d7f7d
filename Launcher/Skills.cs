// Stats and skills: the casting parts of the player prefab, and the stats and skills menus and the action bar.
using UnityEngine;
using UnityEngine.UI;
using static Launcher.Blanks;

namespace Launcher
{
    public static class Skills
    {
        public static void Player(GameObject player) { }

        public static void Menu(StatsMenuCell statsCell, SkillsMenuCell skillsCell, ActionBarManager actionBar)
        {
            // six slots, each with the canvas group the loadout commands fade, its icon, hotkey, mana cost and cooldown fill
            int slots = actionBar._actionSlotTransforms.Length;
            var icons = new Image[slots]; var hotkeys = new Text[slots]; var mana = new Text[slots]; var cooldowns = new Image[slots];
            for (int i = 0; i < slots; i++)
            {
                GameObject slot = Make("_actionSlot" + i, actionBar.transform, typeof(RectTransform), typeof(CanvasGroup));
                actionBar._actionSlotTransforms[i] = slot.GetComponent<RectTransform>();
                icons[i] = Make<Image>("_skillIcon", slot.transform);
                hotkeys[i] = Make<Text>("_hotkey", slot.transform);
                mana[i] = Make<Text>("_manaCost", slot.transform);
                cooldowns[i] = Make<Image>("_coolDown", slot.transform);
            }
            Set(actionBar, "_skillIcons", icons);
            Set(actionBar, "_actionSlotHotkeys", hotkeys);
            Set(actionBar, "_actionSlotManaCounters", mana);
            Set(actionBar, "_skillCoolDowns", cooldowns);
        }
    }
}
