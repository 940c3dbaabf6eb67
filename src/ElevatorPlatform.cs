/*
 * A platform that carries the player. MoveUp, called by ElevatorTrigger, makes the player
 * kinematic, parents them to the platform and raises it along moveAnimCurve over 9.5 seconds with
 * the ride camera on. It then frees the player and waits until they are more than 3.3 units away.
 * Finally it lowers the platform back through its Rigidbody. isMoved blocks a second ride until
 * the descent ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorPlatform : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private bool isMoved = false; //중복 실행방지
    [SerializeField] private float playerDistance; //플레이어 엘베 거리

    [Header("Settings")]
    [SerializeField] private Vector3 upperLocalPos = new Vector3(0.0f, 4.0f, 0.0f);
    [SerializeField] private Transform playerRidePosTf = null;
    [SerializeField] private AnimationCurve moveAnimCurve = null;
    [SerializeField] private GameObject rideCam = null;
    [SerializeField] private AudioClip moveSound = null;

    private AudioSource audioSource;

    private Vector3 baseLocalPos = Vector3.zero;
    private Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
        rideCam.SetActive(false);
        // The resting position is captured once, at Start.
        baseLocalPos = transform.localPosition;
    }

    public void MoveUp()
    {
        if (isMoved) { return; }
        StartCoroutine(MoveUpRoutine());
    }

    private IEnumerator MoveUpRoutine()
    {
        isMoved = true;
        float elapsedTime = 0;
        float duration = 9.5f;
        float lerpValue = 0;
        //플레이어 태우고 올라가는 모션
        PlayerManager.Instance.GetComponent<Rigidbody>().isKinematic = true;
        // Parenting makes the kinematic player follow the platform's transform while it moves.
        PlayerManager.Instance.transform.SetParent(transform);
        PlayerManager.Instance.transform.SetPositionAndRotation(playerRidePosTf.position, playerRidePosTf.rotation);
        rideCam.SetActive(true);
        audioSource.PlayOneShot(moveSound);
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Clamp01 holds the curve input at 1 when elapsed time overshoots. For example, 9.52 /
            // 9.5 clamps to 1.
            lerpValue = Mathf.Clamp01(elapsedTime / duration);
            transform.localPosition = Vector3.Lerp(baseLocalPos, upperLocalPos, moveAnimCurve.Evaluate(lerpValue));
            yield return null;
        }

        PlayerManager.Instance.transform.SetParent(null);
        PlayerManager.Instance.GetComponent<Rigidbody>().isKinematic = false;
        // The player keeps Continuous collision detection after the ride.
        PlayerManager.Instance.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        rideCam.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        //거리확인 대기
        playerDistance = Mathf.Abs((transform.position - PlayerManager.Instance.transform.position).magnitude);
        // Polled once per second, so the descent starts up to a second after the player passes 3.3
        // units.
        while (playerDistance <= 3.3f)
        {
            playerDistance = Mathf.Abs((transform.position - PlayerManager.Instance.transform.position).magnitude);
            yield return new WaitForSeconds(1.0f);
        }

        //엘베 하강 시작
        elapsedTime = 0;
        lerpValue = 0;
        audioSource.PlayOneShot(moveSound);
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            lerpValue = Mathf.Clamp01(elapsedTime / duration);
            // The descent uses world positions built as the parent's position plus the local
            // offsets, and ends at baseLocalPos.
            rb.MovePosition(Vector3.Lerp(transform.parent.position + upperLocalPos, transform.parent.position + baseLocalPos, moveAnimCurve.Evaluate(lerpValue)));
            yield return null;
        }
        // Only now can MoveUp start another ride.
        isMoved = false;
    }
}
