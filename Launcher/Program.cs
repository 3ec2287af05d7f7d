// The start: does what the Unity player does with the game (Game.Start), then presses what a user presses in
// the main menu for the argument given, and runs the frame loop until Application.Quit or Ctrl+C.
//   (none)                the main menu
//   server                host a dedicated server (its console reads typed commands)
using System;
using System.Threading;
using UnityEngine;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Game.Start(Game.DefaultDataPath);
            EngineHost.RunUntil(() => MainMenuManager._current != null, 600);
            string mode = args.Length > 0 ? args[0] : string.Empty;
            if (mode == "server") MainMenuManager._current.Init_MultiplayerServer();
            else if (mode != string.Empty)
            {
                Console.Error.WriteLine($"Unknown argument '{mode}'.");
                return 2;
            }
            using var cancel = new CancellationTokenSource();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; cancel.Cancel(); };
            EngineHost.RunRealtime(cancel.Token);
            return 0;
        }
    }
}
