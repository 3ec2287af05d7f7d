// The shader effects of a model's renders (glow tint that fades back, color adjust) and its scale lerp to the visual scale.
using System.Collections.Generic;
using UnityEngine;

public class RenderModify : MonoBehaviour
{
    /// <summary>
    /// Shader property IDs are looked up once and shared by all instances.
    /// </summary>
    static readonly int _HUE = Shader.PropertyToID("_Hue");
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    public GameObject _objModel = null;
    public SkinnedMeshRenderer[] _skinnedObjRenders = new SkinnedMeshRenderer[0];
    public List<MeshRenderer> _dynamicObjRenders = new List<MeshRenderer>();

    /// <summary>
    /// While this is true, Update keeps easing the model's scale toward _setVisualScale. Nothing
    /// here turns it off.
    /// </summary>
    public bool _RefreshScale = false;
    public float _setVisualScale = 1f;

    /// <summary>
    /// While this is true, Update fades _currentTint toward clear on every material.
    /// </summary>
    bool _refreshShader = false;
    Color _currentTint = Color.clear;

    void Update()
    {
        if (_RefreshScale && _objModel)
            _objModel.transform.localScale = Vector3.Lerp(_objModel.transform.localScale, Vector3.one * _setVisualScale, 8.5f * Time.deltaTime);

        if (_refreshShader)
        {
            // At 60 fps each frame removes about 10.8% of the tint. A full-alpha tint falls below
            // 0.01 after about 41 frames, roughly 0.68 s.
            _currentTint = Color.Lerp(_currentTint, Color.clear, 6.5f * Time.deltaTime);
            foreach (Material _mat in Get_Materials()) _mat.SetColor(_TINT, _currentTint);
            // The fade stops at this small alpha, not at exactly clear.
            if (_currentTint.a <= 0.01f) _refreshShader = false;
        }
    }

    /// <summary>
    /// Includes inactive children and replaces both lists.
    /// </summary>
    public void FindRenders()
    {
        _skinnedObjRenders = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _dynamicObjRenders = new List<MeshRenderer>(GetComponentsInChildren<MeshRenderer>(true));
    }

    public void GlowTintShader(Color _color)
    {
        // Stops any running fade, so the new tint holds until Enable_RefreshShader is called.
        _refreshShader = false;
        _currentTint = _color;
        foreach (Material _mat in Get_Materials()) _mat.SetColor(_TINT, _color);
    }

    public void Enable_RefreshShader() => _refreshShader = true;

    public void Enable_RefreshScale()
    {
        _RefreshScale = true;
        // Starting the scale lerp also starts the tint fade.
        _refreshShader = true;
    }

    public void Apply_ColorAdjustShaderParams(float _hue, float _saturation, float _brightness, float _contrast)
    {
        foreach (Material _mat in Get_Materials())
        {
            _mat.SetFloat(_HUE, _hue);
            _mat.SetFloat(_SATURATION, _saturation);
            _mat.SetFloat(_BRIGHTNESS, _brightness);
            _mat.SetFloat(_CONTRAST, _contrast);
        }
    }

    /// <summary>
    /// Yields lazily and skips renderers that are null or destroyed. Reading Renderer.materials
    /// gives each renderer its own material instances, so the changes stay on this model.
    /// </summary>
    IEnumerable<Material> Get_Materials()
    {
        foreach (SkinnedMeshRenderer _render in _skinnedObjRenders)
            if (_render) foreach (Material _mat in _render.materials) yield return _mat;

        foreach (MeshRenderer _render in _dynamicObjRenders)
            if (_render) foreach (Material _mat in _render.materials) yield return _mat;
    }
}
