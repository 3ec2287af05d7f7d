// Key bindings (InputControlManager): the defaults of each axis type, saved to inputProfile.json and loaded back.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the input bindings from a started game. A first start writes the input profile file with
/// keyboard and mouse defaults. A changed axis type brings its own defaults and is read back after
/// a restart on the same data folder. A rebound key is the one the movement input then reads.
/// </summary>
public class KeyBindingTests
{
    [Fact]
    public void A_first_start_writes_the_keyboard_and_mouse_defaults()
    {
        TestGame.Start();
        Assert.True(File.Exists(Path.Combine(TestGame.DataPath, "profileCollections", "inputControl", "inputProfile.json")));
        Assert.Equal(AnalogAxisType.Axis_Mouse, InputControlManager.current.axisType);
        Assert.Equal("W", InputControlManager.current.inputProfile.forwardInput);
        Assert.Equal("Space", InputControlManager.current.inputProfile.jumpInput);
    }

    [Fact]
    public void Another_axis_type_switches_the_defaults_and_loads_back_after_a_restart()
    {
        TestGame.Start();
        InputControlManager.current.ChangeAxisType((int)AnalogAxisType.Axis_Playstation);
        Assert.Equal("Joystick1Button1", InputControlManager.current.inputProfile.jumpInput);
        // A restart on the same data folder reads the saved profile back.
        TestGame.Start(TestGame.DataPath);
        Assert.Equal(AnalogAxisType.Axis_Playstation, InputControlManager.current.axisType);
        Assert.Equal("Joystick1Button8", InputControlManager.current.inputProfile.statMenuInput);
    }

    [Fact]
    public void The_bound_keys_are_the_ones_the_input_reads()
    {
        TestGame.Start();
        InputControlManager input = InputControlManager.current;
        EngineHost.SetKey(KeyCode.W, true);
        TestGame.Frames(2);
        Assert.Equal(1f, input.vert_input);
        EngineHost.SetKey(KeyCode.W, false);
        input.inputProfile.forwardInput = KeyCode.UpArrow.ToString();
        // Saved and then loaded, so the forward key is read again from the profile's key name.
        input.SaveInputData();
        input.LoadInputData();
        EngineHost.SetKey(KeyCode.UpArrow, true);
        TestGame.Frames(2);
        Assert.Equal(KeyCode.UpArrow, input.forward);
        Assert.Equal(1f, input.vert_input);
        EngineHost.SetKey(KeyCode.UpArrow, false);
        TestGame.Frames(2);
        // Once the key is released, vertical input falls back to 0.
        Assert.Equal(0f, input.vert_input);
    }
}
