/*
 * Loops an engine clip and bends its pitch with the average wheel rpm. Each Update averages the
 * rpm of the listed wheels and moves a smoothed value toward that average. It then maps the
 * smoothed value to 0..1 against maxRpm, and maps that to the pitch range.
 */
using UnityEngine;
#pragma warning disable 1591

public class EngineSound : MonoBehaviour
{
    [Header("Status")]
    [SerializeField, Range(0.0f, 1.0f)]
    private float rpmRate;
    [SerializeField]
    private float rawRpm;
    [SerializeField]
    private float rpm;
    [Header("Setting")]
    [SerializeField]
    private WheelCollider[] wheels = default;
    [SerializeField]
    private float minMoveVelocity = 0.1f;
    [SerializeField]
    private float maxMoveVelocity = 5.0f;
    [SerializeField]
    private float minTyreRotateSpeed = 0.5f;
    [SerializeField]
    private float maxTyreRotateSpeed = 20.0f;
    [SerializeField]
    private float maxRpm = default;
    [SerializeField]
    private float minPitch = 0.65f;
    [SerializeField]
    private float maxPitch = 1.1f;
    [SerializeField]
    private AudioClip engineSound = default;
    private ForkliftCarControl forkliftCarControl;
    private AudioSource audioSource;

    private void Start()
    {
        forkliftCarControl = GetComponent<ForkliftCarControl>();
        audioSource = GetComponent<AudioSource>();
        audioSource.loop = true;
        audioSource.clip = engineSound;
        audioSource.Play();
    }

    private void Update()
    {
        // The sum is taken before Abs, so wheels spinning in opposite directions cancel, and
        // reversing gives the same pitch as driving forward.
        float rpmSum = 0.0f;
        for (int i = 0; i < wheels.Length; i++)
        {
            rpmSum += wheels[i].rpm;
        }
        rawRpm = Mathf.Abs(rpmSum) / wheels.Length;
        // Moves 10% of the way to the target each frame, so how fast it smooths depends on frame
        // rate.
        rpm = Mathf.Lerp(rpm, rawRpm, 0.1f);
        // Example: maxRpm 400 and rpm 200 give rate 0.5, which is pitch 0.875 with the default
        // range; rpm above maxRpm clamps to 1.
        rpmRate = Mathf.InverseLerp(0.0f, maxRpm, rpm);
        audioSource.pitch = Mathf.Lerp(minPitch, maxPitch, rpmRate);
    }
}
