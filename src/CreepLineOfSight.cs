/*
 * Decides on the server when an active, hostile creep starts chasing a player. A player inside the
 * aggro cone's trigger is aggroed at once unless a forward raycast hits something else first or
 * the player is 5 or more levels above the creep. Each frame an awareness sphere also rolls a
 * chance on nearby players; success makes the creep interested for 3.5 seconds, halting
 * pathfinding, turning it toward that spot and growing the cone. Update enables the cone collider
 * only while the creep is active, hostile and has no target.
 */
using Mirror;
using UnityEngine;

public class CreepLineOfSight : MonoBehaviour
{
    [SerializeField]
    private Creep _baseCreep = null;

    [Header("Creep Line Of Sight / Aggro Cone")]
    public CustomPrimitiveColliders.ConeCollider _coneCollider = null;
    /// <summary>
    /// Overwritten from the creep asset on every server Update.
    /// </summary>
    public float _awarenessRadius = 0f;

    [Range(1, 100)]
    public int _awarenessChance = 1;

    private float _interestBuffer = 0.0f;
    private bool _isInterested = false;
    private Vector3 _pointOfInterestSpot;
    public LayerMask _layerMask;

    private void OnTriggerStay(Collider other)
    {
        if (!_baseCreep.isServer) { return; }
        if (_baseCreep._isDeAggroed) { return; }
        // Disable the any possible aggro if creep is already attacking another seperate target.
        if (_baseCreep.Network_aggroedNetObj) { return; }

        if (_baseCreep._currentCreepCondition != CreepCondition.Active) { return; }
        if (_baseCreep._scriptCreep._creepHostilityCondition != CreepHostilityCondition.Hostile) { return; }

        if (other.gameObject.GetComponent<Player>())
        {
            // The ray runs from this object along its forward axis and counts triggers; a miss
            // lets the check pass, while a first hit on another object treats the player as
            // hidden.
            if (gameObject.scene.GetPhysicsScene().Raycast(transform.position, transform.forward, out RaycastHit _hit, Mathf.Infinity, _layerMask, QueryTriggerInteraction.Collide))
            {
                if (_hit.collider.gameObject != other.gameObject) { return; }
            }

            Player _player = other.gameObject.GetComponent<Player>();
            PlayerStats _stats = other.gameObject.GetComponent<PlayerStats>();
            NetworkIdentity _networkID = other.gameObject.GetComponent<NetworkIdentity>();

            if (_player._currentPlayerCondition != PlayerCondition.Active) { return; }

            // Determines if the player's level is within 5 levels of this creep
            if (_stats._currentLevel >= _baseCreep._creepLevel + 5) { return; }

            // Reached only by players below creep level + 5: a level 10 creep aggroes a level 14
            // player but ignores level 15, and any lower level passes.
            _baseCreep.Rpc_PlayAggroIcon(1);
            _baseCreep._pathFindCtrl._blocked = false;
            _baseCreep.Network_aggroedNetObj = _networkID;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (!_baseCreep.isServer) { return; }
        if (_baseCreep._scriptCreep._creepHostilityCondition != CreepHostilityCondition.Hostile) 
        { 
            _coneCollider.GetComponent<MeshCollider>().enabled = false;
            return;
        }

        // Disables the LoS ConeCollider if creep is attacking / dead to not waste calculations for nothing.
        // Also resets the interest state in case.
        if (_baseCreep._currentCreepCondition != CreepCondition.Active) 
        {
            _coneCollider.GetComponent<MeshCollider>().enabled = false;
            // Leaving the buffer at 1 makes a creep returning to Active wait about a second before
            // its first awareness roll.
            _interestBuffer = 1f;
            _isInterested = false;
            return; 
        }

        _coneCollider.GetComponent<MeshCollider>().enabled = _baseCreep.Network_aggroedNetObj ? false : true;

        _awarenessRadius = _baseCreep._scriptCreep._awarenessRadius;
        _awarenessChance = _baseCreep._scriptCreep._awarenessChance;
        Handle_AggroCondition();
    }

    private void Handle_AggroCondition()
    {
        if (!_baseCreep.isServer) { return; }
        if (_baseCreep._isDeAggroed) { return; }

        // Disable the any possible aggro if creep is already attacking another seperate target.
        if (_baseCreep.Network_aggroedNetObj) { return; }
        if (_baseCreep._scriptCreep._creepHostilityCondition != CreepHostilityCondition.Hostile) { return; }

        // When the buffer runs out, interest ends and the cone returns to its flat resting scale.
        if (_interestBuffer > 0) { _interestBuffer -= Time.deltaTime; }
        else
        {
            _interestBuffer = 0.0f;
            _coneCollider.transform.localScale = new Vector3(1, 0.25f, 1);
            _isInterested = false;
        }

        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        // Only the first three player colliders found are checked; unfilled slots stay null and
        // are skipped.
        Collider[] _colliders = new Collider[3];
        _physicsScene.OverlapSphere(_baseCreep.transform.position, _awarenessRadius, _colliders, LayerMask.GetMask("PlayerObject"), QueryTriggerInteraction.Ignore);

        for (int i = 0; i < _colliders.Length; i++) 
        {
            // Edge case check.
            if (!_colliders[i]) { continue; }
            if (_colliders[i] != null && !_isInterested && _interestBuffer <= 0)
            {
                // Random.Range(0, 100) gives 0 to 99, and the roll passes when not above
                // _awarenessChance, so chance 1 passes on 0 or 1 (2 in 100) and 99 or more always
                // passes. A failed roll also sets the 3.5 s buffer, so no further roll happens for
                // the rest of this loop or for 3.5 s.
                int _createdChance = Random.Range(0, 100);
                if (_createdChance > _awarenessChance) 
                { 
                    _interestBuffer = 3.5f; 
                    continue; 
                }

                if (_colliders[i].gameObject.GetComponent<Player>()._currentPlayerCondition != PlayerCondition.Active) { continue; }

                _pointOfInterestSpot = _colliders[i].transform.position;
                _pointOfInterestSpot.y = 0f;

                // The cone drops to zero scale and then grows each frame toward (1, 1.25, 1) while
                // the creep stays interested.
                _coneCollider.transform.localScale = new Vector3(0, 0, 0);
                _baseCreep.Rpc_PlayAggroIcon(0);
                _interestBuffer = 3.5f;
                _isInterested = true;
            }
        }

        if (_isInterested)
        {
            Vector3 _positionOfInterestDir = _pointOfInterestSpot - _baseCreep.transform.position;
            _positionOfInterestDir.y = 0f;

            _baseCreep._pathFindCtrl._target = null;
            _baseCreep._pathFindCtrl.Disable_Pathfinding(0.65f);
            // Lerp by 9.5 × deltaTime is a per-frame fraction, about 0.16 of the remaining turn at
            // 60 fps.
            _baseCreep.transform.rotation = Quaternion.Lerp(_baseCreep.transform.rotation, Quaternion.LookRotation(_positionOfInterestDir), 9.5f * Time.deltaTime);
            _coneCollider.transform.localScale = Vector3.Lerp(_coneCollider.transform.localScale, new Vector3(1f, 1.25f, 1f), 3.5f * Time.deltaTime);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireSphere(transform.position, _awarenessRadius);
    }
}
