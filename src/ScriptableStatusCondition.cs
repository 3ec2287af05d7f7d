/*
 * A condition asset that changes a target's health and mana on the server. On start it adds either
 * a flat amount or a percentage of max health or mana, and on end it adds a separate flat burst.
 * Negative amounts damage or drain, and every write goes through the networked setters.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "statusCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Status Condition", order = 0)]
public class ScriptableStatusCondition : ScriptableCondition
{
    [Header("Status Condition")]
    public int _applyHealth = 0;
    public int _applyMana = 0;
    public bool _usePercentageOfMaxHealth = false;
    public bool _usePercentageOfMaxMana = false;
    [Space()]
    public int _endApplyHealth = 0;
    public int _endApplyMana = 0;

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        // Runs only on the server and only for targets whose health is above zero.
        if (!_targetEntity.isServer || _targetEntity._currentHealth <= 0) { return; }

        if (!_usePercentageOfMaxHealth)
        {
            _targetEntity.Network_currentHealth = _targetEntity._currentHealth + _applyHealth;
        }

        // Percentage mode uses integer maths that truncates toward zero, so 10 percent of a max
        // health of 255 gives 2550 / 100 = 25, and -10 percent gives -25. A player's max comes
        // from PlayerStats._statStruct and a creep's from its current stat struct. The creep value
        // overwrites the player value if both apply, and the bonus stays 0 if neither does.
        if(_usePercentageOfMaxHealth)
        {
            int _finalHealthBonus = 0;

            if (_targetEntity._isPlayer)
            {
                _finalHealthBonus = (_applyHealth * _targetEntity._isPlayer.GetComponent<PlayerStats>()._statStruct._maxHealth) / 100;
            }

            if (_targetEntity._isCreep)
            {
                _finalHealthBonus = (_applyHealth * _targetEntity._isCreep._creepStatStruct._maxHealth) / 100;
            }

            _targetEntity.Network_currentHealth = _targetEntity._currentHealth + _finalHealthBonus;
        }

        if (!_usePercentageOfMaxMana)
        {
            _targetEntity.Network_currentMana =_targetEntity._currentMana + _applyMana;
        }

        if (_usePercentageOfMaxMana)
        {
            int _finalManaBonus = 0;

            if (_targetEntity._isPlayer)
            {
                _finalManaBonus = (_applyMana * _targetEntity._isPlayer.GetComponent<PlayerStats>()._statStruct._maxMana) / 100;
            }

            if (_targetEntity._isCreep)
            {
                _finalManaBonus = (_applyMana * _targetEntity._isCreep._creepStatStruct._maxMana) / 100;
            }

            _targetEntity.Network_currentMana = _targetEntity._currentMana + _finalManaBonus;
        }
    }

    /// <summary>
    /// The end burst is always flat, with no percentage option, and it is skipped on a dead target.
    /// </summary>
    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        if (!_targetEntity.isServer || _targetEntity._currentHealth <= 0) { return; }

        _targetEntity.Network_currentHealth = _targetEntity._currentHealth + _endApplyHealth;
        _targetEntity.Network_currentMana = _targetEntity._currentMana + _endApplyMana;
    }
    /// <summary>
    /// Builds the description in the editor by appending each sentence, and the amounts keep their
    /// sign. For example, _applyHealth -15 with _endApplyMana 5 reads "Damages -15 Health. Burst
    /// Recovers 5 Mana at the end of the condition."
    /// </summary>
    void OnValidate()
    {
        string _descriptionString = "";
        if (_applyHealth > 0)
        {
            _descriptionString = string.Format("Heals {0} Health.", _applyHealth);
        }
        if (_applyHealth < 0)
        {
            _descriptionString = string.Format("Damages {0} Health.", _applyHealth);
        }
        if (_applyMana > 0)
        {
            _descriptionString += string.Format(" Recovers {0} Mana.", _applyMana);
        }
        if (_applyMana < 0)
        {
            _descriptionString += string.Format(" Removes {0} Mana.", _applyMana);
        }

        if(_endApplyHealth > 0)
        {
            _descriptionString += string.Format(" Burst Heals {0} at the end of the condition.", _endApplyHealth);
        }
        if (_endApplyHealth < 0)
        {
            _descriptionString += string.Format(" Burst Damages {0} at the end of the condition.", _endApplyHealth);
        }
        if (_endApplyMana > 0)
        {
            _descriptionString += string.Format(" Burst Recovers {0} Mana at the end of the condition.", _endApplyMana);
        }
        if (_endApplyMana < 0)
        {
            _descriptionString += string.Format(" Burst Removes {0} Mana at the end of the condition.", _endApplyMana);
        }

        _conditionDescription = _descriptionString;
    }
}
