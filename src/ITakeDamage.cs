// Anything a DamageCollider can hurt.
public interface ITakeDamage
{
    void TakeDamage(DamageStruct _dmgStruct);
}
