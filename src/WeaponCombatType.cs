// How a weapon type attacks; cast to DamageType, so keep the same order.
public enum WeaponCombatType
{
    /// <summary>
    /// Melee 0, Ranged 1 and Magic 2 must match DamageType's values.
    /// </summary>
    Melee,
    Ranged,
    Magic
}
