/*
 * Runs a jump attack for a creep on the server. Each physics step, once the pathfinder reports it
 * stopped near an aggroed target, a cooldown counts down, and after that every step rolls a
 * percentage chance to start the attack by turning pathing off, disabling the sub collider and
 * playing a windup animation. Behavior_OnAttack launches the body along its facing and upward,
 * turns pathing back on, sets the next cooldown and schedules Reset_Behavior after 0.85 seconds.
 * Reset_Behavior restores the collider, the attack flag and the animation.
 */
using UnityEngine;
using Mirror;

public class JumperCreep : CreepBehavior
{
    [Header("Jump Attack Cooldown")]
    [SerializeField] private float _jumpAtTargetCooldown_time;
    [SerializeField] private float _jumpAtTargetCooldown_range;

    public override void Behavior_OnSpawn()
    {
        if (_baseCreep.isServer)
        {
            // Spawn state on the server is the normal sub collider on and the jump attack sphere
            // off.
            _baseCreep._creepSubCollider.enabled = true;
            _creepJumpAttackCollider.enabled = false;
        }
    }

    public override void Behavior_OnAggro() { }

    public override void Behavior_OnAttack()
    {
        if (!_baseCreep.isServer)
            return;

        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;

        if (_knockbackBuffer > 0)
            return;


        _baseCreep.Server_CrossFadeAnim("JumpAttack", 0.1f, 1);




        // Velocity is set rather than added: a forward force of 9.5 and an upward force of 12.5
        // replace any earlier motion with 9.5 along the facing and 12.5 upward.
        Vector3 jumpDir = transform.forward * _jumpAtTargetForwardForce;

        jumpDir.y = _jumpAtTargetForce;

        _baseCreep._creepRB.velocity = jumpDir;

        _baseCreep._pathFindCtrl._disablePathing = false;


        // With a time of 2 and a range of 1, this gives a cooldown between 2 and 3 seconds;
        // Reset_Behavior, running 0.85 seconds later, sets the cooldown to 1.0 and replaces this
        // value.
        _currentCooldownRate = _jumpAtTargetCooldown_time + Random.Range(0, _jumpAtTargetCooldown_range);
        // Cancels any pending reset, so only the newest one is scheduled.
        StopAllCoroutines();
        StartCoroutine(Init_ResetBehavior(.85f));
    }

    public override void Behavior_OnHurt()
    {
        if (!_baseCreep.isServer)
            return;

        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;
    }

    public override void Behavior_OnDeath()
    {
        if (!_baseCreep.isServer)
            return;

        // If the creep's condition is already Dead, Reset_Behavior returns at once and only
        // cancelling the coroutines takes effect.
        StopAllCoroutines();
        Reset_Behavior();
    }

    public override void Reset_Behavior()
    {
        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;

        _baseCreep._creepSubCollider.enabled = true;


        _isJumpAttacking = false;
        _currentCooldownRate = 1.0f;
        _baseCreep._pathFindCtrl.Disable_Pathfinding(.95f);
        _baseCreep.Server_CrossFadeAnim("Empty", 0, 1);
    }



    [Header("Jump Attacking Creep")]
    [SerializeField] SphereCollider _creepJumpAttackCollider = null;
    [SerializeField] int _chanceToJumpAtTarget = 0;
    [SerializeField] float _jumpAtTargetForce = 12.5f;
    [SerializeField] float _jumpAtTargetForwardForce = 9.5f;
    bool _isJumpAttacking = false;
    float _currentCooldownRate = 0;


    public void FixedUpdate()
    {
        Handle_JumpAtTarget();
    }

    void Handle_JumpAtTarget()
    {
        if (!_baseCreep.isServer)
            return;

        if (!_baseCreep._pathFindCtrl._isStoppedAndNearTarget)
            return;

        if (_knockbackBuffer > 0)
            return;


        if (!_baseCreep.Network_aggroedNetObj)
            return;

        if (_chanceToJumpAtTarget <= 0)
            return;

        if (_isJumpAttacking)
            return;


        // The cooldown ticks only while every check above holds, and since this runs from
        // FixedUpdate, Time.deltaTime gives the fixed step.
        if (_currentCooldownRate > 0)
        {
            _currentCooldownRate -= Time.deltaTime;
        }
        else
        {
            // The int range 0 to 100 is inclusive here, so a chance of 25 succeeds on 26 of 101
            // values, about 25.7%, and a chance of 100 or more always succeeds; once the cooldown
            // is spent, a roll happens every physics step.
            int _chance = Random.Range(0, 101);

            if (_chance <= _chanceToJumpAtTarget)
            {
                Init_JumpAttack();
            }
        }
    }




    void Init_JumpAttack()
    {
        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;

        if (_knockbackBuffer > 0)
            return;


        // This flag stops further rolls until Reset_Behavior clears it.
        _isJumpAttacking = true;
        _baseCreep._pathFindCtrl._disablePathing = true;
        _baseCreep._creepSubCollider.enabled = false;
        _baseCreep.Server_CrossFadeAnim("InitJumpAttack", .12f, 1);
    }


    /// <summary>
    /// Waits the given time and then resets, unless StopAllCoroutines in Behavior_OnAttack or
    /// Behavior_OnDeath cancels it first.
    /// </summary>
    System.Collections.IEnumerator Init_ResetBehavior(float _timer)
    {
        yield return new WaitForSeconds(_timer);
        Reset_Behavior();
    }
}
