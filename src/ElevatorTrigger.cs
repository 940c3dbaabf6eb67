/*
 * Starts the parent ElevatorPlatform's ride when a collider tagged Player enters.
 */
using UnityEngine;

public class ElevatorTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) { return; }
        transform.parent.GetComponent<ElevatorPlatform>().MoveUp();
    }
}
