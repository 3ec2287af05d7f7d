/*
 * A condition asset that changes a player's movement. Start passes the speed change to PlayerMove
 * on the server and the animation multiplier to PlayerVisual on every side, and end passes both
 * values negated, so start and end calls must pair up. Non-player targets are left unchanged, and
 * these methods do not read the gravity fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "movementCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Movement Condition", order = 1)]
public class ScriptableMovementCondition : ScriptableCondition
{
    [Header("Movement Condition")]
    public float _changeMoveSpeed;
    public float _changeGravityMultiplier;
    public bool _freezeGravity = false;
    public float _movAnimSpeedMultiplier = 0.45f;

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        if (_targetEntity._currentHealth <= 0) { return; }

        //Apply movement speed changes
        if (_targetEntity._isPlayer)
        {
            PlayerMove _playerMove = _targetEntity.GetComponent<PlayerMove>();
            PlayerVisual _playerVisual = _targetEntity.GetComponent<PlayerVisual>();
            _playerVisual.Change_MovAnimSpeed(_movAnimSpeedMultiplier);
            if (_playerMove.isServer) { _playerMove.Change_MoveSpeed(_changeMoveSpeed); }
        }
    }

    /// <summary>
    /// Unlike start, end has no health check, so the negated values are applied even to a dead
    /// target.
    /// </summary>
    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        if (_targetEntity._isPlayer)
        {
            PlayerMove _playerMove = _targetEntity.GetComponent<PlayerMove>();
            PlayerVisual _playerVisual = _targetEntity.GetComponent<PlayerVisual>();
            _playerVisual.Change_MovAnimSpeed(-_movAnimSpeedMultiplier);
            if (_playerMove.isServer) { _playerMove.Change_MoveSpeed(-_changeMoveSpeed); }
        }
    }

    /// <summary>
    /// Rebuilds the description in the editor from the speed change alone. A change of zero gives
    /// an empty description, and the number keeps its sign, so -20 reads "Decreases Movement Speed
    /// By -20%."
    /// </summary>
    void OnValidate()
    {
        string _descriptionString = "";
        if (_changeMoveSpeed < 0f)
        {
            _descriptionString = string.Format("Decreases Movement Speed By {0}%.", _changeMoveSpeed);
        }

        if (_changeMoveSpeed > 0f)
        {
            _descriptionString = string.Format("Increases Movement Speed By {0}%.", _changeMoveSpeed);
        }

        _conditionDescription = _descriptionString;
    }
}
