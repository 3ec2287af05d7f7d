// The kind of a map (MapInstance._zoneType), copied to the player in it.
public enum ZoneType : byte
{
    /// <summary>
    /// Byte-backed, so values range from 0 to 255; Safe is 0, the default.
    /// </summary>
    Safe,
    Field,
    Dungeon,
    Arena
}
