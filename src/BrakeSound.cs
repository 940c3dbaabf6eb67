/*
 * Plays a brake sound while one watched wheel brakes hard on the ground and the car is moving, and
 * fades it out otherwise. Each Update records the wheel's brake torque and last ground collider,
 * then checks grounding, the torque threshold and speed in that order. Any failed check starts a
 * single 0.2 second fade. The surface last touched picks between a terrain clip and the default
 * clip. Update and the fade coroutine share the AudioSource volume, and fadeoutSoundRoutine keeps
 * two fades from running at once.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable 1591

public class BrakeSound : MonoBehaviour
{
    [Header("Status")]
    [SerializeField]
    private float brakeTorque;
    [SerializeField]
    private Collider wheelLastHitCol = default;
    [Header("Settings")]
    [SerializeField]
    private float brakeTorqueThreshold = 500;
    [Header("Components")]
    [SerializeField]
    private WheelCollider checkWheelCollider = default;
    [SerializeField]
    private AudioSource audioSource = default;
    [SerializeField]
    private AudioClip brakeClip = default;
    [SerializeField]
    private AudioClip brakeOnTerrainClip = default;
    [SerializeField]
    private Rigidbody carRigidbody = default;
    private WheelHit wheelHitInfo;
    private CheckGrounding checkGrounding;
    private Coroutine fadeoutSoundRoutine;


    private void Start()
    {
        checkGrounding = GetComponentInParent<CheckGrounding>();
        audioSource.clip = brakeClip;
    }

    private void Update()
    {
        brakeTorque = checkWheelCollider.brakeTorque;

        if (checkWheelCollider.GetGroundHit(out wheelHitInfo))
        {
            wheelLastHitCol = wheelHitInfo.collider;
        }

        if (!checkGrounding.isGround)
        {
            FadeoutSound();
            return;
        }

        if (checkWheelCollider.brakeTorque < brakeTorqueThreshold)
        {
            FadeoutSound();
            return;
        }

        // Speeds of 1.5 or less count as stopped, so holding the brake while parked stays silent.
        if (carRigidbody.velocity.magnitude <= 1.5f)
        {
            FadeoutSound();
            return;
        }

        if (wheelLastHitCol != null)
        {
            // A collider tagged "Terrain" selects the terrain clip, and any other collider selects
            // the default clip.
            if (wheelLastHitCol.CompareTag("Terrain"))
            {
                audioSource.clip = brakeOnTerrainClip;
            }
            else
            {
                audioSource.clip = brakeClip;
            }
        }

        // During a fade the source is still playing, so braking again within those 0.2 seconds
        // does not reset the volume, and the fade still stops the sound.
        if (!audioSource.isPlaying)
        {
            // Volume is reset to full here because a finished fade leaves it at 0.
            audioSource.volume = 1.0f;
            audioSource.Play();
        }
    }

    private void FadeoutSound()
    {
        if (!audioSource.isPlaying)
        {
            return;
        }
        // The handle is cleared only when the coroutine ends, which limits the component to one
        // fade at a time.
        if (fadeoutSoundRoutine != null)
        {
            return;
        }
        fadeoutSoundRoutine = StartCoroutine(FadeoutSoundRoutine());
    }

    private IEnumerator FadeoutSoundRoutine()
    {
        float startTime = Time.time;
        float endTime = Time.time + 0.2f;
        while (Time.time < endTime)
        {
            // Example: 0.1 s into the fade, rate is 0.5, so volume is 0.5.
            float rate = Mathf.InverseLerp(startTime, endTime, Time.time);
            audioSource.volume = Mathf.Lerp(1.0f, 0.0f, rate);
            yield return null;
        }
        audioSource.Stop();
        fadeoutSoundRoutine = null;
    }
}
