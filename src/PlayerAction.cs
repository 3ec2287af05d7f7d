// What a player is doing with its hands.
public enum PlayerAction : byte
{
    /// <summary>
    /// Only Idle lets a skill start. Casting is set while a skill channels, and the action goes
    /// back to Idle when the cast ends or is interrupted.
    /// </summary>
    Idle,
    Attacking,
    Blocking,
    Casting,
    Interacting
}
