// A creep's movement and wandering settings, applied to its PathfindController and WanderBehavior on spawn.
[System.Serializable]
public class PathfindingParams
{
    /// <summary>
    /// Defaults match PathfindController's turn speed, gravity scale and stopping distance, and its
    /// ledge jump forces (32.5 / 12.5).
    /// </summary>
    public bool _wanderingPathfinder = true;
    public float _wanderingRadius = 7.5f;
    public float _wanderResetFloor = 2.5f;
    public float _wanderResetCeiling = 12.85f;
    public float _movementSpeed;
    public float _turnSpeed = 25.5f;
    public float _gravityScale = 0.8f;
    public float _jumpForce = 32.5f;
    public float _jumpForwardForce = 12.5f;
    public float _stoppingDistance = 6.5f;
}
