// Starts the game as the Launcher does, in a fresh data folder, with a terminal as standard input (as the
// dedicated server's console expects) and the log's errors collected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Errors, DataPath and the terminal are shared by all tests, which is why the assembly runs them
/// one at a time.
/// </summary>
public static class TestGame
{
    public static readonly List<string> Errors = new List<string>();
    public static string DataPath { get; private set; }
    static int _terminal = -1;

    static TestGame()
    {
        // Only errors, asserts and exceptions are kept; plain logs and warnings are ignored.
        EngineHost.LogReceived += (message, type) => { if (type != LogType.Log && type != LogType.Warning) Errors.Add(message); };
        // Opened once per process, so standard input is already the terminal when any game starts.
        OpenTerminal();
    }

    // A fresh game at its main menu; dataPath reuses a data folder (a restart of the program).
    public static void Start(string dataPath = null)
    {
        // A new folder per test keeps profiles and logs from earlier tests out; passing a path
        // reuses one.
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "atlyss-tests", Guid.NewGuid().ToString("N"));
        // Cleared per start so each test's Assert.Empty sees only its own errors.
        Errors.Clear();
        Launcher.Game.Start(DataPath);
        Assert.True(EngineHost.RunUntil(() => MainMenuManager._current != null && ProfileDataManager._current._hostSettingsProfile != null, 300));
        EngineHost.Run(2);
    }

    // Creates a character in the slot through the character creation screen, as a user does, and returns to
    // character select.
    public static void CreateCharacter(int slot, string nickname, int race = 0)
    {
        MainMenuManager menu = MainMenuManager._current;
        CharacterCreationManager creation = menu.GetComponent<CharacterCreationManager>();
        menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        ProfileDataManager._current.Set_FileIndex(slot);
        menu.Set_MenuCondition((int)MainMenuCondition.CharacterCreation);
        creation.SelectRace(race);
        Frames(30);
        Field<UnityEngine.UI.InputField>(creation, "_characterNameInputField").text = nickname;
        creation.CreateCharacter();
        Frames(2);
    }

    // Enters the game with the character in the slot, in the given host mode (0 solo, 1 host), and waits until
    // the player is in game.
    public static Player EnterGame(int slot, int hostMode = 0)
    {
        MainMenuManager menu = MainMenuManager._current;
        menu.Set_HostMode(hostMode);
        menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        ProfileDataManager._current.Set_FileIndex(slot);
        Frames(2);
        // 20 seconds is 1200 frames.
        menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Assert.True(Until(() => Player._mainPlayer != null && Player._mainPlayer._currentGameCondition == GameCondition.In_Game, 20));
        return Player._mainPlayer;
    }

    // A key held for some frames and let go, as a user presses it; the frames after let the release be seen.
    public static void Press(KeyCode key, int framesDown = 1, int framesAfter = 0)
    {
        EngineHost.SetKey(key, true);
        Frames(framesDown);
        EngineHost.SetKey(key, false);
        Frames(framesAfter);
    }

    // Puts the player at a position, its character controller off meanwhile, as a teleport does.
    public static void Move(Player player, Vector3 position)
    {
        // An enabled CharacterController would move the player back, so it is off while the
        // position is set.
        player.GetComponent<CharacterController>().enabled = false;
        player.transform.position = position;
        player.GetComponent<CharacterController>().enabled = true;
    }

    public static void Frames(int count) => EngineHost.Run(count);
    /// <summary>
    /// 60 frames a second plus one, so the wait is strictly past the time: 0.5 s runs 31 frames and
    /// 2 s runs 121.
    /// </summary>
    public static void Seconds(float seconds) => EngineHost.Run((int)(seconds * 60f) + 1);
    /// <summary>
    /// No extra frame here: 5 seconds allow 300.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 10f) => EngineHost.RunUntil(condition, (int)(seconds * 60f));

    // Steps frames at their real pace (about 60 a second) until the condition holds: for waits on another process.
    public static bool RealtimeUntil(Func<bool> condition, float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            if (condition()) return true;
            EngineHost.Step();
            // About one frame at 60 a second, so the other process gets real time.
            System.Threading.Thread.Sleep(16);
        }
        // One last check once time has run out.
        return condition();
    }

    public static T Field<T>(object target, string name) => (T)Launcher.Blanks.Get(target, name);

    // A second player: the character in slot 1 joins a server on this machine from another process (the Launcher's
    // `join`, in a terminal), its files beside the Launcher's program.
    public static System.Diagnostics.Process JoinFromAnotherProcess(int port)
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "ATLYSS_Data", "profileCollections");
        Directory.CreateDirectory(folder);
        // Slot 1 of this game becomes slot 0 in the folder beside the Launcher; true replaces a
        // copy left by an earlier run.
        File.Copy(Path.Combine(DataPath, "profileCollections", "atl_characterProfile_1"), Path.Combine(folder, "atl_characterProfile_0"), true);
        File.WriteAllText(Path.Combine(folder, "atl_hostSettingsProfile"), JsonUtility.ToJson(new ServerHostSettings_Profile { _serverName = "Guest Realm", _serverPort = port, _maxAllowedConnections = 4 }));
        // script runs the join in a pseudo-terminal of its own and discards its typescript to
        // /dev/null.
        var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("script", $"-qfec \"dotnet {Path.Combine(AppContext.BaseDirectory, "Launcher.dll")} join 127.0.0.1\" /dev/null")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false });
        // The output is drained so the child never blocks on a full pipe.
        process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        return process;
    }

    public static int FreePort()
    {
        // Port 0 lets the system choose a free port; the listener is stopped so the game can bind
        // it.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Keys typed at the terminal, as a user types them at the dedicated server's console.
    public static void Type(string line)
    {
        // "\r" is Enter as a terminal sends it.
        byte[] bytes = Encoding.ASCII.GetBytes(line + "\r");
        write(_terminal, bytes, bytes.Length);
        System.Threading.Thread.Sleep(50);
        // Frames grow with the line, so "/help" gets 8.
        Frames(line.Length + 3);
    }

    static void OpenTerminal()
    {
        // grantpt and unlockpt must come before the secondary side is opened. dup2 onto 0 then
        // makes it standard input, so bytes written to _terminal reach the console.
        _terminal = posix_openpt(2 | 0x100);
        grantpt(_terminal);
        unlockpt(_terminal);
        dup2(open(Marshal.PtrToStringAnsi(ptsname(_terminal)), 2 | 0x100), 0);
    }
    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);
    [DllImport("libc")] static extern int open(string path, int flags);
    [DllImport("libc")] static extern int dup2(int oldFd, int newFd);
    [DllImport("libc")] static extern int write(int fd, byte[] buffer, int count);
}
