// A pooled weapon projectile: flies forward from where it was fired until its DamageCollider hits or its weapon's pool time runs out.
using UnityEngine;

public class ProjectileObject : MonoBehaviour
{
    [SerializeField] private float _projectileSpeed = 65f;
    private float _currentLifeTime = 0f;

    /// <summary>
    /// Pooled objects are re-enabled, not recreated, so lifetime restarts here; otherwise a reused
    /// projectile would go back to the pool on its first frame.
    /// </summary>
    private void OnEnable() => _currentLifeTime = 0f;

    private void Update()
    {
        transform.position += transform.forward * _projectileSpeed * Time.deltaTime;

        _currentLifeTime += Time.deltaTime;
        if (_currentLifeTime >= Get_PoolTime())
        {
            Return_ToPool();
        }
    }

    private float Get_PoolTime()
    {
        DamageCollider _dmgCol = GetComponentInChildren<DamageCollider>();
        if (_dmgCol && _dmgCol._parentObject && _dmgCol._parentObject.TryGetComponent(out PlayerCombat _pCombat) && _pCombat._equippedWeapon)
        {
            return _pCombat._equippedWeapon._projectilePoolTime;
        }

        // Fallback lifetime in seconds, used when no owning player's equipped weapon can be found.
        return 3f;
    }

    public void Projectile_CollideCallback() => Return_ToPool();

    private void Return_ToPool() => PoolManager._current.Init_ReturnObjectToContainer(gameObject);
}
