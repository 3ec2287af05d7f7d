// Playing together (issue 6): solo, host, a client in another process joining a dedicated server, travel
// between map instances, kick, a wrong password, chat, and leaving.
using System.Net.Sockets;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    static string Log => TestGame.Field<Text>(HostConsole._current, "_consoleTextField").text;
    static string Status => TestGame.Field<Text>(HostConsole._current, "_networkStatusMessage").text;

    static Player Solo(string nickname = "Soloist", int hostMode = 0)
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, nickname);
        Player player = TestGame.EnterGame(0, hostMode);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active, 5));
        return player;
    }

    [Fact]
    public void Solo_play_brings_the_character_to_the_hub_spawn_point()
    {
        Player player = Solo();
        Assert.True(AtlyssNetworkManager._current._inSoloMode);
        Assert.Equal("Soloist", player._nickname);
        Assert.Equal(Launcher.MapScenes.Hub, player.gameObject.scene.path);
        Assert.Equal(ZoneType.Safe, player._playerZoneType);
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), player.transform.position) < 1.5f);
        Assert.Contains("[ID 0] Stats profile applied for Soloist.", Log);
        Assert.Contains("[ID 0] Skills applied for Soloist.", Log);
        Assert.Equal("Sanctum [ID:0]", HostConsole._current._instanceListEntries[0]._dataNameText.text);
        Assert.Equal(MainMenuCondition.In_Game, MainMenuManager._current._mainMenuCondition);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_host_listens_for_other_players_and_announces_its_own()
    {
        Player player = Solo("Hostess", 1);
        Assert.False(AtlyssNetworkManager._current._inSoloMode);
        Assert.True(player._isHostPlayer);
        Assert.Contains("] Hostess connected to the server.", Log);
        using var client = new TcpClient();
        client.Connect("127.0.0.1", AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port);
        Assert.Empty(TestGame.Errors);
    }

    // A character in slot 0 joining the server on 127.0.0.1:port through the join prompt, as a user does.
    static void Join(int port, string password = "")
    {
        TestGame.CreateCharacter(0, "Visitor");
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)port;
        MainMenuManager menu = MainMenuManager._current;
        menu.Set_HostMode(2);
        menu.Set_MenuCondition(1);
        ProfileDataManager._current.Set_FileIndex(0);
        TestGame.Frames(2);
        menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Assert.True(menu._joinServerElement.isEnabled);
        TestGame.Field<InputField>(menu, "_ipAddressField").text = "127.0.0.1";
        TestGame.Field<InputField>(menu, "_passwordField").text = password;
        menu.Connect_ToServer();
    }

    [Fact]
    public void A_client_in_another_process_joins_a_dedicated_server_and_is_kicked()
    {
        TestGame.Start();
        int port = TestGame.FreePort();
        using var server = new ServerProcess(port);
        Join(port);
        Assert.True(server.WaitFor("[ID 1] Visitor connected to the server.", 20), server.Output);
        Assert.True(server.WaitFor("Sending Visitor to scene " + Launcher.MapScenes.Hub, 10), server.Output);
        Assert.True(TestGame.RealtimeUntil(() => ChatBehaviour._current != null && ChatBehaviour._current._chatMessages.Exists(m => m.Contains("Visitor connected to the server.")), 10));
        server.Type("/clients");
        Assert.True(server.WaitFor("[connID: 1] Visitor", 5), server.Output);
        server.Type("/maplist");
        Assert.True(server.WaitFor("Sanctum [ID:0]", 5), server.Output);
        server.Type("hello adventurers");
        Assert.True(TestGame.RealtimeUntil(() => ChatBehaviour._current._chatMessages.Exists(m => m.Contains("[SERVER]</b>: hello adventurers")), 5));
        server.Type("/kick 7");
        Assert.True(server.WaitFor("connectionID 7 does not exist.", 5), server.Output);
        server.Type("/kick 1");
        Assert.True(server.WaitFor("Kicked connectionID 1.", 5), server.Output);
        Assert.True(TestGame.RealtimeUntil(() => !NetworkClient.active && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu, 10));
        Assert.Equal("Disconnected.", Status);
    }

    [Fact]
    public void A_wrong_password_is_refused()
    {
        TestGame.Start();
        int port = TestGame.FreePort();
        using var server = new ServerProcess(port, "opensesame");
        Join(port, "letmein");
        Assert.True(server.WaitFor("connection ID 1 disconnected, incorrect password was recieved.", 20), server.Output);
        Assert.True(TestGame.RealtimeUntil(() => !NetworkClient.active, 10));
        Assert.DoesNotContain("Visitor connected", server.Output);
    }
}
