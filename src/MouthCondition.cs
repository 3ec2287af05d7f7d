// The mouth expression of a race model.
public enum MouthCondition : byte
{
    /// <summary>
    /// Byte-backed, so member order fixes each stored value; add new ones at the end.
    /// </summary>
    Closed,
    Open,
    Hurt,
    Happy,
    Pissed
}
