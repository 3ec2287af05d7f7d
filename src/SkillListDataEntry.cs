/*
 * Shows one skill in the skills list and drives its rank-up, tooltip and drag actions. Each frame,
 * Handle_SkillData copies the skill's library index into _dataID and fills the icon, name and rank
 * text. It also enables the rank-up button when skill points, the rank cap and the player's level
 * allow. Init_UpgradeSkillRank calls Cmd_UpgradeSkillRank with that index, and Init_DragSkillIcon
 * hands the skill to the skills cell for dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillListDataEntry : ListDataEntry
{
    public SkillStruct _skillStruct;

    [Header("Skill List Data Entry")]

    [SerializeField] Image _backGroundCell = null;

    [SerializeField] Image _skillIcon = null;
    [SerializeField] Text _skillNameText = null;
    [SerializeField] Text _skillRankText = null;
    [SerializeField] Button _skillRankUpButton = null;

    public ScriptableSkill _scriptSkill = null;

    [Header("Tooltip Config")]

    [SerializeField] Vector3 _skillToolTipAnchor = new Vector3(0, 0, 0);

    void Update() => Handle_SkillData();

    // Updating methods

    void Handle_SkillData()
    {
        if (!Player._mainPlayer)
            return;

        if (!_scriptSkill)
            return;

        PlayerStats playerStats = Player._mainPlayer.GetComponent<PlayerStats>();

        _dataID = _skillStruct._skillLibraryIndex;

        _skillIcon.sprite = _scriptSkill._skillIcon;
        _skillNameText.text = _scriptSkill._skillName;
        // Shows the rank against the number of rank entries; for example, rank 2 of a skill with 5
        // entries reads [Rank 2 / 5].
        _skillRankText.text = string.Format("[Rank {0} / {1}]", _skillStruct._rank, _scriptSkill._skillRanks.Length);

        // Handle the rank up button interactability

        _skillRankUpButton.interactable = playerStats._currentSkillPoints > 0 && _skillStruct._rank < _scriptSkill._skillRanks.Length && (_scriptSkill._skillRanks[_skillStruct._rank]._levelRequirement > playerStats._currentLevel ? false : true);

        // Always disable if the player is in combat or in a shrine

        switch (Player._mainPlayer._playerZoneType)
        {
            // In a Safe zone the icon is white only once the skill has at least one rank; every
            // other zone greys it.
            case ZoneType.Safe:

                if (_skillStruct._rank <= 0)
                {
                    _skillIcon.color = Color.grey;
                }

                else
                {
                    _skillIcon.color = Color.white;
                }
                
                break;

            default:
                _skillIcon.color = Color.grey;
                break;
        }
    }

    public void Init_UpgradeSkillRank()
    {
        PlayerStats playerStats = Player._mainPlayer.GetComponent<PlayerStats>();
        PlayerCasting playerCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

        // Rechecks points and the next rank's level requirement before sending; _dataID comes from
        // Handle_SkillData, so that method must have run first.
        if (playerStats._currentSkillPoints <= 0)
            return;

        if (_scriptSkill._skillRanks[_skillStruct._rank]._levelRequirement > playerStats._currentLevel)
            return;

        playerCasting.Cmd_UpgradeSkillRank(this._dataID);
    }

    public void Init_SkillToolTipInfo()
    {
        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._bufferingStatus)
            return;

        PlayerCasting playerCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

        // An empty library entry at this index hides the tooltip instead of showing it.
        if (playerCasting._skillLibrary[_skillStruct._skillLibraryIndex] == null)
        {
            ToolTipManager._current._skillToolTip.Disable_ToolTip();
            return;
        }

        ToolTipManager._current.Apply_SkillDataToolTip(_scriptSkill, _skillStruct);

        // Set Anchor Position

        ToolTipManager._current._skillToolTip.Set_TooltipAnchorPos(this._skillToolTipAnchor);

        // The tooltip is set to include the next rank's details before it is enabled.
        ToolTipManager._current._skillToolTip._displayNextRankInfo = true;
        ToolTipManager._current._skillToolTip.Enable_ToolTip();
    }

    public void Disable_SkillToolTip()
    {
        ToolTipManager._current._skillToolTip.Disable_ToolTip();
    }

    public void Init_DragSkillIcon()
    {
        // Dragging works only in a Safe zone and only for skills with at least one rank; other
        // zones show an error prompt, while unranked skills do nothing.
        if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Attune Here");
            return;
        }

        if (_skillStruct._rank <= 0)
            return;

        TabMenu._current._skillsCell.Set_DragIconInfo(_scriptSkill);
        TabMenu._current._skillsCell._skillStructDrag = this._skillStruct;
    }
}
