// The gradient of a floating text (the index into FloatingValue._floatGradients).
public enum FloatTextColor
{
    /// <summary>
    /// Each value is an array index, so reordering members changes which gradient is used.
    /// </summary>
    Damage,
    PlayerTakeDamage,
    Miss,
    Exp
}
