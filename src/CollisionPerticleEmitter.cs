/*
 * Spawns a particle prefab at the first contact point of a collision, ignoring collisions during
 * the first second after the component is enabled.
 */
using UnityEngine;
#pragma warning disable 1591

public class CollisionPerticleEmitter : MonoBehaviour
{
    [SerializeField]
    private GameObject particlePf = default;
    private float ignoreTime = 1.0f;
    private float enableTime;
    private GameObject aliveParticle;

    private void OnEnable()
    {
        // Re-enabling restarts the one-second quiet window; for example, enabling at t=10 means
        // hits before t=11 spawn nothing.
        this.enableTime = Time.time + this.ignoreTime;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (Time.time < this.enableTime)
        {
            return;
        }
        // Uses the prefab's own rotation, not the contact normal, and every qualifying collision
        // spawns a new instance.
        this.aliveParticle = Instantiate(
            this.particlePf,
            collision.contacts[0].point,
            this.particlePf.transform.rotation
        );
    }
}
