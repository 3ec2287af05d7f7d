// A creep's life state: spawning in, active, passive (watching for targets) or dead.
public enum CreepCondition
{
    Spawning,
    Active,
    Passive,
    Dead
}
