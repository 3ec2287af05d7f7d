/*
 * Makes an agent wander on the server. It keeps a helper transform, moves it at random intervals
 * between the floor and ceiling to a random ground point near the agent, and points the
 * PathfindController at it. Wandering pauses while the controller targets a networked object, and
 * the helper is destroyed along with this object.
 */
using UnityEngine;
using Mirror;


[RequireComponent(typeof(PathfindController))]
public class WanderBehavior : NetworkBehaviour
{
    PathfindController _pathFindCtrl = null;
    
    [Header("Wandering Behavior")]
    public float _wanderingRadius = 7.5f;
    public float _wanderResetFloor = 2.5f;
    public float _wanderResetCeiling = 12.85f;
    /// <summary>
    /// Both timers start at 0, so the first server Update picks a wander point at once.
    /// </summary>
    float _currentWanderResetTimer = 0;
    public bool _disableWanderBehavior = false;
    Transform _wanderPositionTarget;
    float _wanderResetTimer;

    
    void Awake() => _pathFindCtrl = GetComponent<PathfindController>();
    void Update() => Handle_WanderingBehavior();

    [ServerCallback]
    void Handle_WanderingBehavior()
    {
        if (_disableWanderBehavior) { return; }
        
        // A target with a NetworkIdentity takes priority, and the wander timer does not advance
        // while it is set.
        if (_pathFindCtrl._target) { if(_pathFindCtrl._target.GetComponent<NetworkIdentity>()) { return; } }

        if (_wanderPositionTarget == null)
        {
            GameObject g = new GameObject(string.Format("[netID: {0}] _wanderPositioner", GetComponent<NetworkIdentity>().netId));
            g.transform.SetParent(transform);
            g.transform.position = Vector3.zero;
            _wanderPositionTarget = g.transform;
        }

        _currentWanderResetTimer += Time.deltaTime;
        if (_currentWanderResetTimer >= _wanderResetTimer)
        {
            New_WanderPosition();
            _wanderResetTimer = Random.Range(_wanderResetFloor, _wanderResetCeiling);
            _currentWanderResetTimer = 0;
        }
    }

    [ServerCallback]
    void New_WanderPosition()
    {
        Vector3 _newPos = RandomNavSphere(transform.position, _wanderingRadius, LayerMask.GetMask("AI_Navigation"));
        _pathFindCtrl._target = _wanderPositionTarget;
        // The helper is unparented so it stays at the chosen world point while the agent moves.
        _wanderPositionTarget.transform.SetParent(null);
        _wanderPositionTarget.position = _newPos;
    }

    [ServerCallback]
    Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
    {
        PhysicsScene _chunkPhys = gameObject.scene.GetPhysicsScene();
        
        // Picks a point within the radius, flattens it to the agent's height and lifts it 35.85
        // units. It then casts straight down in this scene's physics on the AI_Navigation layer,
        // and a miss returns the agent's own position, so the agent stays put.
        Vector3 _randPos = origin + Random.insideUnitSphere * dist;
        _randPos.y = transform.position.y;
        _randPos += Vector3.up * 35.85f;
        if (_chunkPhys.Raycast(_randPos, Vector3.down, out RaycastHit _hit, Mathf.Infinity, layermask))
        {
            return _hit.point;
        }

        return transform.position;
    }

    void OnDestroy()
    {
        if(_wanderPositionTarget != null)
        {
            Destroy(_wanderPositionTarget.gameObject);
        }
    }
}
