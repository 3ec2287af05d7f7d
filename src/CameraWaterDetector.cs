/*
 * Keeps a trigger object 1.25 units above the main camera and switches the camera's underwater
 * look and sound while that object overlaps a Water-layer collider. While the local player is
 * buffering, the object is parented to the player and the trigger callbacks return early, so no
 * effect changes then. Staying in water turns on the WaterCamera effect and the low-pass filter
 * and sets the child audio volume to 0.65. Leaving water turns them off and sets the volume to 0.
 */
using UnityEngine;

public class CameraWaterDetector : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        Handle_CameraWaterDetector();
    }

    void Handle_CameraWaterDetector()
    {
        if (CameraFunction._current == null) return;
        if (Player._mainPlayer == null) return;

        if (Player._mainPlayer._bufferingStatus)
        {
            transform.SetParent(Player._mainPlayer.transform);
        }
        else
        {
            transform.SetParent(null);
        }

        Vector3 _pos = CameraFunction._current._mainCamera.transform.position;
        // Only y differs from the camera's position, raised by 1.25 units.
        _pos.y = CameraFunction._current._mainCamera.transform.position.y + 1.25f;
        transform.position = _pos;
    }

    void OnTriggerStay(Collider other)
    {
        if (CameraFunction._current == null) return;
        if (Player._mainPlayer == null) return;
        if (Player._mainPlayer._bufferingStatus) return;

        GameObject camera = CameraFunction._current._mainCamera.gameObject;

        if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            camera.GetComponent<WaterCamera>().effectActive = true;
            camera.GetComponent<AudioLowPassFilter>().enabled = true;
            // OnTriggerStay repeats these settings while the overlap lasts, so they are applied
            // again once buffering ends inside water.
            camera.GetComponentInChildren<AudioSource>().volume = 0.65f;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (CameraFunction._current == null) return;
        if (Player._mainPlayer == null) return;
        if (Player._mainPlayer._bufferingStatus) return;

        GameObject camera = CameraFunction._current._mainCamera.gameObject;

        if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            camera.GetComponent<WaterCamera>().effectActive = false;
            camera.GetComponent<AudioLowPassFilter>().enabled = false;
            camera.GetComponentInChildren<AudioSource>().volume = 0f;
        }
    }
}
