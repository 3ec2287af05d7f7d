// The eye expression of a race model.
public enum EyeCondition : byte
{
    /// <summary>
    /// Stored as a byte; values follow declaration order, so Center is 0.
    /// </summary>
    Center,
    Up,
    Down,
    Left,
    Right,
    Hurt,
    Happy,
    Pissed
}
