/*
 * A condition asset that adds a fixed stat block to a target while it is active. On start it adds
 * each of six stats to a player's bonus stats or to a creep's stat struct, then pushes the result
 * through the networked setter. On end a player's bonus is subtracted again. A creep's stats are
 * instead reset to its template, and every applied combat-stat condition is started again on top.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "combatStatCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Combat Stat Condition", order = 3)]
public class ScriptableCombatStatCondition : ScriptableCondition
{
    [Header("Scriptable Combat Condition")]
    public StatStruct _statStructAddition;


    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        // Targets with health at or below zero are skipped; End_ConditionEffect has the same
        // guard, so nothing is subtracted from a dead target either.
        if (_targetEntity._currentHealth <= 0) { return; }

        //If condition target is player
        if (_targetEntity._isPlayer)
        {
            PlayerStats _targetEntityStats = _targetEntity.GetComponent<PlayerStats>();

            // Each compound assignment updates the player's bonus field and copies the new total
            // into a fresh struct, which then goes through the networked setter. Example: a bonus
            // attack of 5 plus an addition of 3 writes 8 to both.
            StatStruct _localReplicatedStats = new StatStruct();
            _localReplicatedStats._attack = _targetEntityStats._bonusStatStruct._attack += _statStructAddition._attack;
            _localReplicatedStats._defense = _targetEntityStats._bonusStatStruct._defense += _statStructAddition._defense;
            _localReplicatedStats._magicAttack = _targetEntityStats._bonusStatStruct._magicAttack += _statStructAddition._magicAttack;
            _localReplicatedStats._rangedAttack = _targetEntityStats._bonusStatStruct._rangedAttack += _statStructAddition._rangedAttack;
            _localReplicatedStats._maxHealth = _targetEntityStats._bonusStatStruct._maxHealth += _statStructAddition._maxHealth;
            _localReplicatedStats._maxMana = _targetEntityStats._bonusStatStruct._maxMana += _statStructAddition._maxMana;

            _targetEntityStats.Network_bonusStatStruct = _localReplicatedStats;
        }

        //If condition target is Creep
        if (_targetEntity._isCreep)
        {
            // For creeps the copy starts from the creep's current stat struct. Each line adds to
            // the creep's field and mirrors the sum into the copy before the copy is assigned
            // through the networked setter.
            StatStruct _localReplicatedStats = _targetEntity._isCreep._creepStatStruct;
            _localReplicatedStats._attack = _targetEntity._isCreep._creepStatStruct._attack += _statStructAddition._attack;
            _localReplicatedStats._defense = _targetEntity._isCreep._creepStatStruct._defense += _statStructAddition._defense;
            _localReplicatedStats._magicAttack = _targetEntity._isCreep._creepStatStruct._magicAttack += _statStructAddition._magicAttack;
            _localReplicatedStats._rangedAttack = _targetEntity._isCreep._creepStatStruct._rangedAttack += _statStructAddition._rangedAttack;
            _localReplicatedStats._maxHealth = _targetEntity._isCreep._creepStatStruct._maxHealth += _statStructAddition._maxHealth;
            _localReplicatedStats._maxMana = _targetEntity._isCreep._creepStatStruct._maxMana += _statStructAddition._maxMana;

            _targetEntity._isCreep.Network_creepStatStruct = _localReplicatedStats;
        }
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        if (_targetEntity._currentHealth <= 0) { return; }

        if (_targetEntity._isPlayer)
        {
            PlayerStats _targetEntityStats = _targetEntity.GetComponent<PlayerStats>();

            // Mirrors the start step with subtraction, so start then end on a living player
            // returns each bonus to its earlier value, e.g. 8 minus 3 gives 5.
            StatStruct _localReplicatedStats = new StatStruct();
            _localReplicatedStats._attack = _targetEntityStats._bonusStatStruct._attack -= _statStructAddition._attack;
            _localReplicatedStats._defense = _targetEntityStats._bonusStatStruct._defense -= _statStructAddition._defense;
            _localReplicatedStats._magicAttack = _targetEntityStats._bonusStatStruct._magicAttack -= _statStructAddition._magicAttack;
            _localReplicatedStats._rangedAttack = _targetEntityStats._bonusStatStruct._rangedAttack -= _statStructAddition._rangedAttack;
            _localReplicatedStats._maxHealth = _targetEntityStats._bonusStatStruct._maxHealth -= _statStructAddition._maxHealth;
            _localReplicatedStats._maxMana = _targetEntityStats._bonusStatStruct._maxMana -= _statStructAddition._maxMana;

            _targetEntityStats.Network_bonusStatStruct = _localReplicatedStats;
        }

        //If condition target is Creep
        if (_targetEntity._isCreep)
        {
            // A special creep resets to its override entry at _specialCreepIndex, and others reset
            // to the template's stat struct. This discards every live addition, including those of
            // other combat conditions, until the loop below adds them back.
            if (_targetEntity._isCreep._isSpecialCreep)
            {
                _targetEntity._isCreep.Network_creepStatStruct = _targetEntity._isCreep._scriptCreep._specialCreepOverrides[_targetEntity._isCreep._specialCreepIndex]._specialCreepStatStruct;
            }
            else
            {
                _targetEntity._isCreep.Network_creepStatStruct = _targetEntity._isCreep._scriptCreep._creepStatStruct;
            }

            //Base stats again, with the combat conditions still applied
            foreach (ConditionData _condition in _targetEntity._appliedConditions)
                if (_condition._scriptableCondition is ScriptableCombatStatCondition) _condition._scriptableCondition.Init_ConditionEffect(_targetEntity);
        }
    }

}
