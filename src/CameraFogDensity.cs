// The fog density a camera renders with, in place of the scene's while it renders.
using UnityEngine;

public class CameraFogDensity : MonoBehaviour
{
    public float fogDensity = 0.03f;
    float _sceneFogDensity;

    void OnPreRender()
    {
        // The scene's density is saved before this camera renders and restored after, so other
        // cameras keep it.
        _sceneFogDensity = RenderSettings.fogDensity;
        RenderSettings.fogDensity = fogDensity;
    }

    void OnPostRender()
    {
        RenderSettings.fogDensity = _sceneFogDensity;
    }
}
