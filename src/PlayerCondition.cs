// A player's state: connecting, active, or dead.
public enum PlayerCondition : byte
{
    /// <summary>
    /// Connecting is value zero, so a default-initialised condition reads as Connecting.
    /// </summary>
    Connecting,
    Active,
    Dead
}
