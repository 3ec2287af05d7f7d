/*
 * Each time it is enabled, it resets the object to originScale, and optionally its material tint
 * to originColor. Every frame after that it eases both toward setScale and setColor.
 */
using UnityEngine;

public class LerpScale : MonoBehaviour
{
    [SerializeField] private float lerpSpeed = 12.5f;
    public Vector3 setScale = Vector3.one;
    [SerializeField] private Vector3 originScale = new Vector3(1, 1, 1);
    [Space][SerializeField] private bool lerpMaterial = false;
    [SerializeField] private float materialLerpSpeed = 12.5f;
    [SerializeField] private Color setColor = Color.clear;
    [SerializeField] private Color originColor;
    private Material mat;

    private void OnEnable()
    {
        transform.localScale = originScale;
        if (lerpMaterial)
        {
            // Renderer.material gives this renderer its own material instance, so tinting it does
            // not affect other objects.
            mat = GetComponent<MeshRenderer>().material;
            mat.SetColor("_TintColor", originColor);
        }
    }

    private void Update()
    {
        // Each frame closes a fixed fraction of the remaining gap. With lerpSpeed 12.5 at 60 fps,
        // t is about 0.21, so roughly a fifth. Lerp clamps t at 1, so at low frame rates the scale
        // snaps straight to the target.
        transform.localScale = Vector3.Lerp(transform.localScale, setScale, lerpSpeed * Time.deltaTime);
        if (lerpMaterial) mat.SetColor("_TintColor", Color.Lerp(mat.GetColor("_TintColor"), setColor, materialLerpSpeed * Time.deltaTime));
    }
}
