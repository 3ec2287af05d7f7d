/*
 * Finds what a trigger or particle hit touched, decides whether it may be damaged, computes a
 * damage number and hands a DamageStruct to the target's ITakeDamage. Start records the owning
 * player or creep from _parentObject; the trigger and particle callbacks funnel into
 * Init_DamageCollide, which filters targets and calls CalculateDamage, which calls Apply_Damage.
 * Persistent colliders keep a per-target cooldown list that Update drains, and a hit counter can
 * switch the collider off. Damage is computed only where the target's root NetworkIdentity reports
 * isServer.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// One persistent-damage cooldown entry: the struck GameObject and the seconds left before it can
/// be struck again.
/// </summary>
[System.Serializable]
public class AttackedPersistantEntity
{
    public GameObject _entity;
    public float _currentOutputBuffer;
}

// create a damage dealing entity with a series of modifiers
// certain presets can be used to illustrate damage, critical damage, persistant damage
public class DamageCollider : MonoBehaviour
{

    /// <summary>
    /// Owner of this collider; its root PlayerStats or its CreepBehavior supplies attack, crit and
    /// level values.
    /// </summary>
    [Header("Damage Collider Params")]
    public GameObject _parentObject = null;
    /// <summary>
    /// When set, CalculateDamage passes _damage through unchanged, skipping stats, evasion and
    /// crits.
    /// </summary>
    [SerializeField] private bool _isPureDamage = false;
    [SerializeField] private bool _ignoreIFrames = false;
    public DamageWeight _dmgWeight = DamageWeight.Medium;
    [Range(0f, 85.65f)] public float _damageForce = 0f;
    [SerializeField] private bool _applyDirectionalForce = false;
    /// <summary>
    /// Set by Get_ParentObjectInfo; at most one owner type is expected, and where both exist creep
    /// values win for crit chance and attack.
    /// </summary>
    private PlayerStats _parentPlayerStats = null;
    private Creep _parentCreep = null;
    /// <summary>
    /// Remembered target creep; Apply_Damage reads it to tag the creep with the attacking player.
    /// </summary>
    private PlayerStats _hitPlayer = null;
    private Creep _hitCreep = null;
    public ScriptableCombatElement _combatElement = null;
    /// <summary>
    /// Counts only server-side damage applications; reset whenever the object is re-enabled.
    /// </summary>
    private int _currentHitsApplied = 0;

    // attack value
    [SerializeField] private int _damage = 0;
    [Header("Damage Dampening")]
    [SerializeField, Range(1, 7)] private int _divideBaseDamage = 1;
    /// <summary>
    /// Subtracted only after the first hit, as a random int in [base, base + range); with range 0
    /// it is exactly base.
    /// </summary>
    [SerializeField, Range(0, 7)] private int _damageDampenbase = 0;
    [SerializeField, Range(0, 14)] private int _damageDampenRange = 0;
    private int _dmgCalc = 0;
    public DamageType _dmgType;
    [Header("Applied Condition")]
    public ScriptableCondition[] _scriptableConditions;

    [Header("Collider Disabling")]
    [Tooltip("Int higher than 0 will disable the collider after the amount.")]
    [Range(0, 25)] 
    public int _hitsToDisable = 0;
    /// <summary>
    /// Latched true by Update once _hitsToDisable is reached; Init_DamageCollide then ignores every
    /// contact.
    /// </summary>
    public bool _disableCollider = false;

    [Header("Particle Collider")]
    [SerializeField] private ParticleSystem _particleSystem = null;

    [Header("Persist")]
    public bool _isPersistantDamage = false;
    /// <summary>
    /// Cooldown seconds per target; it drains at 0.85 per second, so 0.5 blocks a repeat hit for
    /// about 0.59 seconds.
    /// </summary>
    public float _outputBuffer = 0.5f;
    public List<AttackedPersistantEntity> _pooledBuffers = new List<AttackedPersistantEntity>();

    [Range(0, 100)]
    public int _chanceToApplyCondition = 0;


    private List<ParticleCollisionEvent> _colEvents = new List<ParticleCollisionEvent>();

    private void OnEnable() => _currentHitsApplied = 0;

    private void Start()
    {
        // Without a GameManager the owner is never recorded and no default combat element is set.
        if (!GameManager._current)
            return;

        if (_parentObject)
        {
            Get_ParentObjectInfo(_parentObject);
        }

        // Runs after Get_ParentObjectInfo so a creep's element takes precedence over the default.
        if(_combatElement == null) { _combatElement = GameManager._current._statLogics._defaultCombatElement; }
    }

    private void Update()
    {
        Handle_PersistantDamageBuffer();

        // A _hitsToDisable of 0 means the collider is never disabled by hit count.
        if(_currentHitsApplied >= _hitsToDisable && _hitsToDisable > 0) { _disableCollider = true; }
    }

    private void Handle_PersistantDamageBuffer()
    {
        if (!_isPersistantDamage)
            return;


        // Walks backwards so RemoveAt does not shift entries not yet visited.
        for (int i = _pooledBuffers.Count - 1; i >= 0; i--)
        {
            if (_pooledBuffers[i] != null)
            {
                if (_pooledBuffers[i]._currentOutputBuffer > 0)
                {
                    _pooledBuffers[i]._currentOutputBuffer -= (0.85f * Time.deltaTime);
                }

                // An entry is dropped only once its timer goes below zero, after which the same
                // target can be damaged again.
                if (_pooledBuffers[i]._currentOutputBuffer < 0)
                {
                    _pooledBuffers[i]._currentOutputBuffer = 0;
                    _pooledBuffers.RemoveAt(i);
                }
            }
            else
            {
                _pooledBuffers.RemoveAt(i);
            }
        }
    }

    public void Get_ParentObjectInfo(GameObject _obj)
    {
        // The player is searched on the root, so colliders nested anywhere under a player resolve
        // to it; the creep is searched on the object itself.
        if (_obj.transform.root.TryGetComponent(out PlayerStats _player))
        {
            _parentPlayerStats = _player;
        }

        if (_obj.TryGetComponent(out CreepBehavior _behavior))
        {
            _parentCreep = _behavior._baseCreep;
            _combatElement = _behavior._scriptCreep._combatElement;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Persistent colliders damage through OnTriggerStay instead, so entry alone does not
        // double-hit.
        if (_isPersistantDamage)
            return;

        Init_DamageCollide(other.gameObject);
    }

    /// <summary>
    /// this is for non particle persistant damage.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (!_isPersistantDamage)
            return;

        for (int i = 0; i < _pooledBuffers.Count; i++)
        {
            if (other == _pooledBuffers[i]._entity)
            {
                return;
            }
        }

        Init_DamageCollide(other.gameObject);
    }


    private void OnParticleCollision(GameObject other)
    {
        int _collisionEventCount = _particleSystem.GetCollisionEvents(other, _colEvents);
        int _eventIndex = 0;

        while(_eventIndex < _collisionEventCount)
        {
            _eventIndex++;
        }

        // Besides damage, a particle hit also breaks a BreakableObject, using this object's
        // forward as the effect direction.
        Init_DamageCollide(other);


        // this can technically be anything
        // for now its just a breakable object
        if (other.GetComponent<BreakableObject>())
        {
            other.GetComponent<BreakableObject>().Init_TakeHit(gameObject.transform.forward);
        }
    }

    #region  -Damage Init
    // simply apply the status struct from the
    private void Init_DamageCollide(GameObject other)
    {
        // pretty simple
        // you cant damage yourself.
        if (other.transform.root == gameObject.transform.root)
            return;

        // Also blocks self-hits by anything under the same root, checked just above.
        if (_disableCollider)
            return;


        // Defaults used when the target has neither PlayerStats nor Creep: level 0 skips level
        // scaling, defense 1.
        int _lvl = 0;
        int _def = 1;
        float _eva = 0f;
        float _crt = 0f;

        if (_parentPlayerStats)
        {
            _crt = _parentPlayerStats._statStruct._critChance;
        }

        if (_parentCreep)
        {
            _crt = _parentCreep._creepStatStruct._critChance;
        }

        if (other.GetComponentInParent<PlayerStats>())
        {
            PlayerStats _stats = other.GetComponentInParent<PlayerStats>();

            _lvl = _stats._currentLevel;
            _def = _stats._statStruct._defense;
            _eva = _stats._statStruct._evasionChance;

            if(_parentCreep != null)
            {
                // A dead or spawning creep cannot damage players.
                if (_parentCreep._currentCreepCondition == CreepCondition.Dead || _parentCreep._currentCreepCondition == CreepCondition.Spawning){
                    return;
                }
            }

            if(_parentPlayerStats != null)
            {

                Player _pl = _stats.GetComponent<Player>();
                // Player-versus-player damage requires the target to be in Pvp, not buffering, and
                // Active; any other state cancels the hit.
                if (!(_pl._currentVersusCondition == VersusCondition.Pvp && !_pl._bufferingStatus) || _pl._currentPlayerCondition != PlayerCondition.Active) { 
                    return; 
                }
            }

            _hitPlayer = _stats;
        }

        if (other.GetComponentInParent<Creep>())
        {
            Creep _target = other.GetComponentInParent<Creep>();

            _lvl = _target._creepLevel;
            _def = _target._creepStatStruct._defense;
            _eva = _target._creepStatStruct._evasionChance;
            if (_target._isDeAggroed){
                // A de-aggroed creep gets an evasion of 100, which beats any 0–1 roll unless level
                // scaling later clamps it to 0.95.
                _eva = 100;
            }

            _hitCreep = _target;
            if(_target._currentCreepCondition == CreepCondition.Dead || _target._currentCreepCondition == CreepCondition.Spawning)
            {
                return;
            }

            // Creep-owned colliders never damage creeps.
            if (_parentCreep) { return; }
        }

        // if has ability to take damage
        if (other.transform.root.TryGetComponent(out ITakeDamage _takeDamage))
        {
            NetworkIdentity _ntwkId = other.transform.root.GetComponent<NetworkIdentity>();

            // Damage is only calculated where the target's network identity is on the server, so
            // clients never apply it.
            if (_ntwkId.isServer)
            {
                if (_isPersistantDamage)
                {
                    for (int i = 0; i < _pooledBuffers.Count; i++)
                    {
                        // A target still in the cooldown list is skipped; otherwise it is added
                        // with a full _outputBuffer before damage is dealt.
                        if (_pooledBuffers[i]._entity == other)
                        {
                            return;
                        }
                    }

                    AttackedPersistantEntity _newEntity = new AttackedPersistantEntity()
                    {
                        _currentOutputBuffer = _outputBuffer,
                        _entity = other
                    };

                    _pooledBuffers.Add(_newEntity);
                }

                CalculateDamage(_takeDamage, _lvl, _def, _eva, _crt);
                _currentHitsApplied++;
            }

            // The owning projectile is notified of any contact with a damageable root, regardless
            // of the server check.
            if (GetComponentInParent<ProjectileObject>())
            {
                GetComponentInParent<ProjectileObject>().Projectile_CollideCallback();
            }
        }

    }

    // apply damage and calculate any output modifiers before sending to parent
    private void CalculateDamage(ITakeDamage _damageable, int _passedLevel, int _passedDefense, float _passedEvasion, float _passedCritChance)
    {
        if (_isPureDamage)
        {
            _dmgCalc = _damage;
            Apply_Damage(_damageable, _dmgCalc, false, _combatElement);
        }
        else
        {
            // Non-pure path: start from _damage, replaced by the owner's melee, ranged or magic
            // attack and matching crit bonus when the owner is a player.
            _dmgCalc = 1;
            int _appliedAttack = _damage;
            float _appliedCrit = 0;

            // establish parent where necessary for attack calculations
            if (_parentPlayerStats)
            {
                if (_dmgType == DamageType.Melee)
                {
                    _appliedAttack = _parentPlayerStats._statStruct._attack; 
                    _appliedCrit = _parentPlayerStats._statStruct._criticalAttackBonus;
                }
                if (_dmgType == DamageType.Ranged) { 
                    _appliedAttack = _parentPlayerStats._statStruct._rangedAttack;
                    _appliedCrit = _parentPlayerStats._statStruct._criticalRangedAttackBonus;
                }
                if (_dmgType == DamageType.Magic) { 
                    _appliedAttack = _parentPlayerStats._statStruct._magicAttack;
                    _appliedCrit = _parentPlayerStats._statStruct._criticalMagicAttackBonus;
                }
            }


            // establish parent where necessary for attack calculations
            if (_parentCreep) { _appliedAttack = _parentCreep._creepStatStruct._attack; }

            // assert, do util for levels
            int _levelDif = 1;
            // Level scaling only runs for targets with a level; a target at or below the
            // attacker's level uses a difference of 1.
            if (_passedLevel > 0)
            {
                // establish parent where necessary for attack calculations
                if (_parentPlayerStats) { _levelDif = _passedLevel - _parentPlayerStats._currentLevel; }
                if (_parentCreep) { _levelDif = _passedLevel - _parentCreep._creepLevel; }
                if(!(_levelDif > 0)) { _levelDif = 1; }

                // scale the output evasion to the given dampen
                if (_passedEvasion > 0)
                {
                    _passedEvasion *= _levelDif / GameManager._current._statLogics._evasionStatDampen;
                    // Scaled evasion is a 0–0.95 probability, so even a much higher-level target
                    // can still be hit.
                    _passedEvasion = Mathf.Clamp(_passedEvasion, 0, 0.95f);
                }
            }


            // DamageStatFormulation
            _dmgCalc = (_appliedAttack * _appliedAttack) / (int)((_appliedAttack + _passedDefense) * GameManager._current._statLogics._damageDefenseConflictDampen);
            // Int Random.Range excludes the max, so the jitter is -3 to +3; the result is then
            // floored at 1.
            _dmgCalc += Random.Range(-3, 4);
            if(_dmgCalc <= 0) { _dmgCalc = 1; }


            // apply damage calculated for base class reduction
            _dmgCalc /= _divideBaseDamage;


            // apply damage alteration based on hits applied
            if (_currentHitsApplied > 0 && _damageDampenbase > 0)
            {
                _dmgCalc -= Random.Range(_damageDampenbase, _damageDampenbase + _damageDampenRange);
            }
            if (_dmgCalc <= 0) { _dmgCalc = 1; }


            // apply evasion based output check
            if (_passedEvasion > 0) {
                // Evasion is compared against a 0–1 roll, while crit chance below is compared
                // against a 0–100 roll.
                float _pointCheck = Random.Range(0f, 1f);

                if (_passedEvasion > _pointCheck)
                {
                    _dmgCalc = 0;
                }
            }

            bool _isCritical = false;
            if(_passedCritChance > 0)
            {
                float _calcCheck = Random.Range(0f, 100f);

                if(_passedCritChance >= _calcCheck)
                {
                    // A critical hit adds the applied attack plus the crit bonus on top of the
                    // computed damage.
                    int _dmgMod = (int)(_appliedAttack + _appliedCrit);
                    _dmgCalc += _dmgMod;

                    print(_dmgCalc);
                    _isCritical = true;
                }
            }

            Apply_Damage(_damageable, _dmgCalc, _isCritical, _combatElement);
        }
    }
    #endregion

    #region -apply damage, send through the interface to the appropriate object
    private void Apply_Damage(ITakeDamage _damageable, int _damageValue, bool _isCriticalHit, ScriptableCombatElement _combatElement)
    {
        if (_damageable == null)
            return;

        // implemented for indicating direction of damage
        Vector3 _appliedDirection = Vector3.zero;
        // Direction comes from the owner's forward, so _parentObject must be set when this flag is
        // on.
        if (_applyDirectionalForce)
        {
            _appliedDirection = _parentObject.transform.forward;
        }


        // create the necessary damage struct
        // apply the damage with all info gathered from the damage calculation process.
        NetworkIdentity _parentId = null;

        if (_parentCreep)
        {
            _parentId = _parentCreep.GetComponent<NetworkIdentity>();
            if (_parentCreep._isSpecialCreep)
            {
                // A creep owner's force replaces the serialized _damageForce, taken from its
                // special-creep override entry when flagged special.
                _damageForce = _parentCreep._scriptCreep._specialCreepOverrides[_parentCreep._specialCreepIndex]._specialCreepDamageForce;
            }
            else
            {
                _damageForce = _parentCreep._scriptCreep._damageForce;
            }
        }
        // If both owners exist, the player's identity is the one sent as the damage source.
        if (_parentPlayerStats)
        {
            _parentId = _parentPlayerStats.GetComponent<NetworkIdentity>();
        }

        DamageStruct _passedDamageStruct = new DamageStruct()
        {
            _netObj = _parentId,
            _damageValue = _damageValue,
            _damageElement = _combatElement,
            _damageWeight = _dmgWeight,
            _appliedForce = _damageForce,
            _ignoreIFrames = _ignoreIFrames,
            _isCriticalHit = _isCriticalHit,
            _dir = _appliedDirection
        };

        if (_hitCreep)
        {
            // The first player to hit an untagged, aggroed creep becomes its tagged player.
            if (_hitCreep._playerTagged == null && _parentPlayerStats != null && !_hitCreep._isDeAggroed)
            {
                _hitCreep._playerTagged = _parentPlayerStats.GetComponent<Player>();
                _hitCreep = null;
            }
        }
        _damageable.TakeDamage(_passedDamageStruct);
    }
    #endregion
}
