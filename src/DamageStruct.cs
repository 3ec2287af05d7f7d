// One hit handed to an ITakeDamage: who dealt it, how much, its element, weight, force and direction.
using Mirror;
using UnityEngine;

public struct DamageStruct
{
    /// <summary>
    /// Null when the dealing collider found neither a player nor a creep parent.
    /// </summary>
    public NetworkIdentity _netObj;
    public int _damageValue;
    public int _passedLevel;
    public ScriptableCombatElement _damageElement;
    public DamageWeight _damageWeight;
    public float _appliedForce;
    public bool _ignoreIFrames;
    public bool _isCriticalHit;
    public Vector3 _dir;
}
