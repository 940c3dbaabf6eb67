/*
 * Lets the player make the forklift hop with the Jump button when it is grounded or nearly still
 * vertically; each jump costs fuel and starts a cooldown. One coroutine blocks jumping for
 * coolTime. Another waits until the ground check clears and then sets isJumping, so Update plays a
 * landing sound the next time the vehicle touches ground.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class ForkliftJump : MonoBehaviour
{
    [Header("Status")]
    public ObscuredBool isEnable = true;
    public ObscuredBool isJumping = false;

    [Header("Settings")]
    [SerializeField] private ObscuredFloat jumpPower = 4f;
    [SerializeField] private ObscuredFloat coolTime = 1.5f;
    private ObscuredFloat jumpFuel = 200f;

    [SerializeField] private AudioClip jumpSound;
    [SerializeField] private AudioClip groundingSound;

    CheckGrounding checkGrounding;
    private ForkliftFuel forkliftFuel;
    private Rigidbody rb;

    void Start()
    {
        isEnable = true;
        rb = GetComponent<Rigidbody>();
        checkGrounding = GetComponent<CheckGrounding>();
        forkliftFuel = GetComponent<ForkliftFuel>();
    }
    
    void Update()
    {
        if (SingletonMonoBehaviour<PauseManager>.Instance.isPause) return;

        //持ち上げなどで接地した場合は接地音だけ鳴らしておく
        if (isJumping && checkGrounding.isGround)
        {
            Grounding();
        }

        if (!GeneralGameManager.IsControlEnable()) return;
        if (!isEnable) return;

        if (Input.GetButtonDown("Jump"))
        {
            // The vertical-speed test allows a jump when the ground check misses, for example when
            // resting on an edge with velocity.y at 0.05.
            if (checkGrounding.isGround || Mathf.Abs(rb.velocity.y) <= 0.1f)
            {
                Jump();
            }
        }
    }

    private void Grounding()
    {
        isJumping = false;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(groundingSound);
    }

    private void Jump()
    {
        // VelocityChange ignores mass, so the body instantly gains jumpPower (4 by default) m/s
        // along its own up axis.
        rb.AddForce(transform.up * jumpPower, ForceMode.VelocityChange);
        forkliftFuel.ConsumeFuel(jumpFuel);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(jumpSound);
        StartCoroutine(CoolTimeRoutine());
        StartCoroutine(JumpFlagRoutine());
    }

    private IEnumerator JumpFlagRoutine()
    {
        // Setting isJumping before the wheels leave the ground would let Update play the landing
        // sound right away.
        while (checkGrounding.isGround)
        {
            yield return null;
        }

        isJumping = true;
    }

    private IEnumerator CoolTimeRoutine()
    {
        isEnable = false;
        yield return new WaitForSeconds(coolTime);
        isEnable = true;
    }

    public void SetJumpPower(ObscuredFloat newValue)
    {
        jumpPower = newValue;
    }
}
