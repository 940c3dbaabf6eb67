/*
 * Plays a clip through SoundManager once, on the first collision that happens at least one second
 * after the component is enabled.
 */
using UnityEngine;
#pragma warning disable 1591

public class CollisionSoundPlayer : MonoBehaviour
{
    [SerializeField]
    private float delay = default;
    [SerializeField]
    private AudioClip clip = default;
    private float enableDelay = 1.0f;
    private float enableTime;
    /// <summary>
    /// Never reset, including by OnEnable, so the sound plays at most once per component instance.
    /// </summary>
    private bool isPlayed;

    private void OnEnable()
    {
        this.enableTime = Time.time + this.enableDelay;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (Time.time < this.enableTime)
        {
            return;
        }
        if (this.isPlayed)
        {
            return;
        }
        this.isPlayed = true;
        // delay is passed through to SoundManager unchanged.
        SoundManager.Instance.PlayOneShot(this.clip, this.delay);
    }
}
