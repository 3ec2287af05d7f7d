/*
 * Each late frame, this object is turned to match a camera, either copying its full rotation or
 * only its horizontal heading. When no camera is set and findMainCamera is on, it takes the main
 * camera from CameraFunction._current, and it does nothing until one exists.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    [SerializeField] private Camera m_Camera;
    [SerializeField] private bool findMainCamera;
    [SerializeField] private bool ignoreY;

    private void LateUpdate()
    {
        if (!m_Camera)
            if (findMainCamera)
                if (CameraFunction._current)
                    m_Camera = CameraFunction._current._mainCamera;

        if (ignoreY)
        {
            if (m_Camera == null)
            {
                return;
            }
            var forward = m_Camera.transform.forward;
            // Zeroing y keeps the object upright, so it turns only around the vertical axis.
            forward.y = 0;
            transform.rotation = Quaternion.LookRotation(forward);
        }
        else
        {
            if (m_Camera == null)
            {
                return;
            }
            // Looking at a point one unit along the camera's forward, with the camera's up, copies
            // the camera's rotation onto this object.
            var targetPosition = transform.position + m_Camera.transform.rotation * Vector3.forward;
            transform.LookAt(targetPosition, m_Camera.transform.rotation * Vector3.up);
        }
    }
}
