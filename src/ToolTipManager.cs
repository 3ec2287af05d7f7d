/*
 * Holds a single shared ToolTipManager and routes data to four tooltip panels. The Apply_ methods
 * only store the skill, item or equipment on the matching panel, whose own Update then renders it.
 * On each frame with the cursor locked, all four panels' CanvasGroup alpha is set to 0.
 */
using UnityEngine;


public class ToolTipManager : MonoBehaviour
{
    public static ToolTipManager _current { get; private set; }

    [Header("Tooltip Management")]
    public TooltipElement _genericToolTip = null;    
    public SkillToolTip _skillToolTip = null;
    public ItemToolTip _itemToolTip = null;
    public EquipToolTip _equipToolTip = null;


    private void Awake()
    {
        // The first instance becomes _current; any later one destroys its object, so only one
        // manager answers.
        if(_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if(Cursor.lockState == CursorLockMode.Locked)
        {
            _genericToolTip.GetComponent<CanvasGroup>().alpha = 0;
            _skillToolTip.GetComponent<CanvasGroup>().alpha = 0;
            _itemToolTip.GetComponent<CanvasGroup>().alpha = 0;
            _equipToolTip.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    public void Disable_AllTooltips()
    {
        _genericToolTip.Disable_ToolTip();
        _skillToolTip.Disable_ToolTip();
        _itemToolTip.Disable_ToolTip();
        _equipToolTip.Disable_ToolTip();
    }


    public void Apply_GenericToolTip(string _message)
    {
        _genericToolTip._toolTipDescription.text = _message;
    }

    /// <summary>
    /// Setting a non-null skill here stops SkillToolTip from disabling itself on its next Update.
    /// </summary>
    public void Apply_SkillDataToolTip(ScriptableSkill _scriptSkill, SkillStruct _skillStruct)
    {
        _skillToolTip._scriptSkill = _scriptSkill;
        _skillToolTip._skillStruct = _skillStruct;
    }

    public void Apply_ItemDataToolTip(ScriptableItem _scriptItem)
    {
        _itemToolTip._scriptItem = _scriptItem;
    }

    public void Apply_EquipDataToolTip(ScriptableEquipment _scriptEquip)
    {
        _equipToolTip._scriptEquip = _scriptEquip;
    }
}
