// How heavy a hit is: picks the hit sound, pain chance and knockback scale.
public enum DamageWeight
{
    /// <summary>
    /// Passed unchanged in DamageStruct; DamageCollider defaults to Medium.
    /// </summary>
    Light,
    Medium,
    Heavy
}
