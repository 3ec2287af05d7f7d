// Spins its transform by the set rotation values (degrees a second).
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    [SerializeField] Vector3 _rotationValues = Vector3.zero;

    void Update()
    {
        // Scaling by deltaTime keeps the spin in degrees per second at any frame rate.
        transform.Rotate(_rotationValues * Time.deltaTime);
    }

    public void Alter_RotationValues(Vector3 _values)
    {
        _rotationValues = _values;
    }
}
