// A condition applied to a StatusEntity: its asset, the time left, the repeat timer and its effect object.
using UnityEngine;

/// <summary>
/// Serializable so condition entries can be shown and saved by Unity.
/// </summary>
[System.Serializable]
public class ConditionData
{
    public ScriptableCondition _scriptableCondition;
    public float _currentDuration;
    public float _currentRepeatRate;
    public GameObject _conditionEffectObject;
}
