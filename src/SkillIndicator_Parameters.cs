/*
 * Inline serializable settings for a skill's ground indicator, shown in the Inspector of whatever
 * holds it: what to draw, a layer mask, confirm and deny colors, and options for distance from the
 * player and angle clamping or snapping.
 */
using UnityEngine;

[System.Serializable]
public class SkillIndicator_Parameters
{
    [Header("Display")]
    public Texture      _indicatorTexture;
    public Mesh         _indicatorMesh;
    [Header("Logic")]
    public LayerMask    layerMask;
    public Color        _confirmColor = Color.cyan;
    public Color        _denyColor    = Color.red;

    [Header("Distance Calculation")]
    public bool         _measureDistanceFromPlayer  = true;
    public float        _distanceToDeny             = 20.5f;
    public Vector3      _clampAngleAxis             = Vector3.zero;
    public bool         _snapAngle                  = true;
}
