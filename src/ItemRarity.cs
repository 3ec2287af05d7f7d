// The rarity of an item, shown by the colour of its name and icon.
public enum ItemRarity : byte
{
    /// <summary>
    /// Declaration order sets the byte values, from Trash 0 to Exotic 3.
    /// </summary>
    Trash,
    Common,
    Rare,
    Exotic
}
