/*
 * Holds per-map visual settings as serializable data edited inline in the inspector: day colours,
 * a weather particle system and its chance, day/night cycle colours and rotation, and fog. It has
 * no behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class MapInstanceVisuals
{
    public Color _skySolidColor = Color.white;
    public Color _ambientColor = Color.white;
    public Color _directionalLightColor = Color.white;

    [Header("Weather Conditions")]
    public ParticleSystem _weatherParticleSystem = null;
    /// <summary>
    /// Range only limits the inspector slider; code can still set any value.
    /// </summary>
    [Range(0, 100)] public int _chanceForWeather = 0;
    public float _weatherIntervalBuffer = 250.89f;

    [Header("Day/Night Cycle Conditions")]
    public float _dayNightCycleIntervalBuffer = 285.9f;
    public float _dayNightCycleTransitionSmoothing = 0.1f;
    public Color _directionalLightNightColor = Color.black;
    public Color _skySolidNightColor = Color.black;
    public Color _ambientNightColor = Color.black;
    public Vector3 _directionalLightNightRotation = Vector3.zero;
    public bool _allowDayNightCycle = false;

    [Header("Fog")]
    public FogMode _fogMode = FogMode.ExponentialSquared;
    public float _skybox_fogDensity = 0.03f;
    public float _mainCam_fogDensity = 0.03f;
    public bool _enableFog = true;
}
