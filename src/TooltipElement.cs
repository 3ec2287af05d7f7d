/*
 * Base tooltip: each frame it moves itself to the mouse position plus a configurable offset. It
 * shows or hides by toggling a MenuElement's isEnabled flag. Subclasses extend Update and
 * Disable_ToolTip.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipElement : MonoBehaviour
{
    [Header("Tooltip Element")]
    [SerializeField] private MenuElement _toolTipMenuElement = null;

    public Text _toolTipName = null;
    public Text _toolTipSubName = null;
    public Text _toolTipDescription = null;
    public Image _toolTipIcon = null;
    /// <summary>
    /// Offset added to the cursor position each frame; changed through Set_TooltipAnchorPos.
    /// </summary>
    [SerializeField] private Vector3 _toolTipAnchorCursor = Vector3.zero;
   
    public void Enable_ToolTip()
    {
        _toolTipMenuElement.isEnabled = true;
    }

    public virtual void Disable_ToolTip()
    {
        _toolTipMenuElement.isEnabled = false;
    }

    public virtual void Update()
    {
        Vector3 _anchor = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + _toolTipAnchorCursor;
        transform.position = _anchor;
    }

    public void Set_TooltipAnchorPos(Vector3 _newPos)
    {
        _toolTipAnchorCursor = _newPos;
    }
}
