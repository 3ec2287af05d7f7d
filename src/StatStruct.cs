// The stat values of a player, creep or item: maximums, experience needed, attacks, critical bonuses, defense and chances.
[System.Serializable]
public struct StatStruct
{
    public int _maxHealth;
    public int _maxMana;
    public int _maxStamina;
    public int _maxExp;
    public int _attack;
    public int _magicAttack;
    public int _rangedAttack;
    /// <summary>
    /// Critical bonuses and chances are floats. The stats menu shows evasion and crit chance as
    /// percentages rounded to one decimal.
    /// </summary>
    public float _criticalAttackBonus;
    public float _criticalMagicAttackBonus;
    public float _criticalRangedAttackBonus;
    public int _defense;
    public float _evasionChance;
    public float _critChance;
}
