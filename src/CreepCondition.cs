// A creep's life state: spawning in, active (wandering, watching for targets, fighting) or dead.
public enum CreepCondition
{
    /// <summary>
    /// Dead creeps stay in their spawner's list until respawned or removed.
    /// </summary>
    Spawning,
    Active,
    Dead
}
