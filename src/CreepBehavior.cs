/*
 * Abstract base for per-type creep behaviors: subclasses fill in the lifecycle hooks, while this
 * class caches the parent Creep and its creep asset in Awake and, each frame, counts knockback
 * time down and then returns animator layer 2 to "Empty".
 */
using UnityEngine;

public abstract class CreepBehavior : MonoBehaviour
{
    [HideInInspector]
    public Creep _baseCreep;
    [HideInInspector]
    public ScriptableCreep _scriptCreep;
    public float _knockbackBuffer = 0f;
    private bool _isKnockedBack = false;

    public abstract void Behavior_OnSpawn();
    public abstract void Behavior_OnAggro();
    public abstract void Behavior_OnAttack();
    public abstract void Behavior_OnHurt();
    public abstract void Behavior_OnDeath();
    public abstract void Reset_Behavior();

    public virtual void Awake()
    {
        _baseCreep = GetComponentInParent<Creep>();
        _scriptCreep = _baseCreep._scriptCreep;
    }

    public virtual void Update()
    {
        // This is only needed for serverside knockback if there's ever a corrections issue amongst players, for whatever reason.
        if (_knockbackBuffer > 0 && _baseCreep._pathFindCtrl.RayGroundCheck())
        {
            _isKnockedBack = true;
            // Counts down only on frames where RayGroundCheck returns true.
            _knockbackBuffer -= Time.deltaTime;
        }

        if (_knockbackBuffer <= 0 && _isKnockedBack)
        {
            // _isKnockedBack makes this reset run once per knockback, not every frame the buffer
            // sits at zero.
            _baseCreep.Rpc_CrossFadeAnim("Empty", 0.085f, 2);
            _knockbackBuffer = 0f;
            _isKnockedBack = false;
        }
    }

    public void Play_CreepAttackSound(int _value)
    {
        // Skipped when a local main player exists in another scene; _value indexes _attackSfx, so
        // it must be below that array's length.
        if (Player._mainPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene) { return; }
        _baseCreep._creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._attackSfx[_value], 0.45f);
    }
}
