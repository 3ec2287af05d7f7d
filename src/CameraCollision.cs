/*
 * Places this object along dollyDir from its parent, at a distance the player changes with the
 * scroll wheel, and pulls it in when Ground-layer geometry lies in between. Update reads the
 * scroll input, bounds maxDistance between -2 and 60, and linecasts. It then eases the local
 * position toward the chosen distance. The linecast result is stored in the shared hit field,
 * which Update reads straight after Handle_DetectGroundLayer fills it.
 */
using UnityEngine;

public class CameraCollision : MonoBehaviour
{
    public float minDistance = 1f;
    public float maxDistance = 4f;
    public float smooth = 10f;
    public float step = 0.9f;

    [SerializeField]
    private Vector3 dollyDir;
    public float loggedDistance;
    public float distance;

    private RaycastHit hit;

    private void Awake()
    {
        distance = transform.localPosition.magnitude;
    }

    private void Start()
    {
        // Start replaces any inspector value of maxDistance with 25.
        maxDistance = 25f;
    }

    public bool Handle_DetectGroundLayer()
    {
        LayerMask groundLayer = LayerMask.GetMask("Ground");
        Vector3 desiredCameraPos = transform.parent.TransformPoint(dollyDir * maxDistance);

        if(Physics.Linecast(transform.parent.position, desiredCameraPos, out hit, groundLayer, QueryTriggerInteraction.Ignore))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void Update()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        //Allow the player to zoom in and out from their character, using the scroll wheel on their mouse.
        Handle_CameraCollision_ScrollWheeling();

        if(maxDistance > 60)
        {
            maxDistance = 60;
        }

        if(maxDistance <= -2)
        {
            maxDistance = -2;
        }

        if (Handle_DetectGroundLayer())
        {
            // Example: a hit at 10 units with step 0.9 gives 9, kept between minDistance and
            // maxDistance, so the camera stops short of the ground.
            distance = Mathf.Clamp(hit.distance * step, minDistance, maxDistance);
        }
        else
        {
            distance = maxDistance;
        }
        transform.localPosition = Vector3.Lerp(transform.localPosition, dollyDir * distance, Time.deltaTime * smooth);
    }

    void Handle_CameraCollision_ScrollWheeling()
    {
        if (Player._mainPlayer._inUI)
        {
            return;
        }
        if (Player._mainPlayer._inChat)
        {
            return;
        }
        if (Player._mainPlayer._bufferingStatus)
        {
            return;
        }

        float _scroll = Input.GetAxis("Mouse ScrollWheel");

        if (_scroll != 0)
        {
            // A scroll value of 0.1 moves the limit by 3.55 units, and Update bounds it
            // afterwards.
            maxDistance += _scroll * 35.5f;
        }
    }
}
