// Whether a player can be hit by other players (Pvp) or not.
public enum VersusCondition
{
    /// <summary>
    /// Pve is 0, so an unset field of this type starts as Pve.
    /// </summary>
    Pve,
    Pvp
}
