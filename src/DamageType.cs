// Which attack stat a DamageCollider uses; same order as WeaponCombatType, which is cast to it.
public enum DamageType
{
    /// <summary>
    /// Picks which player attack stat and crit bonus a hit uses.
    /// </summary>
    Melee,
    Ranged,
    Magic
}
