/*
 * Draws one status-condition cell and refreshes it every frame from its ConditionData. The icon is
 * shown only when the condition's scriptable asset has one, and a rounded countdown is shown only
 * for conditions that are not permanent.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConditionListDataEntry : MonoBehaviour
{
    [Header("Condition Cell ListData")]
    public ConditionData _conditionData;

    [SerializeField] Image _conditionIcon = null;
    [SerializeField] Text _conditionDurationCounter = null;

    // Update Methods

    void Update() => Handle_ConditionData();

    void Handle_ConditionData()
    {
        // Without a scriptable condition, the icon and counter keep whatever they last showed.
        if (!_conditionData._scriptableCondition)
            return;

        _conditionIcon.enabled = _conditionData._scriptableCondition._conditionIcon ? true : false;

        // Condition Icon

        if (_conditionData._scriptableCondition._conditionIcon)
        {
            _conditionIcon.sprite = _conditionData._scriptableCondition._conditionIcon;
        }

        // Handle Condition Counters

        if (_conditionData._scriptableCondition._isPermanent)
        {
            _conditionDurationCounter.enabled = false;
        }

        else
        {
            _conditionDurationCounter.enabled = true;
            // Mathf.RoundToInt rounds halves to even, so 2.5 seconds shows as 2 and 3.5 shows as
            // 4.
            int setDurationTime = Mathf.RoundToInt(_conditionData._currentDuration);
            _conditionDurationCounter.text = string.Format("{0}", setDurationTime);
        }
    }
}
