// Where a player is in the game: loading into a map, or in it.
public enum GameCondition : byte
{
    /// <summary>
    /// Byte-backed; Loading_Game is 0, so a default value means loading.
    /// </summary>
    Loading_Game,
    In_Game
}
