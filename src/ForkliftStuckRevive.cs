/*
 * Moves the vehicle to a nearby spot chosen from four horizontal probes. From a point one unit
 * above the body, rays are cast along +X, −X, +Z and −Z for up to distance. Each ray gives a
 * candidate, either the hit point or the point at full length, and the candidate farthest from the
 * vehicle's position wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForkliftStuckRevive : MonoBehaviour
{
    [SerializeField] private float distance = 1f;
    [SerializeField] private LayerMask layerMask;
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    public void Revive()
    {
        List<Vector3> candidatePositions = new List<Vector3>();

        for (int i = 0; i < 4; i++)
        {
            Vector3 castPos = transform.position + Vector3.up * 1f;
            Ray ray = new Ray();
            if (i == 0) ray = new Ray(castPos, Vector3.right);
            if (i == 1) ray = new Ray(castPos, -Vector3.right);
            if (i == 2) ray = new Ray(castPos, Vector3.forward);
            if (i == 3) ray = new Ray(castPos, -Vector3.forward);

            RaycastHit rh;

            if (Physics.Raycast(ray, out rh, distance, layerMask))
            {
                castPos = rh.point;
            }
            else
            {
                // With distance 1 and no hit, the candidate is one unit up and one unit out, about
                // 1.41 from the body's position.
                castPos += ray.direction * distance;
            }

            candidatePositions.Add(castPos);
        }

        float maxDistance = 0f;
        int safestCandidateIndex = 0;
        for (int i = 0; i < candidatePositions.Count; i++)
        {
            float candidateDistance = (transform.position - candidatePositions[i]).magnitude;
            // Strict greater-than keeps the earliest direction on ties, so +X wins when no ray
            // hits anything.
            if (candidateDistance > maxDistance)
            {
                maxDistance = candidateDistance;
                safestCandidateIndex = i;
            }
        }

        // MovePosition changes only the position; rotation and velocity are left as they are.
        rb.MovePosition(candidatePositions[safestCandidateIndex]);
    }
}
