/*
 * Sends the player back to start position 0 when a collider tagged Player that also carries a
 * PlayerManager enters this trigger. Before the move, velocity is zeroed on every Rigidbody under
 * it.
 */
using System.Collections;
using UnityEngine;

public class HellHole : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Other:" + other.name, other.gameObject);
        if (other.CompareTag("Player"))
        {
            // The tag alone is not enough: a tagged collider without a PlayerManager on its own
            // object is ignored.
            if (other.GetComponent<PlayerManager>() == null) return;
            StartCoroutine(ReturnToPosRoutine(other.gameObject));
        }
    }

    private IEnumerator ReturnToPosRoutine(GameObject other)
    {
        foreach (Rigidbody rb in other.GetComponentsInChildren<Rigidbody>())
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        yield return null;

        Transform startPos = SingletonMonoBehaviour<StartPosManager>.Instance.GetStartPos(0);
        other.transform.SetPositionAndRotation(startPos.position, startPos.rotation);
    }
}
