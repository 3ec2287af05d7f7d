/*
 * A condition asset holding a replacement model and a color profile whose defaults are hue 0,
 * saturation 1, brightness 0 and contrast 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "polymorphCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Polymorph Condition", order = 2)]
public class ScriptablePolymorphCondition : ScriptableCondition
{
    [Header("Polymorph Condition")]
    public GameObject _polymorphModel = null;
    /// <summary>
    /// The object initializer gives each new asset these starting values.
    /// </summary>
    public ColorAdjustShader_Profile _polymorphModelColor = new ColorAdjustShader_Profile
    {
        _hue = 0,
        _saturation = 1,
        _brightness = 0,
        _contrast = 1
    };

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        if (!_targetEntity.isServer || _targetEntity._currentHealth <= 0) { return; }

    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        if (!_targetEntity.isServer || _targetEntity._currentHealth <= 0) { return; }

    }


}
