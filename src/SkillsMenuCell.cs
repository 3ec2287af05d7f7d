/*
 * Skills tab of the in-game menu. Each frame it shows the player's unspent skill points, enables
 * the clear-loadout button only in safe zones, and runs drag-and-drop from the skill list onto the
 * action bar. Set_DragIconInfo starts a drag, and Handle_DragSkillIconControl keeps the icon under
 * the cursor; when the left button is released over a highlighted action-bar slot, it turns the
 * drop into a loadout assignment. Both the drop and Clear_SkillLoadout use the base class's
 * command buffer, so a repeat request within 0.35 s is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillsMenuCell : TabMenuCell
{
    #region Variables

    [Header("Skills Cell")]
    [SerializeField] private Text _skillsCell_skillPointCounter = null;
    [SerializeField] private Button _skillsCell_clearLoadoutButton = null;
    [SerializeField] private Button _skillsCell_freelancerTab = null;
    [SerializeField] private Button _skillsCell_baseClassTab = null;
    [SerializeField] private Button _skillsCell_subClassTab = null;

    [Header("Skill Drag Icon")]
    public GameObject _skillDragIconObject = null;
    public RectTransform _skillDragIconRect = null;
    public Image _skillDragIconSprite = null;
    /// <summary>
    /// Skill picked up for the current drag; its library index and rank are copied into the struct
    /// built on drop.
    /// </summary>
    public SkillStruct _skillStructDrag;

    /// <summary>
    /// Set by Set_DragIconInfo and cleared on every release, whether or not a slot received the
    /// skill.
    /// </summary>
    public bool _isDraggingSkillIcon = false;

    #endregion

    public override void Handle_CellUpdate()
    {
        if (Player._mainPlayer == false) { return; }
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        // Skill point text
        _skillsCell_skillPointCounter.text = string.Format("{0}", pStats._currentSkillPoints);

        // Clear Loadout Button Logic
        _skillsCell_clearLoadoutButton.interactable = Player._mainPlayer._playerZoneType == ZoneType.Safe;
        // Drag Skill Icon Logic
        Handle_DragSkillIconControl();
    }

    void Handle_DragSkillIconControl()
    {
        PlayerCasting pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

        if (_isDraggingSkillIcon == false)
        {
            _skillDragIconObject.SetActive(false);
        }
        else
        {
            _skillDragIconObject.SetActive(true);
            _skillDragIconObject.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // if left mouse button is released, what was hovered-over?... determine the swap!
            if (Input.GetMouseButton(0) == true) { return; }
            // Every release resets all cooldown entries to zero before the casting check,
            // including releases that assign nothing.
            for (int i = 0; i < pCasting._skillCoolDowns.Length; i++)
            {
                pCasting._skillCoolDowns[i] = 0;
            }

            if (pCasting._isCasting == true)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Attune while Casting");
                _isDraggingSkillIcon = false;
                Init_CommandBuffer(0.35f);
                return;
            }

            if (ActionBarManager._current._isHighlightingSlot == true)
            {
                if (_bufferCommandRequest == false)
                {
                    // The loadout index is the action-bar slot highlighted at release; e.g.
                    // highlighted slot 2 gives _loadoutIndex 2, with the dragged skill's library
                    // index and rank.
                    SkillStruct skillStruct = new SkillStruct
                    {
                        _skillLibraryIndex = _skillStructDrag._skillLibraryIndex,
                        _loadoutIndex = ActionBarManager._current._currentHighlightedSlotIndex,
                        _rank = _skillStructDrag._rank,
                        _isAppliedToLoadout = true
                    };
                    pCasting.Cmd_AssignSkillToLoadout(_skillStructDrag._skillLibraryIndex, skillStruct);

                    // Puts the target slot back to full opacity and a 0.35 scale after the drop.
                    ActionBarManager._current._actionSlotTransforms[ActionBarManager._current._currentHighlightedSlotIndex].GetComponentInChildren<CanvasGroup>().alpha = 1;
                    ActionBarManager._current._actionSlotTransforms[ActionBarManager._current._currentHighlightedSlotIndex].localScale = new Vector2(0.35f, 0.35f);

                    Init_CommandBuffer(0.35f);
                }
            }

            _isDraggingSkillIcon = false;
        }
    }

    public void Set_DragIconInfo(ScriptableSkill _scriptSkill)
    {
        _skillDragIconSprite.sprite = _scriptSkill._skillIcon;
        _isDraggingSkillIcon = true;
    }

    public void Clear_SkillLoadout()
    {
        if (Player._mainPlayer == false) { return; }
        if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot clear Skills Here");
            return;
        }

        if (_bufferCommandRequest == true)
        {
            return;
        }

        PlayerCasting pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();

        // Stops at the first struct already on the loadout. An empty loadout gets a prompt instead
        // of a clear request, and the buffer starts in both cases.
        bool isAnySkillEquipped = false;
        for (int i = 0; i < pCasting._playerSkillStructs.Count; i++)
        {
            if (pCasting._playerSkillStructs[i]._isAppliedToLoadout == true)
            {
                isAnySkillEquipped = true;
                break;
            }
        }
        if (isAnySkillEquipped == false)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Empty Skill Loadout");
        }
        else
        {
            pCasting.Cmd_ClearSkillLoadout();
        }
        Init_CommandBuffer(0.350f);
    }
    /// <summary>
    /// Builds a skill row under the scroll view content and registers it in _listDataEntries, so
    /// Clear_ListData can destroy it later.
    /// </summary>
    public void Create_SkillListData(ScriptableSkill _scriptSkill, SkillStruct _skillStruct)
    {
        GameObject dataInst = Instantiate(_listDataObject_prefab);
        dataInst.transform.SetParent(_cell_ScrollViewContent);
        dataInst.transform.localScale = Vector3.one;
        dataInst.transform.position = Vector3.zero;

        SkillListDataEntry listData = dataInst.GetComponent<SkillListDataEntry>();
        listData._scriptSkill = _scriptSkill;
        listData._skillStruct = _skillStruct;
        _listDataEntries.Add(listData);
    }

}
