// Stats and skills: the casting parts of the player prefab, and the stats and skills menus and the action bar.
using UnityEngine;
using static Launcher.Blanks;

namespace Launcher
{
    public static class Skills
    {
        public static void Player(GameObject player) { }
        public static void Menu(StatsMenuCell statsCell, SkillsMenuCell skillsCell, ActionBarManager actionBar) { }
    }
}
