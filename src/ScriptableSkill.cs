/*
 * Holds a skill's data per rank and runs it in two steps. Init_SkillInput takes the rank's mana
 * and health cost on the server. Init_SkillBehavior applies the rank's conditions to the caster
 * or, for a skill that needs a target, to the target synced by PlayerTargeting.
 */
using UnityEngine;

// A skill: its ranks' costs, cast time, cooldown, level requirement and the conditions it applies when cast.
[CreateAssetMenu(fileName = "skill_", menuName = "ScriptableObjects/Skill", order = 0)]
public class ScriptableSkill : ScriptableObject
{
    [Header("Skill Info")]
    public string _skillName = "New Skill";
    public Sprite _skillIcon = null;
    public string _skillType = "Support";
    [TextArea] public string _skillDescription = string.Empty;
    public bool _requireTarget = false;

    [Header("Skill Ranks")]
    public SkillRankParams[] _skillRanks = new SkillRankParams[0];

    public void Init_SkillInput(StatusEntity _casterEntity, int _rank)
    {
        // Costs are taken only on the server, so a client call does nothing.
        if (!_casterEntity.isServer) { return; }

        // _rank indexes _skillRanks directly: rank 0 is the first entry, and _rank must be below
        // the array length.
        SkillRankParams _rankParams = _skillRanks[_rank];
        // Passes the new total. For example, 40 mana with a cost of 15 calls Change_Mana(25), and
        // a cost of 0 skips the call.
        if (_rankParams._manaCost > 0) { _casterEntity.Change_Mana(_casterEntity._currentMana - _rankParams._manaCost); }
        if (_rankParams._healthCost > 0) { _casterEntity.Change_Health(_casterEntity._currentHealth - _rankParams._healthCost); }
    }

    public void Init_SkillBehavior(StatusEntity _casterEntity, int _rank)
    {
        // A targeted skill with no selection falls back to the caster. If the selected object has
        // no StatusEntity, the method returns without applying anything.
        StatusEntity _targetEntity = _casterEntity;
        if (_requireTarget)
        {
            PlayerTargeting _pTargeting = _casterEntity.GetComponent<PlayerTargeting>();
            if (_pTargeting && _pTargeting.Network_syncSelectedEntity) { _targetEntity = _pTargeting.Network_syncSelectedEntity.GetComponent<StatusEntity>(); }
        }
        if (!_targetEntity) { return; }

        ScriptableCondition[] _conditions = _skillRanks[_rank]._conditionOutputs;
        for (int i = 0; i < _conditions.Length; i++)
        {
            _conditions[i].Apply_ConditionToEntity(_targetEntity);
        }
    }
}

[System.Serializable]
public class SkillRankParams
{
    public int _levelRequirement = 1;
    public int _manaCost = 0;
    public int _healthCost = 0;
    public float _castTime = 0f;
    public float _coolDown = 1f;
    public ScriptableCondition[] _conditionOutputs = new ScriptableCondition[0];
}
