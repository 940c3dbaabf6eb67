/*
 * Plays a skid loop while the vehicle is grounded, moving faster than 1.5, and the average
 * sideways slip of its wheels is at least 0.3. It picks the terrain or road clip from the surface
 * under the first wheel. When any of these conditions fails, the sound fades out over 0.2 s
 * through a single coroutine, which then restores full volume so the next Play starts loud.
 */
using System.Collections;
using UnityEngine;

public class WheelSlipSound : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private float averageFriction = 0;
    [SerializeField] private Collider wheelLastHitCol;

    [Header("Settings")]
    [SerializeField] private AudioSource skidAudioSource;
    [SerializeField] private AudioClip roadSkidClip;
    [SerializeField] private AudioClip terrainSkidClip;
    [SerializeField] private WheelCollider[] targetWheels;
    private float skidSoundThreshold = 0.3f;
    private CheckGrounding checkGrounding;
    private Rigidbody rb;
    private Coroutine stopSoundRoutine;

    void Start()
    {
        checkGrounding = GetComponent<CheckGrounding>();
        rb = GetComponent<Rigidbody>();
        skidAudioSource.clip = roadSkidClip;
    }

    // Update is called once per frame
    void Update()
    {
        float friction = 0;
        WheelHit wheelHit;
        for (int i = 0; i < targetWheels.Length; i++)
        {
            targetWheels[i].GetGroundHit(out wheelHit);
            friction += Mathf.Abs(wheelHit.sidewaysSlip);
            // Only the first wheel's surface decides the clip, and it is recorded even while the
            // vehicle is airborne or slow.
            if (i == 0) wheelLastHitCol = wheelHit.collider;
        }
        if (!checkGrounding.isGround)
        {
            StopSound();
            return;
        }

        if (rb.velocity.magnitude <= 1.5f)
        {
            StopSound();
            return;
        }

        // For example, slips of 0.2, 0.5, 0.4 and 0.1 on four wheels average 0.3, which reaches
        // the threshold and plays the sound.
        averageFriction = friction / targetWheels.Length;
        if (averageFriction < skidSoundThreshold)
        {
            StopSound();
        }
        else
        {
            // If the first wheel has no ground hit, the clip chosen earlier is kept.
            if (wheelLastHitCol != null)
            {
                if (wheelLastHitCol.CompareTag("Terrain"))
                {
                    skidAudioSource.clip = terrainSkidClip;
                }
                else
                {
                    skidAudioSource.clip = roadSkidClip;
                }
            }

            if (!skidAudioSource.isPlaying)
            {
                skidAudioSource.volume = 1.0f;
                skidAudioSource.Play();
            }
        }
    }

    private void StopSound()
    {
        // If skidding resumes mid-fade, isPlaying is still true, so Play is not called again and
        // the fade still ends in Stop.
        if (!skidAudioSource.isPlaying)
        {
            return;
        }
        if (stopSoundRoutine != null) //前のやつがまだ走ってるなら新しく走らない
        {
            return;
        }
        stopSoundRoutine = StartCoroutine(StopSoundRoutine());
    }

    private IEnumerator StopSoundRoutine()
    {
        float elapsedTime = 0.0f;
        float duration = 0.2f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            var progressRate = Mathf.Clamp01(elapsedTime / duration);
            // The fade is linear: 0.1 s in, the volume is 0.5.
            skidAudioSource.volume = Mathf.Lerp(1.0f, 0.0f, progressRate);
            yield return null;
        }

        skidAudioSource.Stop();
        skidAudioSource.volume = 1.0f;
        stopSoundRoutine = null;
    }
}
