// The material of a ground (the index into the footstep sounds and effects).
public enum GroundMaterial
{
    /// <summary>
    /// Each value is an index, so reordering or inserting members changes which footstep sound and
    /// effect a ground gets.
    /// </summary>
    Basic,
    Dirt,
    Water
}
