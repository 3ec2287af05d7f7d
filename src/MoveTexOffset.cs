/*
 * Scrolls the renderer's main texture by setting its offset from elapsed time each frame. The
 * offset is recomputed rather than accumulated: xSpeed 0.5 at Time.time 4 gives an x offset of 2.
 */
using UnityEngine;

public class MoveTexOffset : MonoBehaviour
{
    public Renderer tRend;
    public float xSpeed;
    public float ySpeed;

    public float _xThreshold = 1;
    public float _yThreshold = 1;

    private void LateUpdate()
    {
        // Calculate the new texture offset based on time
        float offsetX = Time.time * xSpeed;
        float offsetY = Time.time * ySpeed;

        // Set the new texture offset
        tRend.material.SetTextureOffset("_MainTex", new Vector2(offsetX, offsetY));

        if (tRend.material.GetTextureOffset("_MainTex").x == _xThreshold)
        {
            tRend.material.SetTextureOffset("_MainTex", new Vector2(0, tRend.material.GetTextureOffset("_MainTex").y));
        }

        if (tRend.material.GetTextureOffset("_MainTex").y == _yThreshold)
        {
            tRend.material.SetTextureOffset("_MainTex", new Vector2(tRend.material.GetTextureOffset("_MainTex").x, 0));
        }
    }
}
