// The player in the world: walking with the camera, jumping, swimming, climbing, interact triggers with a
// dungeon key, the lexicon; then the rules they rest on (dash stamina and cooldown, locks, counters, keys).
using Mirror;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Shorthand for the current input binding manager. Tests press its bound fields (forward,
    /// jump, dash and so on) rather than fixed keys, so they follow whatever binding is active;
    /// only R and Return are pressed as raw KeyCodes.
    /// </summary>
    static InputControlManager Keys => InputControlManager.current;

    /// <summary>
    /// Builds a one-player session and returns only once the player is usable. It starts the game,
    /// creates a character in slot 0, points the Telepathy transport at a free port and enters the
    /// game. It then waits, within the Until limit of 5, for the Active condition, plus two frames.
    /// </summary>
    static Player Solo()
    {
        TestGame.Start();
        TestGame.CreateCharacter(0, "Wanderer");
        // The port is assigned before EnterGame, so a transport started by that call binds to a
        // free port rather than a fixed one.
        AtlyssNetworkManager._current.GetComponent<TelepathyTransport>().port = (ushort)TestGame.FreePort();
        Player player = TestGame.EnterGame(0);
        Assert.True(TestGame.Until(() => player._currentPlayerCondition == PlayerCondition.Active, 5));
        TestGame.Frames(2);
        return player;
    }

    /// <summary>
    /// Teleports the player and waits two frames so the move has taken effect before callers read
    /// position or movement state.
    /// </summary>
    static void Place(Player player, Vector3 position)
    {
        TestGame.Move(player, position);
        TestGame.Frames(2);
    }

    static MovementAction Action(Player player) => player.GetComponent<PlayerMove>()._currentMovementAction;
    /// <summary>
    /// True once the player is Idle and below y 1.01, within the Until limit of 5. The bound sits
    /// just above the ground height of 1 that the first test asserts after a fall.
    /// </summary>
    static bool Grounded(Player player) => TestGame.Until(() => Action(player) == MovementAction.Idle && player.transform.position.y < 1.01f, 5);

    [Fact]
    public void The_keys_walk_the_player_where_the_camera_looks_and_gravity_grounds_it()
    {
        Player player = Solo();
        // The camera starts at yaw 0, so forward moves along +z: 10 to 14 units ahead, with x held
        // to within 0.1.
        TestGame.Press(Keys.forward, 30, 1);
        Assert.InRange(player.transform.position.z, 10f, 14f);
        Assert.InRange(player.transform.position.x, -0.1f, 0.1f);
        TestGame.Frames(30);
        // After 30 settle frames, the camera must sit at the player's position plus
        // positionAdjust, to within 0.1.
        Assert.True(Vector3.Distance(CameraFunction._current.transform.position, player.transform.position + CameraFunction._current.positionAdjust) < 0.1f);

        // A single frame of Mouse X at 30 turns the camera yaw to 90. Forward then moves along +x,
        // and left along +z.
        EngineHost.SetAxis("Mouse X", 30f);
        TestGame.Frames(1);
        EngineHost.SetAxis("Mouse X", 0f);
        TestGame.Frames(10);
        Assert.Equal(90f, CameraFunction._current._RotY, 1);
        Vector3 before = player.transform.position;
        TestGame.Press(Keys.forward, 30, 1);
        Assert.InRange(player.transform.position.x - before.x, 10f, 14f);
        Assert.InRange(player.transform.position.z - before.z, -0.1f, 0.1f);
        TestGame.Press(Keys.left, 30, 1);
        // The forward press left z within 0.1 of before, so this z difference comes almost
        // entirely from the left press.
        Assert.InRange(player.transform.position.z - before.z, 10f, 14f);

        // Switching to the Xbox axis type makes the camera read Xbox_AxisX. A frame at -30 brings
        // the yaw from 90 back to 0, and the Vertical axis then drives forward motion like the key
        // does.
        Keys.ChangeAxisType((int)AnalogAxisType.Axis_Xbox);
        EngineHost.SetAxis("Xbox_AxisX", -30f);
        TestGame.Frames(1);
        EngineHost.SetAxis("Xbox_AxisX", 0f);
        TestGame.Frames(10);
        Assert.Equal(0f, CameraFunction._current._RotY, 1);
        before = player.transform.position;
        EngineHost.SetAxis("Vertical", 1f);
        TestGame.Frames(30);
        EngineHost.SetAxis("Vertical", 0f);
        Assert.InRange(player.transform.position.z - before.z, 10f, 14f);

        // Placing the player far below the map puts it back at (0, 150, 0). From there it must
        // fall, land Idle and end at y 1.
        Place(player, new Vector3(-60f, -260f, -60f));
        Assert.True(Vector3.Distance(new Vector3(0f, 150f, 0f), player.transform.position) < 1f);
        Assert.True(TestGame.Until(() => Action(player) == MovementAction.Falling, 2));
        Assert.True(TestGame.Until(() => Action(player) == MovementAction.Idle, 5));
        Assert.Equal(1f, player.transform.position.y, 2);
        // PlayFootstep is called directly so any error it raises shows up in TestGame.Errors.
        player.GetComponentInChildren<PlayerModelAnimManager>().PlayFootstep();
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Jumping_lifts_the_player_and_it_lands_again()
    {
        Player player = Solo();
        // The action must read Jumping right after the press. Within the Until limit of 1 the
        // player must rise above y 5, then land.
        TestGame.Press(Keys.jump, 2, 1);
        Assert.Equal(MovementAction.Jumping, Action(player));
        Assert.True(TestGame.Until(() => player.transform.position.y > 5f, 1));
        Assert.True(Grounded(player));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Walking_into_water_swims_with_underwater_gravity_and_the_camera_goes_under()
    {
        Player player = Solo();
        PlayerWater water = player.GetComponent<PlayerWater>();
        // From (-20, 1, -10), the forward press plus one second carries the player into water.
        // There the underwater gravity modifier goes negative and swimming up is allowed.
        Place(player, new Vector3(-20f, 1f, -10f));
        TestGame.Press(Keys.forward, 30, 1);
        TestGame.Seconds(1f);
        Assert.True(water._isInWater);
        PlayerMove move = player.GetComponent<PlayerMove>();
        Assert.True(move._underwaterGravityScaleMod < 0f && water._canSwimUp);

        // The second jump comes 30 frames after the first, while still in water, and must raise
        // the height again. This contrasts with the mid-air second jump that the dash test
        // rejects.
        TestGame.Press(Keys.jump, 2, 1);
        TestGame.Frames(30);
        float height = player.transform.position.y;
        TestGame.Press(Keys.jump, 2, 1);
        TestGame.Frames(20);
        Assert.True(player.transform.position.y > height, "a jump in mid-water swims up");

        // One frame of negative scroll wheel input, after which the main camera's WaterCamera
        // effect must switch on within the Until limit of 3.
        EngineHost.SetAxis("Mouse ScrollWheel", -1f);
        TestGame.Frames(1);
        EngineHost.SetAxis("Mouse ScrollWheel", 0f);
        Assert.True(TestGame.Until(() => CameraFunction._current._mainCamera.GetComponent<WaterCamera>().effectActive, 3));

        // Returning to the starting point on land clears the water state and resets the gravity
        // modifier to exactly 0.
        Place(player, new Vector3(-20f, 1f, -10f));
        Assert.True(TestGame.Until(() => !water._isInWater, 2));
        Assert.Equal(0f, move._underwaterGravityScaleMod);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_ladder_is_climbed_and_left_at_either_end_cap()
    {
        Player player = Solo();
        PlayerClimbing climbing = player.GetComponent<PlayerClimbing>();
        Place(player, new Vector3(-40f, 1f, 17f));
        // Forward is held with SetKey instead of Press, so walking continues into the ladder and
        // on through the climb.
        EngineHost.SetKey(Keys.forward, true);
        Assert.True(TestGame.Until(() => climbing._isClimbing, 2));
        Assert.Equal(MovementAction.Climbing, Action(player));
        // While climbing, the player rises past y 2 in 20 frames, but its z must stay exactly
        // equal to the value recorded here.
        float z = player.transform.position.z;
        TestGame.Frames(20);
        Assert.True(player.transform.position.y > 2f);
        Assert.Equal(z, player.transform.position.z);
        // At the top the climb ends, and the still-held forward key carries the player past z 23.
        // It then comes to rest Idle at y 7 with z above 22.
        Assert.True(TestGame.Until(() => !climbing._isClimbing, 3));
        Assert.True(TestGame.Until(() => player.transform.position.z > 23f, 1));
        EngineHost.SetKey(Keys.forward, false);
        Assert.True(TestGame.Until(() => Action(player) == MovementAction.Idle, 3));
        Assert.Equal(7f, player.transform.position.y, 1);
        Assert.True(player.transform.position.z > 22f);

        Place(player, new Vector3(-40f, 1f, 17f));
        EngineHost.SetKey(Keys.forward, true);
        Assert.True(TestGame.Until(() => climbing._isClimbing, 2));
        TestGame.Frames(30);
        EngineHost.SetKey(Keys.forward, false);
        // Switching to backward partway up ends the climb as a Jump from below y 2.5, after which
        // the player must land.
        EngineHost.SetKey(Keys.backward, true);
        Assert.True(TestGame.Until(() => !climbing._isClimbing, 3));
        Assert.Equal(MovementAction.Jumping, Action(player));
        Assert.True(player.transform.position.y < 2.5f);
        EngineHost.SetKey(Keys.backward, false);
        Assert.True(Grounded(player));
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Stands the player 1.5 units toward -z from the target point, presses interact and allows one
    /// second for the result.
    /// </summary>
    static void Interact(Player player, Vector3 at)
    {
        Place(player, at + new Vector3(0f, 0f, -1.5f));
        TestGame.Press(Keys.interact, 2, 1);
        TestGame.Seconds(1f);
    }

    /// <summary>
    /// Searches every root of the player's scene, including inactive children, and returns the
    /// first object with that exact name, or null. Including inactive objects is what lets callers
    /// check a door or gate after it has been deactivated.
    /// </summary>
    static GameObject Find(Player player, string name)
    {
        foreach (GameObject root in player.gameObject.scene.GetRootGameObjects())
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                if (t.name == name) return t.gameObject;
        return null;
    }

    [Fact]
    public void A_locked_door_opens_for_the_dungeon_key_picked_up()
    {
        Player player = Solo();
        ChatBehaviour chat = player.GetComponent<ChatBehaviour>();
        PlayerDungeoneering dungeon = player.GetComponent<PlayerDungeoneering>();
        // The door stands at (20, 1, 20) and the key at (20, 1, 10). Without the key, the door
        // only posts the locked message and stays active.
        Interact(player, new Vector3(20f, 1f, 20f));
        Assert.Contains(chat._chatMessages, m => m.Contains("The door is locked. It needs a Ruby Key."));
        Assert.True(Find(player, "_door").activeSelf);

        Interact(player, new Vector3(20f, 1f, 10f));
        Assert.True(dungeon._hasRubyKey);
        Assert.Contains(chat._chatMessages, m => m.Contains("You recieved a Ruby Key."));
        Assert.True(Find(player, "_dungeonKey").GetComponent<DungeonKey>()._isPickedUp);

        // Once the key is held, the same interaction deactivates the door.
        Interact(player, new Vector3(20f, 1f, 20f));
        Assert.False(Find(player, "_door").activeSelf);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_lexicon_stone_fills_the_lexicon_that_R_opens_and_closes()
    {
        Player player = Solo();
        Place(player, new Vector3(-20f, 1f, -30f));
        // Twenty frames of forward from (-20, 1, -30) reach the lexicon stone, which posts its
        // message to the game logic log.
        TestGame.Press(Keys.forward, 20, 1);
        Assert.Contains(player.GetComponent<ChatBehaviour>()._gameLogicMessages, m => m.Contains("Your lexicon glows"));
        PlayerLexicon lexicon = player.GetComponent<PlayerLexicon>();
        // TestGame.Field reads a non-public field by name, giving access to the lexicon window and
        // its text.
        GameObject window = TestGame.Field<GameObject>(lexicon, "_lexiconWindowObject");
        // Each R press toggles the window: the first opens it with text beginning "The Sanctum",
        // the second closes it.
        TestGame.Press(KeyCode.R, 2, 1);
        Assert.True(window.activeSelf);
        Assert.StartsWith("The Sanctum", TestGame.Field<UnityEngine.UI.Text>(lexicon, "_lexiconTextField").text);
        TestGame.Press(KeyCode.R, 2, 1);
        Assert.False(window.activeSelf);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void A_dash_needs_stamina_a_direction_and_its_cooldown_and_a_jump_needs_the_ground()
    {
        Player player = Solo();
        StatusEntity status = player.GetComponent<StatusEntity>();
        // A dash with no direction held is ignored, and the player stays Idle.
        TestGame.Press(Keys.dash, 2, 1);
        Assert.Equal(MovementAction.Idle, Action(player));

        EngineHost.SetKey(Keys.forward, true);
        TestGame.Frames(5);
        // With stamina at 0, the dash is refused: the player keeps Moving and the error prompt
        // shows "Fatigued". A jump is still allowed at zero stamina.
        status._currentStamina = 0;
        TestGame.Press(Keys.dash, 2, 1);
        Assert.Equal(MovementAction.Moving, Action(player));
        Assert.Equal("Fatigued", TestGame.Field<UnityEngine.UI.Text>(ErrorPromptTextManager.current, "errorPromptText").text);
        TestGame.Press(Keys.jump, 2, 1);
        Assert.Equal(MovementAction.Jumping, Action(player));
        Assert.True(Grounded(player));

        // Stamina of 10 is enough for one dash here. The dash returns to Moving within the Until
        // limit of 1 and covers 20 to 40 units of z.
        status._currentStamina = 10;
        float start = player.transform.position.z;
        TestGame.Press(Keys.dash, 2, 1);
        Assert.Equal(MovementAction.Dashing, Action(player));
        Assert.True(TestGame.Until(() => Action(player) == MovementAction.Moving, 1));
        float dashed = player.transform.position.z - start;
        Assert.InRange(dashed, 20f, 40f);
        // A dash pressed straight after the previous one ends is refused by the cooldown. After
        // 0.7 more seconds, a dash is accepted again.
        TestGame.Press(Keys.dash, 2, 1);
        Assert.Equal(MovementAction.Moving, Action(player));
        TestGame.Seconds(0.7f);
        TestGame.Press(Keys.dash, 2, 1);
        Assert.Equal(MovementAction.Dashing, Action(player));
        EngineHost.SetKey(Keys.forward, false);

        Assert.True(Grounded(player));
        // The second jump comes 20 frames into the first, while airborne, and may add no more than
        // 1 unit of height.
        TestGame.Press(Keys.jump, 2, 1);
        TestGame.Frames(20);
        float height = player.transform.position.y;
        TestGame.Press(Keys.jump, 2, 1);
        TestGame.Frames(10);
        Assert.True(player.transform.position.y < height + 1f, "no second jump in mid-air");
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Movement_locks_chat_and_menus_hold_the_player_as_written()
    {
        Player player = Solo();
        PlayerMove move = player.GetComponent<PlayerMove>();
        // A soft lock of 0.5 blocks both walking and jumping, then clears itself to None once 0.5
        // seconds have passed.
        move.Apply_MovementLockCondition(MovementLockType.Soft_lock, 0.5f);
        TestGame.Press(Keys.forward, 20, 1);
        Assert.Equal(0f, player.transform.position.z, 2);
        TestGame.Press(Keys.jump, 2, 1);
        Assert.Equal(MovementAction.Idle, Action(player));
        TestGame.Seconds(0.5f);
        Assert.Equal(MovementLockType.None, move._movementLockType);
        TestGame.Press(Keys.forward, 20, 1);
        Assert.True(player.transform.position.z > 5f);

        // A hard lock with duration 0 keeps the player at exactly (0, 10, 0) through a forward
        // press, with no gravity applied. It is lifted by applying None, after which the player
        // falls to the ground.
        move.Apply_MovementLockCondition(MovementLockType.Hard_lock, 0f);
        Place(player, new Vector3(0f, 10f, 0f));
        TestGame.Press(Keys.forward, 20, 1);
        Assert.Equal(new Vector3(0f, 10f, 0f), player.transform.position);
        move.Apply_MovementLockCondition(MovementLockType.None, 0f);
        Assert.True(Grounded(player));

        // Return opens chat. While chat is open, the forward and jump presses leave the position
        // unchanged, and a second Return closes chat.
        TestGame.Press(KeyCode.Return, 2, 1);
        Assert.True(player._inChat);
        Vector3 before = player.transform.position;
        TestGame.Press(Keys.forward, 20, 1);
        TestGame.Press(Keys.jump, 2, 1);
        Assert.Equal(before, player.transform.position);
        TestGame.Press(KeyCode.Return, 2, 1);
        Assert.False(player._inChat);

        // The stat menu sets _inUI. With forward held in that state, a dash press must not start a
        // Dashing action.
        TestGame.Press(Keys.statMenu, 2, 1);
        Assert.True(player._inUI);
        EngineHost.SetKey(Keys.forward, true);
        TestGame.Frames(5);
        TestGame.Press(Keys.dash, 2, 1);
        EngineHost.SetKey(Keys.forward, false);
        Assert.NotEqual(MovementAction.Dashing, Action(player));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Both_levers_count_up_to_the_gate_which_opens_after_its_delay()
    {
        Player player = Solo();
        GameObject gate = Find(player, "_gate");
        // Two interactions with the lever at (26, 1, 15) raise the counter only to 1, so repeated
        // use of one lever counts once.
        Interact(player, new Vector3(26f, 1f, 15f));
        Interact(player, new Vector3(26f, 1f, 15f));
        Assert.Equal(1, Find(player, "_gateCounter").GetComponent<InteractTrigger>()._CurrentCounter);
        Assert.True(gate.activeSelf);
        // The second lever is pressed directly without Interact's wait. The gate is still active
        // after 0.5 seconds and gone after a further 0.6, so it opens between 0.5 and 1.1 seconds
        // after the press.
        Place(player, new Vector3(34f, 1f, 13.5f));
        TestGame.Press(Keys.interact, 2, 1);
        TestGame.Seconds(0.5f);
        Assert.True(gate.activeSelf);
        TestGame.Seconds(0.6f);
        Assert.False(gate.activeSelf);
        InteractTrigger counter = Find(player, "_gateCounter").GetComponent<InteractTrigger>();
        Launcher.Blanks.Set(counter, "_oneTimeOnly", false); // a counter that runs more than once stays on at its maximum
        for (int i = 0; i < 3; i++) { TestGame.Frames(1); Assert.True(counter._triggerEnabled); }
        Assert.Empty(TestGame.Errors);
    }

    // A plate: a trigger without the interact key, run as a player steps on it and again as it steps off; a creep on it
    // neither runs it nor holds it back, and a reset timer turns it off while the player stays.
    [Fact]
    public void A_plate_runs_as_the_player_steps_on_and_off_and_its_timer_resets_it()
    {
        Player player = Solo();
        // The plate is built at runtime, moved out of the active scene into the player's scene,
        // and spawned on the server.
        var go = new GameObject("_plate", typeof(NetworkIdentity), typeof(SphereCollider), typeof(InteractTrigger));
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(go, player.gameObject.scene);
        go.transform.position = new Vector3(30f, 1f, -20f);
        Launcher.Blanks.Fill(go);
        NetworkServer.Spawn(go);
        var plate = go.GetComponent<InteractTrigger>();
        // These counters record each run of the plate's on and off events, through listeners added
        // to its non-public UnityEvents.
        int on = 0, off = 0;
        ((UnityEngine.Events.UnityEvent)Launcher.Blanks.Get(plate, "_OnTriggerEvent")).AddListener(() => on++);
        ((UnityEngine.Events.UnityEvent)Launcher.Blanks.Get(plate, "_OffTriggerEvent")).AddListener(() => off++);
        var creep = new GameObject("_creep", typeof(BoxCollider)) { layer = LayerMask.NameToLayer("CreepObject") };
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(creep, player.gameObject.scene);
        creep.GetComponent<BoxCollider>().isTrigger = true;
        creep.transform.position = go.transform.position;
        // Five frames pass with only the creep on the plate, so the (1, 0) check below comes after
        // any overlap the creep could cause.
        TestGame.Frames(5);

        Place(player, go.transform.position);
        TestGame.Seconds(0.5f);
        Assert.Equal((1, 0), (on, off));
        Place(player, go.transform.position + new Vector3(0f, 0f, -5f));
        TestGame.Seconds(0.5f);
        // Stepping 5 units off the plate runs the off event once and leaves the trigger disabled.
        Assert.Equal((1, 1, false), (on, off, plate._triggerEnabled));

        // With a reset timer of 1, stepping on runs the plate again within the Until limit of 4.
        // The timer then fires the off event and disables the trigger within a further 2, with the
        // player still standing on it.
        Launcher.Blanks.Set(plate, "_resetTimer", 1);
        Place(player, go.transform.position);
        Assert.True(TestGame.Until(() => on == 2, 4));
        Assert.True(TestGame.Until(() => off == 2 && !plate._triggerEnabled, 2));

        Place(player, go.transform.position + new Vector3(0f, 0f, -5f));
        // With the player gone, the plate no longer limited to players and a dungeon key required,
        // three seconds with only the creep on it must leave the on count at 2. The player holds
        // no key in this test.
        Launcher.Blanks.Set(plate, "_playerOnlyTrigger", false);
        plate._requireDungeonKey = true;
        TestGame.Seconds(3f);
        Assert.Equal(2, on);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void Dungeon_keys_are_kept_into_a_dungeon_and_cleared_on_leaving_it()
    {
        Player player = Solo();
        PlayerDungeoneering dungeon = player.GetComponent<PlayerDungeoneering>();
        Interact(player, new Vector3(20f, 1f, 10f));
        Assert.True(dungeon._hasRubyKey);
        // A second interaction with the same key spot must not post the pickup message again, so
        // exactly one copy is in the chat log.
        Interact(player, new Vector3(20f, 1f, 10f));
        Assert.Single(player.GetComponent<ChatBehaviour>()._chatMessages.FindAll(m => m.Contains("You recieved a Ruby Key.")));

        // The entrance at (20, 1, 35) loads the dungeon scene. The key held in the hub is still
        // held in the dungeon zone.
        Interact(player, new Vector3(20f, 1f, 35f));
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.World.Dungeon && player._currentGameCondition == GameCondition.In_Game, 10));
        Assert.Equal(ZoneType.Dungeon, player._playerZoneType);
        Assert.True(dungeon._hasRubyKey);
        TestGame.Seconds(2.4f);
        // The exit at (0, 1, -10) returns the player to the hub. On arrival the key is cleared and
        // the dissipation message is posted.
        Interact(player, new Vector3(0f, 1f, -10f));
        Assert.True(TestGame.Until(() => player.gameObject.scene.path == Launcher.MapScenes.Hub && player._currentGameCondition == GameCondition.In_Game, 10));
        Assert.False(dungeon._hasRubyKey);
        Assert.Contains(player.GetComponent<ChatBehaviour>()._chatMessages, m => m.Contains("Your dungeon key holder dissipates."));
        Assert.Empty(TestGame.Errors);
    }
}
