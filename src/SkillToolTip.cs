/*
 * Renders a skill tooltip each frame from the assigned ScriptableSkill and the player's
 * SkillStruct: icon, name, rank counter, mana cost, cast time, cooldown, description, and the
 * condition effects of the current rank and, when enabled, the next rank. Rank numbers are 1-based
 * while _skillRanks is 0-based, so rank r reads entry r - 1 and the next rank reads entry r. The
 * main player's level supplies the next rank's requirement. Nothing happens until a main player
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillToolTip : TooltipElement
{
    [Header("Skill ToolTip")]
    public ScriptableSkill _scriptSkill = null;
    /// <summary>
    /// A _rank of 0 is treated as unlearned: there is no current-rank section, and base stats come
    /// from the first rank entry.
    /// </summary>
    public SkillStruct _skillStruct;

    [SerializeField] private Text _manaCost = null;
    [SerializeField] private Text _castTime = null;
    [SerializeField] private Text _coolDown = null;
    [SerializeField] private Text _skillConditionsListing = null;

    /// <summary>
    /// When true, the next rank's header, level requirement and effects are appended after the
    /// current rank.
    /// </summary>
    public bool _displayNextRankInfo = false;


    public override void Update()
    {
        base.Update();
        Apply_SkillStats();
    }

    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();
        _scriptSkill = null;
    }


    public void Apply_SkillStats()
    {
        if(!Player._mainPlayer)
        {
            return;
        }

        PlayerStats _playerStats = Player._mainPlayer.GetComponent<PlayerStats>();
        PlayerCasting _playerCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

        if(!_scriptSkill)
        {
            Disable_ToolTip();
            return;
        }

        // Cleared on every call because the description is built with += below.
        _toolTipDescription.text = "";
        _toolTipDescription.gameObject.SetActive(false);
        _toolTipIcon.sprite = _scriptSkill._skillIcon;
        _toolTipName.text = _scriptSkill._skillName;
        _toolTipSubName.text = "[Rank " + _skillStruct._rank + " / " + _scriptSkill._skillRanks.Length + "]";

        //Base Stats
        int _rankIndex = 0;
        if (_skillStruct._rank > 0) _rankIndex = _skillStruct._rank - 1;

        _manaCost.text = _scriptSkill._skillRanks[_rankIndex]._manaCost + " Mana";
        // A cast time of 0 or less is shown as Instant Cast.
        if (_scriptSkill._skillRanks[_rankIndex]._castTime <= 0) _castTime.text = "Instant Cast";
        else _castTime.text = _scriptSkill._skillRanks[_rankIndex]._castTime + " sec Cast";
        _coolDown.text = _scriptSkill._skillRanks[_rankIndex]._coolDown + " sec Cooldown";

        //Description
        if (!string.IsNullOrEmpty(_scriptSkill._skillDescription))
        {
            _toolTipDescription.gameObject.SetActive(true);
            _toolTipDescription.text += _scriptSkill._skillType + " skill. ";
            if (_scriptSkill._requireTarget) _toolTipDescription.text += "Requires a target to cast. ";
            _toolTipDescription.text += _scriptSkill._skillDescription;
        }

        //Current Rank
        if (!(_skillStruct._rank > 0))
        {
            _skillConditionsListing.text = string.Empty;
        }
        else
        {
            _skillConditionsListing.text = "\n<color=white>[Current Rank " + _skillStruct._rank + "]</color> \n";
            Apply_ConditionRankInfo(_skillStruct._rank-1);
        }

        //Next Rank
        if (!_displayNextRankInfo) return;
        // Stops at the last rank. With 3 ranks, rank 3 gives 4 > 3 and shows no next-rank section,
        // while rank 2 shows Next Rank 3 read from index 2.
        if(!(_skillStruct._rank+1 > _scriptSkill._skillRanks.Length))
        {
            _skillConditionsListing.text += "\n\n<color=white>[Next Rank " + (_skillStruct._rank + 1) + "]</color> \n";
            if(_playerStats._currentLevel < _scriptSkill._skillRanks[_skillStruct._rank]._levelRequirement)
            {
                _skillConditionsListing.text += "<color=red>Requires Lv. " + _scriptSkill._skillRanks[_skillStruct._rank]._levelRequirement + "</color> \n\n";
            }

            //Next Rank
            Apply_ConditionRankInfo(_skillStruct._rank);
        }
    }

    /// <summary>
    /// Appends each condition output of the given 0-based rank index. Duration and repeat rate are
    /// added only when positive, followed by flag notes, with newlines between entries but not
    /// after the last.
    /// </summary>
    private void Apply_ConditionRankInfo(int _rank)
    {
        if (_scriptSkill._skillRanks[_rank]._conditionOutputs.Length == 0)
        {
            return;
        }
        else
        {
            for (int a = 0; a < _scriptSkill._skillRanks[_rank]._conditionOutputs.Length; a++)
            {
                _skillConditionsListing.text += _scriptSkill._skillRanks[_rank]._conditionOutputs[a]._conditionDescription;
                if (_scriptSkill._skillRanks[_rank]._conditionOutputs[a]._duration > 0)
                    _skillConditionsListing.text += " Lasts for " + _scriptSkill._skillRanks[_rank]._conditionOutputs[a]._duration + " sec.";

                if (_scriptSkill._skillRanks[_rank]._conditionOutputs[a]._repeatRate > 0)
                    _skillConditionsListing.text += " Repeats effect every " + _scriptSkill._skillRanks[_rank]._conditionOutputs[a]._repeatRate + " sec.";

                if (_scriptSkill._skillRanks[_rank]._conditionOutputs[a]._cancelOnHit)
                    _skillConditionsListing.text += " Cancels if hit.";

                if (_scriptSkill._skillRanks[_rank]._conditionOutputs[a]._isPermanent)
                    _skillConditionsListing.text += " Permanent.";

                if (_scriptSkill._skillRanks[_rank]._conditionOutputs[a]._isStackable)
                    _skillConditionsListing.text += " Stackable.";

                if (_scriptSkill._skillRanks[_rank]._conditionOutputs[a]._isRefreshable)
                    _skillConditionsListing.text += " Refreshes when re-applied.";

                if (a < _scriptSkill._skillRanks[_rank]._conditionOutputs.Length - 1)
                    _skillConditionsListing.text += "\n";
            }
        }
    }
   
}
