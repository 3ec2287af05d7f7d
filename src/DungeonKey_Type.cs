// The kinds of dungeon key (the index into a key's visuals).
public enum DungeonKey_Type
{
    /// <summary>
    /// The order matters because these values index _keyVisuals and _keyPickupEffects.
    /// </summary>
    Ruby,
    Sapphire,
    Emerald
}
