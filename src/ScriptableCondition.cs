/*
 * A base asset for timed conditions and buffs that holds the shared name, timing, stacking,
 * refresh and UI settings. On application it decides whether the condition's name goes into the
 * target's synced list, while subclasses supply the start and end effects.
 */
using UnityEngine;

public abstract class ScriptableCondition : ScriptableObject
{
    [Header("Scriptable Condition")]
    public string _conditionName = "new condition / buff";
    [TextArea(5, 10)]
    public string _conditionDescription = "new description";
    [Tooltip("Repeat rate below or equal to 0 will not repeat this condition.")]
    public float _repeatRate = 0f;
    public float _duration = 1f;
    public bool _isPermanent = false;
    public bool _isStackable = false;
    public bool _isRefreshable = true;
    public bool _cancelOnHit = false;
    [Header("Effect")]
    public GameObject _conditionEffectPrefab = null;
    [Header("UI")]
    public Sprite _conditionIcon = null;
    public bool _displayConditionOnUI = true;

    public abstract void Init_ConditionEffect(StatusEntity _targetEntity);
    public abstract void End_ConditionEffect(StatusEntity _targetEntity);

    //Try to apply condition to target, if this particular condition name already exists, don't sync the name to _syncCondition array; allow refresh of existing condition or allow stacking.
    public void Apply_ConditionToEntity(StatusEntity _targetEntity)
    {
        if (_targetEntity._currentHealth <= 0) { return; }

        // A name that is already present means the condition is active. The server then adds
        // another entry only when the condition is stackable, and any side resets matching
        // entries' remaining time to _duration when it is refreshable. The method then returns
        // without the plain add below.
        for (int i = 0; i < _targetEntity._syncConditions.Count; i++)
        {
            if (_targetEntity._syncConditions[i] == _conditionName)
            {
                if (_targetEntity.isServer)
                {
                    if (_isStackable) { _targetEntity._syncConditions.Add(_conditionName); }
                }

                if (_isRefreshable)
                {
                    for (int j = 0; j < _targetEntity._appliedConditions.Count; j++)
                    {
                        // Matches by asset reference rather than by name, so a refresh only
                        // touches entries of this exact asset.
                        if (_targetEntity._appliedConditions[j]._scriptableCondition == this)
                        {
                            _targetEntity._appliedConditions[j]._currentDuration = _duration;
                        }
                    }
                }

                return;
            }
        }

        if (_targetEntity.isServer) { _targetEntity._syncConditions.Add(_conditionName); }
    }
}
