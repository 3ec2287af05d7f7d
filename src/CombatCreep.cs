/*
 * Runs a melee creep's attack loop on the server. While a target is aggroed, a cooldown counts
 * down; once the pathfinder is stopped beside that target and no knockback is pending, an attack
 * clip plays on animator layer 1, movement optionally halts, and the cooldown restarts.
 */
using UnityEngine;

public class CombatCreep : CreepBehavior
{
    [Header("Standard / Combat Creep")]
    [SerializeField]
    [Range(1, 3)]
    private int _maxAttackSwings = 3;
    [SerializeField]
    private float _attackRate = 3f;
    [SerializeField]
    private SwingState _currentSwingState = SwingState.Swing_One;
    [SerializeField]
    private bool _randomizeSwingState = true;
    [SerializeField]
    private bool _stopMovementWhileAttacking = true;

    private float _currentAttackRateBuffer = 0f;

    public override void Behavior_OnSpawn()
    {
        if (_baseCreep.isServer) { _baseCreep._creepSubCollider.enabled = true; }
        // Starting full means a new creep waits a whole _attackRate of aggroed time (3 s by
        // default) before its first swing.
        _currentAttackRateBuffer = _attackRate;
    }

    public override void Behavior_OnAggro()
    {

    }

    public override void Behavior_OnAttack()
    {

    }

    public override void Behavior_OnHurt()
    {

    }

    public override void Behavior_OnDeath()
    {
        _baseCreep.Server_CrossFadeAnim("Empty", 0f, 1);
    }

    public override void Reset_Behavior()
    {

    }

    public override void Update()
    {
        base.Update();
        Handle_CombatCreepBehavior();
    }

    private void Handle_CombatCreepBehavior()
    {
        if (!_baseCreep.isServer) { return; }
        if (!_baseCreep.Network_aggroedNetObj) { return; }

        if (_currentAttackRateBuffer > 0f) { _currentAttackRateBuffer -= Time.deltaTime; }
        else { _currentAttackRateBuffer = 0f; }

        if (!_baseCreep._pathFindCtrl._isStoppedAndNearTarget) { return; }
        if (_baseCreep._pathFindCtrl._target != _baseCreep.Network_aggroedNetObj.transform) { return; }

        // Edge case if creep had been knockbacked before a melee attack is initiated, to suppress that.
        if (_knockbackBuffer > 0) { return; }

        if (_currentAttackRateBuffer <= 0)
        {
            // Random.Range with int arguments excludes the upper bound, so _maxAttackSwings = 3
            // picks 1, 2 or 3, giving Attack01 to Attack03.
            if (_randomizeSwingState) { _baseCreep.Server_CrossFadeAnim($"Attack0{Random.Range(1, _maxAttackSwings + 1)}", 0.1f, 1); }
            else 
            {
                _baseCreep.Server_CrossFadeAnim($"Attack0{(int)_currentSwingState + 1}", 0.1f, 1);
                // Advances modulo _maxAttackSwings: with 3 swings the value cycles 0, 1, 2, 0,
                // playing Attack01, Attack02, Attack03, Attack01.
                _currentSwingState = (SwingState)(((int)_currentSwingState + 1) % _maxAttackSwings);
            }

            if (_stopMovementWhileAttacking) 
            {
                _baseCreep._pathFindCtrl.Disable_Pathfinding(0.85f);
                // Clears horizontal velocity but keeps y, so gravity still acts during the swing.
                _baseCreep._creepRB.velocity = new Vector3(0, _baseCreep._creepRB.velocity.y, 0);
            }

            _currentAttackRateBuffer = _attackRate;
        }
    }
}
