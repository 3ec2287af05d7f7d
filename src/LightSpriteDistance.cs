/*
 * Sizes and fades a flare sprite by its distance from the main camera each frame.
 */
using UnityEngine;

public class LightSpriteDistance : MonoBehaviour
{
    [SerializeField] private Transform _m_Camera = null;
    [SerializeField] private bool findMainCamera = true;

    [SerializeField] private Transform _flareSpriteTransform = null;
    [SerializeField] private SpriteRenderer _flareSpriteRenderer = null;

    [SerializeField] private float _minScale = 6.5f;
    [SerializeField] private float _maxScale = 25.5f;
    [SerializeField] private float _solidDistance = 15f;
    [SerializeField] private float _solidDistModifier = 2.5f;

    void LateUpdate()
    {
        if (!_m_Camera) 
        { 
            // The else binds to the inner if, so it returns when no CameraFunction exists; with
            // findMainCamera off, the next check returns.
            if(findMainCamera) if(CameraFunction._current) _m_Camera = CameraFunction._current._mainCamera.transform; 
            else return; 
        }
        if (!_m_Camera) return;

        float distance = Vector3.Distance(_m_Camera.position, transform.position);
        // The clamped distance is the scale: 3 becomes 6.5, 40 becomes 25.5.
        distance = Mathf.Clamp(distance, _minScale, _maxScale);

        float distSolid = Vector3.Distance(_m_Camera.position, transform.position);
        if(distSolid < _solidDistance)
        {
            distSolid = _solidDistance;
        }

        _flareSpriteTransform.localScale = Vector3.one * distance;
        // At 30 units alpha is 15 / 30 × 2.5 = 1.25; at 75 it is 0.5.
        _flareSpriteRenderer.color = new Color(_flareSpriteRenderer.color.r, _flareSpriteRenderer.color.g, _flareSpriteRenderer.color.b, _solidDistance / distSolid * _solidDistModifier);
    }
}
