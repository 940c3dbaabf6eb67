/*
 * Overrides the Rigidbody's centre of mass with an inspector offset at start, and draws a red
 * sphere there when the object is selected in the editor.
 */
using UnityEngine;
#pragma warning disable 1591

public class CenterOfMassSetting : MonoBehaviour
{
    [SerializeField]
    private Vector3 centerPos = default;
    private Rigidbody rb;

    // Start is called before the first frame update
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        // centerOfMass is measured in the Rigidbody's local space.
        rb.centerOfMass = this.centerPos;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position + this.centerPos, 0.2f);
    }
}
