/*
 * Moves the fork by shifting a ConfigurableJoint's target position while the Rise or Fall button
 * is held, and plays a move loop while the target changes. Update reads input only when
 * GeneralGameManager allows control. It then compares the target height with last frame's value,
 * either starting the move sound or stopping it and playing a stop one-shot.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
#pragma warning disable 1591

public class ForkControl : MonoBehaviour
{
    [SerializeField]
    private ObscuredFloat speed = 1f;
    [Header("Settings")]
    public ConfigurableJoint forkJoint;
    [SerializeField]
    private ObscuredFloat minPosLimit = default;
    [SerializeField]
    private ObscuredFloat maxPosLimit = default;
    [SerializeField]
    private AudioClip forkMoveSound = default;
    [SerializeField]
    private AudioClip forkStopSound = default;
    [SerializeField]
    private AudioSource audioSource = default;
    private float lastPosY;

    private void Start()
    {
        // Seeded from the joint so the first frame does not count as a move.
        lastPosY = forkJoint.targetPosition.y;
        audioSource.clip = forkMoveSound;
    }

    private void Update()
    {
        if (GeneralGameManager.IsControlEnable())
        {
            if (Input.GetButton("Fall"))
            {
                MoveFork(false);
            }
            if (Input.GetButton("Rise"))
            {
                MoveFork(true);
            }
        }

        // Holding a button at a limit leaves the target unchanged, so the move sound stops there.
        if (!Mathf.Approximately(Mathf.Abs(lastPosY - forkJoint.targetPosition.y), 0.0f))
        {
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }
        else if (audioSource.isPlaying)
        {
            audioSource.Stop();
            SoundManager.Instance.PlayOneShot(forkStopSound);
        }
        lastPosY = forkJoint.targetPosition.y;
    }

    private void MoveFork(bool isUp)
    {
        // Rise makes target y smaller and Fall makes it larger; with speed 1 at 60 fps each frame
        // moves it by about 0.0167.
        float spd = isUp ? -speed * Time.deltaTime : speed * Time.deltaTime;
        float moveValue = Mathf.Clamp(forkJoint.targetPosition.y + spd, minPosLimit, maxPosLimit);
        // Only y is kept, and the target's x and z are set to 0.
        forkJoint.targetPosition = Vector3.up * moveValue;
    }
}
