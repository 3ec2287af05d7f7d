using UnityEngine;

/// <summary>
/// Every behavior hook is empty; the abstract base class requires each one to be overridden.
/// </summary>
public class CasterCreep : CreepBehavior
{
    public override void Behavior_OnSpawn()
    {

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

    }

    public override void Reset_Behavior()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
