// Whether a player's weapon is put away or drawn.
public enum WeaponSheathCondition
{
    /// <summary>
    /// Sheathed is 0, so an unset field starts as Sheathed.
    /// </summary>
    Sheathed,
    Unsheathed
}
