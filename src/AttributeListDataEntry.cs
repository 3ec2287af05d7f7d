/*
 * One row of the attribute-distribution list. Every frame it either mirrors the player's stored
 * value for attribute _dataID or, once points are being placed, shows a pending held value. The
 * add and remove buttons call the two Init_ methods, which move points between this row and the
 * stats cell's _phantomAtbPoints pool and ask the stats cell to recompute its projection. The
 * stats cell later reads _heldAttributeValue and _pointsPutIn when applying or cancelling.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttributeListDataEntry : ListDataEntry
{
    GameManager _gm;
    PlayerStats _pStats;

    [Header("Stats Cell ListData")]
    [SerializeField] private Image _attributeIcon = null;
    [SerializeField] private Text _attributeValueText = null;
    public Animator _attributeAnimator = null;
    public Button _attributeButton_singlePoint = null;
    public Button _attributeButton_removePoint = null;

    /// <summary>
    /// True while this row holds uncommitted points; the stats cell reads it to decide whether
    /// distribution is in progress, and clears it on apply or cancel.
    /// </summary>
    public bool _isApplyingAttributePoints = false;
    public int _heldAttributeValue = 0;
    public int _pointsPutIn = 0;

    void Update()
    {
        Handle_AttributeData();
    }

    void Handle_AttributeData()
    {
        if (GameManager._current == false) { return; }
        if (Player._mainPlayer == false) { return; }

        if (_pStats == null)
        {
            _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        }

        if (_pStats._playerAttributes[_dataID]._attributeName == string.Empty) { return; }
        _gm = GameManager._current;

        // Apply initial data
        _dataNameText.text = _gm._statLogics._statAttributes[_dataID]._attributeName;
        _attributeIcon.sprite = _gm._statLogics._statAttributes[_dataID]._attributeIcon;

        // Idle mode resyncs the held value from the player's stats every frame, which also drops a
        // held value left over from a cancelled distribution.
        if (_isApplyingAttributePoints == false)
        {
            _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints >= 1;
            _attributeButton_removePoint.interactable = false;
            _attributeValueText.text = string.Format("{0}", _pStats._playerAttributes[_dataID]._attributeValue);
            _heldAttributeValue = _pStats._playerAttributes[_dataID]._attributeValue;
            _attributeValueText.color = Color.white;

            _pointsPutIn = 0;
        }
        else
        {
            _attributeValueText.text = string.Format("{0}", _heldAttributeValue);
            if (_pointsPutIn > 0)
            {
                _attributeValueText.color = Color.green;
            }
            _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints > 0;
            _attributeButton_removePoint.interactable = _pointsPutIn > 0;
        }
    }

    public void Init_ApplyAttributePoint()
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        // This gate uses the player's real unspent points, while the button's interactable state
        // uses the phantom pool. E.g. stored value 5 and phantom 3 give a held value of 6,
        // _pointsPutIn 1 and phantom 2.
        if (pStats._currentAttributePoints <= 0) { return; }

        _isApplyingAttributePoints = true;
        _heldAttributeValue++;
        _pointsPutIn++;
        TabMenu._current._statsCell._phantomAtbPoints--;
        TabMenu._current._statsCell.Project_PhantomAttributeStats();
    }

    public void Init_RemoveAttributePoint()
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        if (_isApplyingAttributePoints == false) { return; }
        if (pStats._currentAttributePoints <= 0) { return; }

        // Removing the last placed point returns the row to idle, so the next Update shows the
        // stored value again.
        if (_pointsPutIn <= 0) { _isApplyingAttributePoints = false; }
        else
        {
            _heldAttributeValue--;
            _pointsPutIn--;
            TabMenu._current._statsCell._phantomAtbPoints++;
            TabMenu._current._statsCell.Project_PhantomAttributeStats();

            if (_pointsPutIn == 0)
            {
                _isApplyingAttributePoints = false;
            }
        }
    }
}
