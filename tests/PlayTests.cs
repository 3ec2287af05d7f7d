// Playing together: solo, host, clients in other processes joining a dedicated server and
// playing in its world, travel between map instances, a ban, a wrong password, chat, and leaving.
using System.Linq;
using System.Net.Sockets;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game through TestGame and drives it with menu calls, simulated keys and
/// network commands. It then checks public state, private UI text read by field name and the host
/// console log, and most tests end by requiring TestGame.Errors to be empty.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Log and Status read the host console's Text components by field name, so assertions see what
    /// the console shows; Status carries network messages such as "Disconnected.".
    /// </summary>
    static string Log => TestGame.Field<Text>(HostConsole._current, "_consoleTextField").text;
    static string Status => TestGame.Field<Text>(HostConsole._current, "_networkStatusMessage").text;

    /// <summary>
    /// A hostMode of 0 enters solo and 1 enters as host, as the tests using each check through
    /// _inSoloMode and _isHostPlayer. The port comes from TestGame.FreePort and is set on the
    /// transport before EnterGame, so a host listens there.
    /// </summary>
    static Player Solo(string nickname = "Soloist", int hostMode = 0)
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, nickname);
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)TestGame.FreePort();
        Player player = TestGame.EnterGame(0, hostMode);
        // Waiting for Active, then two frames, keeps callers from asserting on a player that is
        // still being set up.
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active, 5));
        TestGame.Frames(2);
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
        // The hub spawn point is at (0, 1, 0), with 1.5 units of slack.
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), player.transform.position) < 1.5f);
        // "[ID 0]" is the host's own connection id; the two lines show the saved stats and skills
        // profiles were applied for this character.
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
        // A plain TCP connect to the transport's port succeeds only if the host accepts
        // connections; the using declaration closes the socket when the test ends.
        using var client = new TcpClient();
        client.Connect("127.0.0.1", AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port);
        Assert.Empty(TestGame.Errors);
    }

    // A character in slot 0 joining the server on 127.0.0.1:port through the join prompt, as a user does.
    static void Join(int port, string password = "", bool create = true)
    {
        // Passing create: false keeps the slot-0 character made earlier, so a second join reuses
        // the same profile.
        if (create) TestGame.CreateCharacter(0, "Visitor");
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)port;
        MainMenuManager menu = MainMenuManager._current;
        // In Join_Multiplayer mode, selecting a character opens the join prompt instead of
        // entering a game, which the assertion below checks. The two frames let character select
        // come up before the selection.
        menu.Set_HostMode((int)NetworkInitCondition.Join_Multiplayer);
        menu.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        ProfileDataManager._current.Set_FileIndex(0);
        TestGame.Frames(2);
        menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Assert.True(menu._joinServerElement.isEnabled);
        // The address and password are typed into the prompt's input fields as a user would before
        // connecting.
        TestGame.Field<InputField>(menu, "_ipAddressField").text = "127.0.0.1";
        TestGame.Field<InputField>(menu, "_passwordField").text = password;
        menu.Connect_ToServer();
    }

    [Fact]
    public void A_client_in_another_process_joins_a_dedicated_server_and_is_banned()
    {
        TestGame.Start();
        int port = TestGame.FreePort();
        // The server runs in another process; the using declaration kills it at the end unless it
        // was disposed earlier.
        using var server = new ServerProcess(port);
        Join(port);
        // server.Output is the failure message, so a timeout shows all the server printed; this
        // client's connection gets id 1.
        Assert.True(server.WaitFor("[ID 1] Visitor connected to the server.", 20), server.Output);
        Assert.True(server.WaitFor("Sending Visitor to scene " + Launcher.MapScenes.Hub, 10), server.Output);
        // RealtimeUntil steps this game while waiting in real time, so the client keeps receiving;
        // the server's join announcement shows in chat once ChatBehaviour exists.
        Assert.True(TestGame.RealtimeUntil(() => ChatBehaviour._current != null && ChatBehaviour._current._chatMessages.Exists(m => m.Contains("Visitor connected to the server.")), 10));
        // Lines typed into the server console starting with a slash are commands; other text is
        // broadcast to chat tagged [SERVER], as the next assertions show.
        server.Type("/clients");
        Assert.True(server.WaitFor("[connID: 1] Visitor", 5), server.Output);
        server.Type("/maplist");
        Assert.True(server.WaitFor("Sanctum [ID:0]", 5), server.Output);
        server.Type("hello adventurers");
        Assert.True(TestGame.RealtimeUntil(() => ChatBehaviour._current._chatMessages.Exists(m => m.Contains("[SERVER]</b>: hello adventurers")), 5));
        // Connection id 7 was never assigned, so the kick is refused with a message.
        server.Type("/kick 7");
        Assert.True(server.WaitFor("connectionID 7 does not exist.", 5), server.Output);
        // The ban first kicks connection 1; the client then loses its connection and falls back to
        // the main menu with "Disconnected." as status.
        server.Type("/ban 1");
        Assert.True(server.WaitFor("Kicked connectionID 1.", 5), server.Output);
        Assert.True(TestGame.RealtimeUntil(() => !NetworkClient.active && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu, 10));
        Assert.Equal("Disconnected.", Status);
        // The server closes a fresh raw TCP connection from the banned address: Read returning 0
        // means the remote end shut the stream. The 5000 ms receive timeout makes a connection
        // left open end in an exception rather than a hang.
        using (var again = new TcpClient("127.0.0.1", port))
        {
            again.ReceiveTimeout = 5000;
            Assert.Equal(0, again.GetStream().Read(new byte[1], 0, 1));
        }
        // With the server killed, a new join through the same prompt must end in the
        // connection-failed status naming the address.
        server.Dispose();
        TestGame.Frames(2);
        Join(port, create: false);
        Assert.True(TestGame.RealtimeUntil(() => Status == "Connection to server failed. (127.0.0.1)", 10), Status);
    }

    [Fact]
    public void A_wrong_password_is_refused_and_a_client_gone_while_loading_is_not_set_up()
    {
        TestGame.Start();
        int port = TestGame.FreePort();
        // The server requires "opensesame", and the first join sends "letmein".
        using var server = new ServerProcess(port, "opensesame");
        Join(port, "letmein");
        Assert.True(server.WaitFor("connection ID 1 disconnected, incorrect password was recieved.", 20), server.Output);
        Assert.True(TestGame.RealtimeUntil(() => !NetworkClient.active, 10));
        // The refusal comes before the player is set up, so the server never announces Visitor.
        Assert.DoesNotContain("Visitor connected", server.Output);

        TestGame.Frames(2);
        // The second attempt, with the right password, gets connection id 2.
        Join(port, "opensesame", create: false);
        Assert.True(server.WaitFor("Profile player data recieved from connection ID 2.", 20), server.Output);
        // The client stops as soon as the server has its profile data, and the server must then
        // not apply stats to the connection that has gone.
        AtlyssNetworkManager._current.StopClient();
        // A condition that never holds makes RealtimeUntil simply let 5 seconds of real time pass.
        TestGame.RealtimeUntil(() => false, 5f);
        Assert.DoesNotContain("[ID 2] Stats profile applied", server.Output);
    }

    [Fact]
    public void A_portal_sends_the_player_to_another_instance_and_the_recall_brings_it_back()
    {
        Player player = Solo();
        // HostColliders collects colliders named with the _hostCameraCollider_ prefix; one is a
        // 200 by 1 by 200 box centred half a unit below the origin.
        Collider[] HostColliders() => Object.FindObjectsOfType<Collider>().Where(c => c.name.StartsWith("_hostCameraCollider_")).ToArray();
        Assert.Contains(HostColliders(), c => c is BoxCollider box && box.size == new Vector3(200f, 1f, 200f) && box.transform.position == new Vector3(0f, -0.5f, 0f));
        // A sphere of radius 3, centred one unit up, is added to the hub's environment group.
        // After the return to the hub, a host collider of that shape is expected.
        SphereCollider rock = Launcher.Blanks.Make<SphereCollider>("_rock", GameManager._current._loadedHubScene._environmentGroup.transform);
        (rock.radius, rock.center) = (3f, Vector3.up);
        // (0, 1, 23.5) is the hub's portal to the field; the interact key is held for two frames,
        // then released.
        TestGame.Move(player, new Vector3(0f, 1f, 23.5f));
        TestGame.Frames(3);
        EngineHost.SetKey(InputControlManager.current.interact, true);
        TestGame.Frames(2);
        EngineHost.SetKey(InputControlManager.current.interact, false);
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Field && player._currentGameCondition == GameCondition.In_Game, 10));
        Assert.Equal(ZoneType.Field, player._playerZoneType);
        Assert.Equal("Outer Field", TestGame.Field<Text>(InGameUI._current, "_text_zoneNameTitle").text);
        Assert.Contains("Instance Outer Field [ID: 0] loaded.", Log);
        // Two instances are listed now: the hub and the loaded field.
        Assert.Equal(2, HostConsole._current._instanceListEntries.Count);
        // The recall command is called directly and returns the player to the hub spawn point.
        player.Cmd_Recall_ToHubMap();
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Hub && player._currentGameCondition == GameCondition.In_Game, 10));
        Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), player.transform.position) < 1.5f);
        // Left empty, the field instance is unloaded and drops from the list; the limit of 15
        // allows for that.
        Assert.True(TestGame.Until(() => HostConsole._current._instanceListEntries.Count == 1, 15));
        Assert.Contains("Outer Field [ID: 0] is empty. Unloading instance.", Log);
        // With the field unloaded, two scenes remain loaded.
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
        Assert.Contains(HostColliders(), c => c is SphereCollider sphere && (sphere.radius, sphere.center) == (3f, Vector3.up));

        // a forced abstract instance: a fresh copy is loaded for the next entry, and the player is sent to it
        void ToField()
        {
            // ToField repeats the walk into the portal, presses interact through TestGame.Press
            // and waits until the player is in the field and in game.
            TestGame.Move(player, new Vector3(0f, 1f, 23.5f));
            TestGame.Frames(3);
            TestGame.Press(InputControlManager.current.interact, 2);
            Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Field && player._currentGameCondition == GameCondition.In_Game, 10));
        }
        ToField();
        // Single fails unless exactly one map instance shares the player's scene.
        MapInstance first = Object.FindObjectsOfType<MapInstance>().Single(m => m.gameObject.scene == player.gameObject.scene);
        // The flag is set on the instance object directly; after the recall and a second ToField,
        // two Outer Field instances exist and the player is in the newer scene.
        first._forceAbstractInstance = true;
        player.Cmd_Recall_ToHubMap();
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Hub && player._currentGameCondition == GameCondition.In_Game, 10));
        TestGame.Seconds(2.5f); // the portal's command buffer runs out
        ToField();
        Assert.Equal(2, Object.FindObjectsOfType<MapInstance>().Count(m => m._mapName == "Outer Field"));
        Assert.NotEqual(first.gameObject.scene, player.gameObject.scene);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_teleporter_moves_a_player_that_enters_it()
    {
        Player player = Solo();
        // Stepping onto (10, 1, -0.5) must bring the player within half a unit of (10, 1, 12).
        TestGame.Move(player, new Vector3(10f, 1f, -0.5f));
        Assert.True(TestGame.Until(() => Vector3.Distance(player.transform.position, new Vector3(10f, 1f, 12f)) < 0.5f, 2));
    }

    [Fact]
    public void Chat_reaches_the_players_with_the_senders_name_and_game_messages_reach_one()
    {
        // hostMode 1 makes this player the host, so chat runs through a server in this process.
        Player player = Solo("Talker", 1);
        ChatBehaviour chat = player.GetComponent<ChatBehaviour>();
        // The first Return focuses the chat input; after the text is set, the second Return sends
        // it and unfocuses.
        TestGame.Press(KeyCode.Return, 1, 2);
        Assert.True(chat._focusedInChat);
        TestGame.Field<InputField>(chat, "_chatInput").text = "well met";
        TestGame.Press(KeyCode.Return, 1, 2);
        Assert.False(chat._focusedInChat);
        // The chat list keeps the message in yellow after the sender's name and the console log
        // keeps it plain. The TextMesh on the player shows the coloured text, and it is empty
        // again 4 seconds later.
        Assert.Contains("Talker: <color=yellow>well met</color>", chat._chatMessages);
        Assert.Contains("Talker: well met", Log);
        Assert.Equal("<color=yellow>well met</color>", TestGame.Field<TextMesh>(chat, "_chatTm").text);
        TestGame.Seconds(4);
        Assert.Equal(string.Empty, TestGame.Field<TextMesh>(chat, "_chatTm").text);
        // A game logic message targeted at this player is appended to _gameLogicMessages; [^1]
        // reads the last entry.
        chat.Target_GameLogicMessage("You found a key.");
        Assert.Equal("You found a key.", chat._gameLogicMessages[^1]);
        // BackQuote and Return bring up the host console's input; text sent from there reaches the
        // player's chat tagged [SERVER].
        TestGame.Press(KeyCode.BackQuote, 1, 2);
        TestGame.Press(KeyCode.Return, 1, 2);
        TestGame.Field<InputField>(HostConsole._current, "_consoleInputField").text = "welcome all";
        TestGame.Press(KeyCode.Return, 1, 2);
        Assert.Contains(chat._chatMessages, m => m.Contains("[SERVER]</b>: welcome all"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Leaving_returns_to_the_main_menu_with_the_progress_saved()
    {
        Player player = Solo();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        // Gaining exactly the level-1 threshold from a level-1 source takes the character to level
        // 2.
        stats.GainExp(stats._statStruct._maxExp, 1);
        Assert.Equal(2, stats._currentLevel);
        // F12 is held for two frames to leave the game.
        EngineHost.SetKey(KeyCode.F12, true);
        TestGame.Frames(2);
        EngineHost.SetKey(KeyCode.F12, false);
        Assert.True(TestGame.Until(() => MainMenuManager._current != null && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu, 5));
        // Leaving stops server and client, leaves one scene loaded and empties the console log;
        // level 2 is already saved in the slot-0 file.
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.sceneCount);
        Assert.Equal(string.Empty, Log);
        Assert.Equal(2, ProfileDataManager._current._characterFiles[0]._statsProfile._currentLevel);

        // Entering again as host restores level 2 from the file.
        player = TestGame.EnterGame(0, 1);
        Assert.True(TestGame.Until(() => player.GetComponent<PlayerStats>()._currentLevel == 2, 5));
        // Init_DisconnectClient is the other way out: it also reaches the main menu and stops the
        // server.
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Init_DisconnectClient();
        Assert.True(TestGame.Until(() => MainMenuManager._current != null && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu && !NetworkServer.active, 5));
        Assert.Empty(TestGame.Errors);
    }

    // A dedicated server in another process, this game as one client and the character in slot 1 as another (a third
    // process): what a client does goes through the server, and its results come back as the server's state and RPCs.
    [Fact]
    public void Joined_clients_play_together_in_the_servers_world()
    {
        // The solo session brings Visitor to level 2 and leaves with F12, so the saved profile
        // carries level 2 into the join.
        Player player = Solo("Visitor");
        player.GetComponent<PlayerStats>().GainExp(player.GetComponent<PlayerStats>()._statStruct._maxExp, 1);
        TestGame.Press(KeyCode.F12, 2);
        Assert.True(TestGame.Until(() => MainMenuManager._current != null && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu && !NetworkServer.active, 5));
        TestGame.CreateCharacter(1, "Buddy");
        // The file is edited between leaving and joining, so the profile sent to the server holds
        // the points later spent on Mend and Quickstep.
        ProfileDataManager._current._characterFiles[0]._statsProfile._skillPoints = 2; // both of level 2's points unspent
        int port = TestGame.FreePort();
        using var server = new ServerProcess(port);
        Join(port, create: false);
        // Joining loads the world from the server, hence the limit of 30; Player._mainPlayer is
        // this process's own player.
        Assert.True(TestGame.RealtimeUntil(() => Player._mainPlayer != null && Player._mainPlayer._currentGameCondition == GameCondition.In_Game, 30), server.Output);
        player = Player._mainPlayer;
        PlayerInventory inventory = player.GetComponent<PlayerInventory>();
        PlayerStats stats = player.GetComponent<PlayerStats>();
        Assert.Equal(("Visitor", 2, 4, ZoneType.Safe), (player._nickname, stats._currentLevel, inventory._heldItems.Count, player._playerZoneType));
        Assert.Contains(Object.FindObjectsOfType<MapInstance>(), map => map._mapName == "Sanctum");

        using System.Diagnostics.Process other = TestGame.JoinFromAnotherProcess(port);
        // The finally block kills the other process and its children even when an assertion fails.
        try
        {
            Player buddy = null;
            // The lambda assigns buddy as it searches, so after the wait buddy is the player that
            // the other process joined with.
            Assert.True(TestGame.RealtimeUntil(() => (buddy = Object.FindObjectsOfType<Player>().FirstOrDefault(p => p._nickname == "Buddy")) != null && buddy._currentGameCondition == GameCondition.In_Game, 40), server.Output);
            Assert.True(Vector3.Distance(new Vector3(0f, 1f, 0f), buddy.transform.position) < 1.5f);

            // a walk reaches the server: the potion dropped there lands where the server has the player
            TestGame.Press(InputControlManager.current.forward, 30, 1);
            // With the stat menu open, the Health Potion entry is hovered through pointer events
            // while R is pressed; the menu then closes.
            TestGame.Press(InputControlManager.current.statMenu, 1, 2);
            var potions = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries.First(e => ((ItemListDataEntry)e)._itemData._itemName == "Health Potion");
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            potions.OnPointerEnter(pointer);
            TestGame.Press(KeyCode.R, 1, 2);
            potions.OnPointerExit(pointer);
            TestGame.Press(InputControlManager.current.statMenu, 1, 2);
            ItemObject potion = null;
            // The dropped item appears as an ItemObject within 3 units of where the player stands
            // after the walk.
            Assert.True(TestGame.RealtimeUntil(() => (potion = Object.FindObjectOfType<ItemObject>()) != null, 5));
            Assert.True(Vector3.Distance(player.transform.position, potion.transform.position) < 3f);
            TestGame.RealtimeUntil(() => false, 2f); // the server lets it be picked up once it has landed
            TestGame.Press(InputControlManager.current.interact, 1, 2);
            // !potion uses Unity's overloaded bool, true once the picked-up object is destroyed;
            // the held stack must then count 3.
            Assert.True(TestGame.RealtimeUntil(() => !potion && inventory._heldItems.Find(i => i._itemName == "Health Potion")._quantity == 3, 5));

            // Chat goes through the server, which logs "Visitor: hello there" and sends the
            // coloured line back.
            TestGame.Press(KeyCode.Return, 1, 2);
            TestGame.Field<InputField>(player.GetComponent<ChatBehaviour>(), "_chatInput").text = "hello there";
            TestGame.Press(KeyCode.Return, 1, 2);
            Assert.True(server.WaitFor("Visitor: hello there", 5), server.Output);
            Assert.True(TestGame.RealtimeUntil(() => player.GetComponent<ChatBehaviour>()._chatMessages.Contains("Visitor: <color=yellow>hello there</color>"), 5));

            // an attribute point, a skill rank and a cast, each through its command
            TestGame.Press(InputControlManager.current.statMenu, 1, 2);
            ((AttributeListDataEntry)TabMenu._current._statsCell._listDataEntries[3]).Init_ApplyAttributePoint();
            TestGame.Frames(2);
            // Index 3 is Vitality: applying one point drops the points from 2 to 1, Vitality from
            // 3 to 4 and raises max health from 124 to 132, 8 for the point.
            TabMenu._current._statsCell.Apply_AttributePoints();
            Assert.True(TestGame.RealtimeUntil(() => stats._currentAttributePoints == 1 && stats._playerAttributes[3]._attributeValue == 4 && stats._statStruct._maxHealth == 132, 5));
            ((SkillListDataEntry)TabMenu._current._skillsCell._listDataEntries[0]).Init_UpgradeSkillRank();
            PlayerCasting casting = player.GetComponent<PlayerCasting>();
            // Ranking up Mend puts it into loadout slot 0, which is done on the server and synced
            // back.
            Assert.True(TestGame.RealtimeUntil(() => casting._skillLoadoutSlots[0]._scriptSkill?._skillName == "Mend", 5));
            TestGame.Press(InputControlManager.current.statMenu, 1, 2);
            // Key 1 casts slot 0: mana goes from 65 to 57, and when the cast ends the Mend
            // condition is on the player.
            TestGame.Press(KeyCode.Alpha1, 1, 1);
            StatusEntity status = player.GetComponent<StatusEntity>();
            Assert.True(TestGame.RealtimeUntil(() => status._currentMana == 65 - 8, 3));
            Assert.True(TestGame.RealtimeUntil(() => !casting._isCasting && status._appliedConditions.Exists(c => c._scriptableCondition._conditionName == "Mend"), 5));

            // a cleared loadout is empty on the server too: the next skill learnt takes the first slot
            TestGame.Press(InputControlManager.current.statMenu, 1, 2);
            // Clearing unmarks Mend's skill struct; ranking up skill 1 then puts Quickstep into
            // slot 0, the first free slot.
            TabMenu._current._skillsCell.Clear_SkillLoadout();
            Assert.True(TestGame.RealtimeUntil(() => !casting._playerSkillStructs[0]._isAppliedToLoadout, 5));
            ((SkillListDataEntry)TabMenu._current._skillsCell._listDataEntries[1]).Init_UpgradeSkillRank();
            Assert.True(TestGame.RealtimeUntil(() => casting._skillLoadoutSlots[0]._scriptSkill?._skillName == "Quickstep", 5));
            Assert.Empty(TestGame.Errors);
        }
        finally { other.Kill(true); }
    }
}
