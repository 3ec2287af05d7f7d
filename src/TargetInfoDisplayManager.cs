/*
 * Shows the name, level, defense and health bar, plus an element icon for creeps, of whatever
 * StatusEntity other code puts in _setStatusEntityTarget, refreshing every frame. The panel hides
 * and the target is cleared once the target is destroyed or unset, or when the local player is not
 * Active.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetInfoDisplayManager : MonoBehaviour
{
    public static TargetInfoDisplayManager _current { get; private set; }

    [Header("Target Info Display")]
    public StatusEntity _setStatusEntityTarget = null;

    [Space]
    [SerializeField] CanvasGroup _displayGroup = null;
    [SerializeField] CanvasGroup _targetElementIconGroup = null;

    [Space]
    [SerializeField] Text _targetNameField = null;
    [SerializeField] Text _targetDefenseCounter = null;
    [SerializeField] Image _targetHealthFill = null;
    [SerializeField] Image _targetElementIcon = null;

    private float _healthFillAmount;

    void Awake()
    {
        // A later instance overwrites _current, and the panel starts hidden until a target is set.
        _current = this;
        _displayGroup.alpha = 0;
    }

    void Update() => Handle_TargetInfoDisplay();

    void Handle_TargetInfoDisplay()
    {
        // With no local player, the panel is left as it was.
        if (Player._mainPlayer == false)
        {
            return;
        }

        if (_setStatusEntityTarget == false || Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active)
        {
            _setStatusEntityTarget = null;
            _displayGroup.alpha = 0;
        }

        else
        {
            _displayGroup.alpha = 1;

            // The _isPlayer and _isCreep references are tested as objects; if both are set, the
            // creep fields are written last and win.
            if (_setStatusEntityTarget._isPlayer)
            {
                Display_PlayerInfo(_setStatusEntityTarget._isPlayer);
            }

            if (_setStatusEntityTarget._isCreep)
            {
                Display_CreepInfo(_setStatusEntityTarget._isCreep);
            }
        }
    }

    void Display_PlayerInfo(Player _p)
    {
        PlayerStats _pStats = _p.GetComponent<PlayerStats>();

        _targetNameField.text = $"{_setStatusEntityTarget._isPlayer._nickname} (lv-{_pStats._currentLevel})";
        _targetDefenseCounter.text = $"{_pStats._statStruct._defense}";

        _targetElementIconGroup.alpha = 0;

        // The health fill is the raw ratio with no easing, so 30 of 120 gives 0.25.
        _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_pStats._statStruct._maxHealth;
        _targetHealthFill.fillAmount = _healthFillAmount;
    }

    void Display_CreepInfo(Creep _c)
    {
        _targetNameField.text = $"{_c._creepDisplayName} (lv-{_c._creepLevel})";
        _targetDefenseCounter.text = $"{_c._creepStatStruct._defense}";

        // A creep without its own element shows the icon of the default combat element from the
        // game's stat logic.
        if(_c._combatElement == null)
        {
            _targetElementIcon.sprite = GameManager._current._statLogics._defaultCombatElement._elementIcon;
        }

        else
        {
            _targetElementIcon.sprite = _c._combatElement._elementIcon;
        }

        _targetElementIconGroup.alpha = 1;

        _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_c._creepStatStruct._maxHealth;
        _targetHealthFill.fillAmount = _healthFillAmount;
    }
}
