/*
 * Puts its GameObject on the "Water" layer when groundMaterial is Water, and on "Ground"
 * otherwise, once in Awake.
 */
using UnityEngine;

public class GroundType : MonoBehaviour
{
    public GroundMaterial groundMaterial = GroundMaterial.Basic;
    public bool _canLedgeClimb = false;
    public bool _noForwardForceOnLedgeJump = false;

    private void Awake()
    {
        if (groundMaterial == GroundMaterial.Water)
        {
            this.gameObject.layer = LayerMask.NameToLayer("Water");
        }
        else this.gameObject.layer = LayerMask.NameToLayer("Ground");
    }
}
