/*
 * Edible consumable that restores health, mana and stamina by fixed amounts. Use_Consumable runs
 * the empty base method, then Handle_EdibleUsage, which acts only when the target StatusEntity
 * runs on the server. Each stat with a positive recovery value is raised to its current value plus
 * that amount. Health is capped at the maximum from PlayerStats for players or from Creep for
 * creeps, while mana and stamina get the raw sum.
 */
using Mirror;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "consumable_", menuName = "ScriptableObjects/Item/Consumables/Edible", order = 0)]
public class ScriptableConsumableEdible : ScriptableConsumable
{
    [Header("Edible Consumable")]
    public int _healthRecovery = 5;
    public int _manaRecovery = 0;
    public int _staminaRecovery = 0;
    public ScriptableCondition[] _conditions;

    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        base.Use_Consumable(_statusEntity);
        Handle_EdibleUsage(_statusEntity);
    }

    private void Handle_EdibleUsage(StatusEntity _toStatusEntity)
    {
        // On a client the call returns at once, so recovery is applied only on the server.
        if (!_toStatusEntity.isServer)
        {
            return;
        }

        if (_healthRecovery > 0)
        {
            // Example: health 18, recovery 5 and max 20 give 23, which is capped to 20. If both
            // the player and creep flags are set, both caps are checked in turn.
            int _newHealthAmount = _toStatusEntity._currentHealth + _healthRecovery;

            if (_toStatusEntity._isPlayer)
            {
                if (_newHealthAmount > _toStatusEntity.GetComponent<PlayerStats>()._statStruct._maxHealth)
                {
                    _newHealthAmount = _toStatusEntity.GetComponent<PlayerStats>()._statStruct._maxHealth;
                }
            }

            if (_toStatusEntity._isCreep)
            {
                if (_newHealthAmount > _toStatusEntity.GetComponent<Creep>()._creepStatStruct._maxHealth)
                {
                    _newHealthAmount = _toStatusEntity.GetComponent<Creep>()._creepStatStruct._maxHealth;
                }
            }
            _toStatusEntity.Change_Health(_newHealthAmount);
        }

        // Zero or negative recovery values skip their stat entirely.
        if (_manaRecovery > 0)
        {
            int _newManaAmount = _toStatusEntity._currentMana + _manaRecovery;
            _toStatusEntity.Change_Mana(_newManaAmount);
        }

        if (_staminaRecovery > 0)
        {
            int _newStaminaAmount = _toStatusEntity._currentStamina + _staminaRecovery;
            _toStatusEntity.Change_Stamina(_newStaminaAmount);
        }
    }
}
