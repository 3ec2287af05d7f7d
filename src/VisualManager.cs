/*
 * Switches texture filtering at runtime: F5 applies bilinear and F6 applies point filtering to the
 * main textures of loaded materials using four named shaders.
 */
using UnityEngine;
using System.Linq;

public class VisualManager : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
            Apply_FilteringMode(FilterMode.Bilinear);

        if (Input.GetKeyDown(KeyCode.F6))
            Apply_FilteringMode(FilterMode.Point);
        
    }

    /// <summary>
    /// Each pass finds every loaded Material with Resources.FindObjectsOfTypeAll, keeps those whose
    /// shader name matches and that have a main texture, and changes that texture. A texture shared
    /// by several materials is simply set again with the same values.
    /// </summary>
    private void Apply_FilteringMode(FilterMode _filterMode)
    {
        /* MATERIALS */
        var materials = Resources.FindObjectsOfTypeAll(typeof(Material)).ToList().Select(material => (Material) material)
            .Where(material =>
                material.shader.name == "Unlit/ColorAdjust" && material.mainTexture != null).Select(material => material.mainTexture);
        foreach (var tex in materials)
        {
            // Anisotropic level is set to 16 in both modes, so only filterMode differs between F5
            // and F6.
            tex.anisoLevel = 16;
            tex.filterMode = _filterMode;
        }
        var diffuse_materials = Resources.FindObjectsOfTypeAll(typeof(Material)).ToList().Select(material => (Material) material)
            .Where(material =>
                material.shader.name == "Diffuse/ColorAdjust" && material.mainTexture != null).Select(material => material.mainTexture);
        foreach (var tex in diffuse_materials)
        {
            tex.anisoLevel = 16;
            tex.filterMode = _filterMode;
        }
        var ui_materials = Resources.FindObjectsOfTypeAll<Material>().ToList()
            .Where(material =>
                material.shader.name == "Unlit/ColorAdjust_Cutout" && material.mainTexture != null).Select(material => material.mainTexture);
        foreach (var tex in ui_materials)
        {
            tex.anisoLevel = 16;
            tex.filterMode = _filterMode;
        }
        
        var fx_materials = Resources.FindObjectsOfTypeAll<Material>().ToList()
            .Where(material =>
                material.shader.name == "Unlit/Transparent Cutout" && material.mainTexture != null).Select(material => material.mainTexture);
        foreach (var tex in fx_materials)
        {
            tex.anisoLevel = 16;
            tex.filterMode = _filterMode;
        }
    }
}
