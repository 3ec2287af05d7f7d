using UnityEngine;

public class SinRot : MonoBehaviour
{
    public Vector3 offset;
    public RectTransform pos;
    public float radius = 10f;
    public float speed = 1f;
    public bool offsetIsCenter = true;

    // Start is called before the first frame update
    void Start()
    {
        // The circle is centred on the starting position.
        if (offsetIsCenter)
            offset = pos.anchoredPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // One full circle every 2π/speed seconds; z stays at offset.z.
        pos.anchoredPosition = new Vector3( radius * Mathf.Cos(Time.time * speed) + offset.x, radius * Mathf.Sin(Time.time * speed) + offset.y, offset.z);
    }
}
