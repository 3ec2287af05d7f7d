// The start: does what the Unity player does with the game (Game.Start), then presses what a user presses in
// the main menu for the arguments given, and runs the frame loop until Application.Quit or Ctrl+C.
//   (none)                          the main menu
//   server                          host a dedicated server (its console reads typed commands)
//   create NICKNAME [--race N] [--slot N]   create a character of race N (0) in slot N (0), then character select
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
        /// <summary>
        /// Exit codes: 2 for bad arguments (from Usage), 1 when a menu step fails, 0 once the frame
        /// loop ends.
        /// </summary>
        public static int Main(string[] args)
        {
            var words = new List<string>(args);
            int slot = 0, race = 0;
            // Flags are parsed and removed before the word counts are checked, so the counts below
            // see only the mode and its operands. Only the first "--slot" is taken.
            int slotAt = words.IndexOf("--slot");
            if (slotAt >= 0)
            {
                // A flag with no following word or a non-integer value is a usage error.
                // RemoveRange(slotAt, 2) relies on the value being there.
                if (slotAt + 1 >= words.Count || !int.TryParse(words[slotAt + 1], out slot)) return Usage();
                words.RemoveRange(slotAt, 2);
            }
            // Searched after "--slot" is removed, so raceAt indexes the shortened list.
            int raceAt = words.IndexOf("--race");
            if (raceAt >= 0)
            {
                if (raceAt + 1 >= words.Count || !int.TryParse(words[raceAt + 1], out race)) return Usage();
                words.RemoveRange(raceAt, 2);
            }
            string mode = words.Count > 0 ? words[0] : string.Empty;
            // join takes 2 or 3 words (mode, address, optional password) and create exactly 2.
            // Every other mode takes at most 1. An unknown mode passes this check and is rejected
            // by the switch default, after the game has started.
            if (mode == "join" ? words.Count < 2 || words.Count > 3 : mode == "create" ? words.Count != 2 : words.Count > 1) return Usage();
            // A race only means something when creating a character.
            if (raceAt >= 0 && mode != "create") return Usage();

            Game.Start(Game.DefaultDataPath);
            // Every case below goes through MainMenuManager._current, so it has to be set first.
            // The result of the wait is not checked here.
            EngineHost.RunUntil(() => MainMenuManager._current != null, 600);
            EngineHost.Run(2);
            switch (mode)
            {
                case "": break;
                case "server": MainMenuManager._current.Init_MultiplayerServer(); break;
                case "create": if (!CreateCharacter(slot, race, words[1])) return 1; break;
                case "solo": if (!EnterGame(0, slot)) return 1; break;
                case "host": if (!EnterGame(1, slot)) return 1; break;
                case "join":
                    if (!EnterGame(2, slot)) return 1;
                    ((InputField)Blanks.Get(MainMenuManager._current, "_ipAddressField")).text = words[1];
                    ((InputField)Blanks.Get(MainMenuManager._current, "_passwordField")).text = words.Count > 2 ? words[2] : string.Empty;
                    // Connect_ToServer reads the address and password fields filled just above.
                    // EnterGame has already set host mode 2 and picked the character.
                    MainMenuManager._current.Connect_ToServer();
                    break;
                default: return Usage();
            }
            using var cancel = new CancellationTokenSource();
            // Cancelling the event keeps the process alive. The token stops RunRealtime, so Main
            // still returns 0.
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; cancel.Cancel(); };
            EngineHost.RunRealtime(cancel.Token);
            return 0;
        }

        // The character select screen in the given host mode, the slot selected, then the enter button.
        static bool EnterGame(int hostMode, int slot)
        {
            MainMenuManager menu = MainMenuManager._current;
            menu.Set_HostMode(hostMode);
            menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
            // The slot is checked against the profile's file array before Set_FileIndex uses it.
            if (slot < 0 || slot >= ProfileDataManager._current._characterFiles.Length)
            {
                Console.Error.WriteLine($"There is no character slot {slot}.");
                return false;
            }
            ProfileDataManager._current.Set_FileIndex(slot);
            // Two frames let the select screen refresh its buttons for the new slot before one is
            // read.
            EngineHost.Run(2);
            // The enter button being off is taken to mean the slot holds no character.
            if (!((Button)Blanks.Get(menu.GetComponent<CharacterSelectManager>(), "_enterGameButton")).interactable)
            {
                Console.Error.WriteLine($"Character slot {slot} is empty: create a character with `create NICKNAME --slot {slot}`.");
                return false;
            }
            menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
            return true;
        }

        // Character select with the slot selected, its create button, the race; the nickname typed once the base stats
        // have rolled, then create once its button is on (off for a blank name): the game writes the slot's file and
        // returns to character select.
        public static bool CreateCharacter(int slot, int race, string nickname)
        {
            MainMenuManager menu = MainMenuManager._current;
            CharacterCreationManager creation = menu.GetComponent<CharacterCreationManager>();
            menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
            if (slot < 0 || slot >= ProfileDataManager._current._characterFiles.Length) return Fail($"There is no character slot {slot}.");
            ProfileDataManager._current.Set_FileIndex(slot);
            EngineHost.Run(2);
            // The create button being off is taken to mean the slot is already used.
            if (!((Button)Blanks.Get(menu.GetComponent<CharacterSelectManager>(), "_characterCreateButton")).interactable)
                return Fail($"Character slot {slot} already holds a character.");
            // Valid races run from 0 to _raceDisplayModels.Length - 1, the range SelectRace
            // indexes.
            if (race < 0 || race >= creation._raceDisplayModels.Length) return Fail($"There is no race {race} (0 to {creation._raceDisplayModels.Length - 1}).");
            menu.Set_MenuCondition((int)MainMenuCondition.CharacterCreation);
            // SelectRace starts a stat roll, which holds _isRollingStats for 0.35 s. The create
            // button stays off during the roll.
            creation.SelectRace(race);
            // The launcher reads these creation fields by name, so renaming them breaks it.
            EngineHost.RunUntil(() => !(bool)Blanks.Get(creation, "_isRollingStats"), 60);
            ((InputField)Blanks.Get(creation, "_characterNameInputField")).text = nickname;
            // The create button is recomputed each frame from the name and the roll flag. If it is
            // still off after the wait, the name counts as blank.
            if (!EngineHost.RunUntil(() => ((Button)Blanks.Get(creation, "_createCharacterButton")).interactable, 30))
                return Fail("A character needs a nickname: the create button stays off for a blank one.");
            // CreateCharacter saves the slot's file and switches back to character select.
            creation.CreateCharacter();
            return true;
        }

        static bool Fail(string message)
        {
            Console.Error.WriteLine(message);
            return false;
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: Launcher [server | create NICKNAME [--race N] | solo | host | join ADDRESS [PASSWORD]] [--slot N]");
            return 2;
        }
    }
}
