/*
 * Serializable hue, saturation, brightness and contrast values, each bounded by an Inspector
 * range.
 */
using UnityEngine;

[System.Serializable]
public class ColorAdjustShader_Profile
{
    [Range(-360, 360)] public float _hue;
    [Range(0, 2)] public float _saturation;
    [Range(-1f, 1f)] public float _brightness;
    [Range(0, 2)] public float _contrast;
}
