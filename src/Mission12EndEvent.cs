/*
 * On enable, fades out, plays a sound, grants the jump upgrade to the player through
 * ForkliftCustomizer, waits two seconds, fades in and disables itself. MissionManager.isShowEvent
 * is set for the duration.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable 1591

public class Mission12EndEvent : MonoBehaviour
{
    [SerializeField]
    private AudioClip eventSound = default;

    private void OnEnable()
    {
        StartCoroutine(EventRoutine());
    }

    private IEnumerator EventRoutine()
    {
        MissionManager.Instance.isShowEvent = true;
        float duration = 1.0f;
        ScreenFadeCanvas.Instance.FadeOut(duration);
        yield return new WaitForSeconds(duration);

        SoundManager.Instance.PlayOneShot(eventSound);
        // PowerUpJump also saves the flag, so the upgrade persists.
        PlayerManager.Instance.gameObject.GetComponent<ForkliftCustomizer>().PowerUpJump();

        yield return new WaitForSeconds(2.0f);

        ScreenFadeCanvas.Instance.FadeIn(duration);
        MissionManager.Instance.isShowEvent = false;

        gameObject.SetActive(false);
    }
}
