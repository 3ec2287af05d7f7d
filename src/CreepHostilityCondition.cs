// Whether a creep aggroes on players it sees (Hostile) or only when hit (Neutral).
public enum CreepHostilityCondition
{
    Neutral,
    /// <summary>
    /// Only Hostile creeps run the sight cone and awareness rolls.
    /// </summary>
    Hostile
}
