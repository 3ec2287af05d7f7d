// The start: does what the Unity player does with the game (Game.Start), then presses what a user presses in
// the main menu for the arguments given, and runs the frame loop until Application.Quit or Ctrl+C.
//   (none)                          the main menu
//   server                          host a dedicated server (its console reads typed commands)
//   solo [--slot N]                 singleplayer with the character in slot N (0 by default)
//   host [--slot N]                 host a multiplayer game with that character
//   join ADDRESS [PASSWORD] [--slot N]   join a server with that character
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var words = new List<string>(args);
            int slot = 0;
            int slotAt = words.IndexOf("--slot");
            if (slotAt >= 0)
            {
                if (slotAt + 1 >= words.Count || !int.TryParse(words[slotAt + 1], out slot)) return Usage();
                words.RemoveRange(slotAt, 2);
            }
            string mode = words.Count > 0 ? words[0] : string.Empty;
            if (mode == "join" ? words.Count < 2 || words.Count > 3 : words.Count > 1) return Usage();

            Game.Start(Game.DefaultDataPath);
            EngineHost.RunUntil(() => MainMenuManager._current != null, 600);
            EngineHost.Run(2);
            switch (mode)
            {
                case "": break;
                case "server": MainMenuManager._current.Init_MultiplayerServer(); break;
                case "solo": if (!EnterGame(0, slot)) return 1; break;
                case "host": if (!EnterGame(1, slot)) return 1; break;
                case "join":
                    if (!EnterGame(2, slot)) return 1;
                    ((InputField)Blanks.Get(MainMenuManager._current, "_ipAddressField")).text = words[1];
                    ((InputField)Blanks.Get(MainMenuManager._current, "_passwordField")).text = words.Count > 2 ? words[2] : string.Empty;
                    MainMenuManager._current.Connect_ToServer();
                    break;
                default: return Usage();
            }
            using var cancel = new CancellationTokenSource();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; cancel.Cancel(); };
            EngineHost.RunRealtime(cancel.Token);
            return 0;
        }

        // The character select screen in the given host mode, the slot selected, then the enter button.
        static bool EnterGame(int hostMode, int slot)
        {
            MainMenuManager menu = MainMenuManager._current;
            menu.Set_HostMode(hostMode);
            menu.Set_MenuCondition(1);
            if (slot < 0 || slot >= ProfileDataManager._current._characterFiles.Length)
            {
                Console.Error.WriteLine($"There is no character slot {slot}.");
                return false;
            }
            ProfileDataManager._current.Set_FileIndex(slot);
            EngineHost.Run(2);
            if (!((Button)Blanks.Get(menu.GetComponent<CharacterSelectManager>(), "_enterGameButton")).interactable)
            {
                Console.Error.WriteLine($"Character slot {slot} is empty: create a character first.");
                return false;
            }
            menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
            return true;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: Launcher [server | solo | host | join ADDRESS [PASSWORD]] [--slot N]");
            return 2;
        }
    }
}
