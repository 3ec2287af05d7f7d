// The start: the main menu, and the dedicated server with its typed console.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Mirror;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game's start through its real menus and console, each test from a fresh data folder,
/// and checks the menu condition, the console log and the error list that TestGame gathers.
/// StartServer hosts a dedicated server through the host settings window and returns its port, and
/// the server tests run after it. Commands typed at the terminal reach the server's console, and
/// their answers are read back from the console's text field.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Read again on each use, so it always shows the console's latest text.
    /// </summary>
    static string Log => TestGame.Field<Text>(HostConsole._current, "_consoleTextField").text;
    /// <summary>
    /// The text is escaped so that characters such as '.' match literally; this counts
    /// non-overlapping occurrences.
    /// </summary>
    static int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    // Hosts a dedicated server named "Test Realm" on a free port, through the host settings window.
    static int StartServer()
    {
        TestGame.Start();
        // The port is one the system had free a moment before, so parallel or earlier runs don't
        // collide.
        int port = TestGame.FreePort();
        MainMenuManager menu = MainMenuManager._current;
        TestGame.Field<InputField>(menu, "_serverNameInput").text = "Test Realm";
        TestGame.Field<InputField>(menu, "_serverPortInput").text = port.ToString();
        TestGame.Field<InputField>(menu, "_serverMaxConnectionsInput").text = "4";
        menu.Save_HostSettingsToProfile();
        menu.Init_MultiplayerServer();
        // Two seconds is 121 frames (2 × 60 + 1), giving the server time to initialise.
        TestGame.Seconds(2);
        return port;
    }

    [Fact]
    public void The_start_reaches_the_main_menu_and_runs_without_errors()
    {
        TestGame.Start();
        TestGame.Seconds(2);
        Assert.Equal(MainMenuCondition.MainMenu, MainMenuManager._current._mainMenuCondition);
        // A fresh data folder gets its host settings profile written during start.
        Assert.True(File.Exists(Path.Combine(TestGame.DataPath, "profileCollections", "atl_hostSettingsProfile")));
        Assert.Equal("ATLYSS Server", TestGame.Field<InputField>(MainMenuManager._current, "_serverNameInput").text);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Create_writes_the_character_to_its_slot_but_not_with_a_blank_nickname()
    {
        TestGame.Start();
        // A nickname of a single space counts as blank and is refused.
        Assert.False(Launcher.Program.CreateCharacter(2, 1, " "));
        Assert.True(Launcher.Program.CreateCharacter(2, 1, "Aria"));
        // Slot 2 already holds Aria, so this call fails and the file below still holds Aria.
        Assert.False(Launcher.Program.CreateCharacter(2, 0, "Bea"));
        var file = UnityEngine.JsonUtility.FromJson<CharacterFile>(File.ReadAllText(Path.Combine(TestGame.DataPath, "profileCollections", "atl_characterProfile_2")));
        Assert.Equal(("Aria", "Poon", false), (file._nickName, file._appearanceProfile._setRaceTag, file._isEmptySlot));
        Assert.Equal(MainMenuCondition.CharacterSelect, MainMenuManager._current._mainMenuCondition);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_dedicated_server_starts_and_listens_on_its_port()
    {
        int port = StartServer();
        Assert.True(NetworkServer.active);
        Assert.Equal(MainMenuCondition.ServerMenu, MainMenuManager._current._mainMenuCondition);
        Assert.Contains($"Server (Test Realm) Initialized. Port: {port}.", Log);
        Assert.Equal("Test Realm succesfully hosted!", TestGame.Field<Text>(HostConsole._current, "_networkStatusMessage").text);
        // A plain TCP connect shows the port really accepts connections, beyond what the log
        // claims.
        using var client = new TcpClient();
        client.Connect(IPAddress.Loopback, port);
        Assert.True(client.Connected);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void The_console_answers_each_typed_command()
    {
        StartServer();
        TestGame.Type("/help");
        Assert.Contains("/maplist - displays all loaded map instances on the server.", Log);
        TestGame.Type("/clients");
        Assert.Contains("There are no connected clients.", Log);
        TestGame.Type("/maplist");
        Assert.Contains("There are no loaded map instances.", Log);
        TestGame.Type("/kick");
        TestGame.Type("/ban");
        // With no argument, /kick and /ban each print this message once.
        Assert.Equal(2, Count("Invalid output."));
        TestGame.Type("/kick 3");
        TestGame.Type("/ban 3");
        // One answer came from /clients and one each from /kick 3 and /ban 3, which makes three.
        Assert.Equal(3, Count("There are no connected clients."));
        TestGame.Type("/nope");
        Assert.Contains("'/nope' is invalid command.", Log);
        TestGame.Type("/cancelsd");
        Assert.Contains("Server is not undergoing a shutdown.", Log);
        TestGame.Type("/starthost");
        Assert.Contains("Server is already running.", Log);
        TestGame.Type("hello realm");
        // Text without a leading slash is echoed after a closing bracket and ends with a newline.
        Assert.Matches(@"\] hello realm\n", Log);
        TestGame.Type("see you at 5/6");
        // A slash in the middle of a line is not taken as a command.
        Assert.DoesNotContain("'/you' is invalid command.", Log);
        TestGame.Type("/savelog");
        // The data folder is fresh, so exactly one audit log exists.
        Assert.Single(Directory.GetFiles(Path.Combine(TestGame.DataPath, "AuditLogs"), "AuditLog_*.rtf"));
        TestGame.Type("/clear");
        Assert.Equal(string.Empty, Log);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_shutdown_counts_down_unless_cancelled_and_the_server_starts_again()
    {
        StartServer();
        TestGame.Type("/shutdown 3");
        Assert.Contains("The server will be shutting down soon (Set Timer: 3).", Log);
        // At 91 frames, a countdown message has appeared but the 3-second timer has not run out.
        TestGame.Seconds(1.5f);
        Assert.Contains("Server shut down in 3 seconds...", Log);
        TestGame.Type("/cancelsd");
        Assert.Contains("Server shutdown cancelled.", Log);
        // Waiting well past the 3-second timer shows that the cancelled shutdown never fires.
        TestGame.Seconds(5);
        Assert.True(NetworkServer.active);
        TestGame.Type("/shutdown 2");
        // A second shutdown while one is pending is refused.
        TestGame.Type("/shutdown 2");
        Assert.Contains("Server already undergoing shutdown phase.", Log);
        // Waits up to 300 frames for the 2-second timer to stop the server.
        Assert.True(TestGame.Until(() => !NetworkServer.active, 5));
        Assert.Equal(MainMenuCondition.MainMenu, MainMenuManager._current._mainMenuCondition);
        TestGame.Type("/starthost");
        Assert.True(NetworkServer.active);
        Assert.Empty(TestGame.Errors);
    }
}
