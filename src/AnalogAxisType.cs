// The input device of the analog axes: mouse and keyboard, or a gamepad.
public enum AnalogAxisType : byte
{
    /// <summary>
    /// Axis_Mouse is 0, so a default field value means mouse and keyboard.
    /// </summary>
    Axis_Mouse,
    Axis_Xbox,
    Axis_Playstation,
    Axis_Misc
}
