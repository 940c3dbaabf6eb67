/*
 * Runs the true-ending sequence once StartEnding is called: an achievement unlock on Steam, an
 * impact sound and fade, a six-step dialogue, then music, scrolling credits and centered texts,
 * and finally loading the Title scene. Three coroutines chain together. EndingRoutine starts
 * SecondEndingRoutine after the dialogue, and SecondEndingRoutine starts ChangeAudioSourceRoutine,
 * which runs alongside it and owns the scroll and the scene change. talkSteps entries 0–5 are
 * dialogue, entry 6 is the message shown as the music starts, and entries from 7 on feed the
 * centered texts, so at least seven entries are needed.
 */
using System.Collections;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class EndingManager : SingletonMonoBehaviour<EndingManager>
{
    [Header("Status")]
    public ObscuredBool isEnding;

    [Header("Settings")]
    [SerializeField]
    GameObject endrollCanvas;
    [SerializeField]
    CanvasGroup endrollCanvasGroup;
    [SerializeField]
    EndrollCenterText centerText;

    float endrollEndPosY;

    [SerializeField]
    RectTransform endrollTextRectTf;
    [SerializeField]
    float endrollStartPosY = -4000f;

    [SerializeField]
    AudioSource tapeAudioSource;
    [SerializeField]
    AudioSource hifiAudioSource;

    [SerializeField]
    GameObject objectRoot;

    [SerializeField]
    AudioClip impactSound;

    [SerializeField]
    TalkStep[] talkSteps;
    /// <summary>
    /// Hides every ending element at scene start so nothing shows until StartEnding runs.
    /// </summary>
    private void Start()
    {
        endrollTextRectTf.gameObject.SetActive(false);
        objectRoot.SetActive(false);
        endrollCanvas.SetActive(false);
        endrollCanvasGroup.alpha = 0;
        centerText.SetAlpha(0, 0);

    }

    public void StartEnding()
    {
        StartCoroutine(EndingRoutine());
    }

    IEnumerator EndingRoutine()
    {
        if (PlatformManager.instance.platformType == PlatformManager.PlatformType.Steam)
        {
            SingletonMonoBehaviour<SteamPlatform>.Instance.UnlockAchievement("CompleteMission16");
        }

        SingletonMonoBehaviour<MapManager>.Instance.SetShowMiniMap(false);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(impactSound);

        objectRoot.SetActive(true);

        yield return new WaitForSeconds(3f);

        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(5f);

        yield return new WaitForSeconds(6f);

        // Only entries 0–5 are handled here. Entry 6 and later are read by SecondEndingRoutine.
        for (int i = 0; i < 6; i++)
        {
            // A step with an empty msgId shows no window but still activates its object and waits
            // like any other step.
            if (string.IsNullOrEmpty(talkSteps[i].msgId) == false)
            {
                string name = SingletonMonoBehaviour<GeneralGameManager>.Instance.GetNameFromId(talkSteps[i].msgId);
                string text = SingletonMonoBehaviour<GeneralGameManager>.Instance.GetMessageTextFromId(talkSteps[i].msgId);

                SingletonMonoBehaviour<TalkWindowManager>.Instance.SetName(name);
                SingletonMonoBehaviour<TalkWindowManager>.Instance.SetMessage(text);
                SingletonMonoBehaviour<TalkWindowManager>.Instance.SetImage(talkSteps[i].iconType);
                SingletonMonoBehaviour<TalkWindowManager>.Instance.Show();
            }

            if (talkSteps[i].activateObject != null)
            {
                talkSteps[i].activateObject.SetActive(true);

            }

            // While a MissionManager event is showing, the timed or button wait is skipped and the
            // loop below waits for the event to end instead.
            if (SingletonMonoBehaviour<MissionManager>.Instance.isShowEvent == false)
            {
                yield return new WaitForSeconds(0.5f);

                // An autoNextTime of 0 means the step waits for a "Fall" press; any other value
                // advances after that many seconds.
                if (talkSteps[i].autoNextTime == 0)
                {
                    while (Input.GetButtonDown("Fall") == false)
                    {
                        yield return null;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(talkSteps[i].autoNextTime);
                }
            }

            // If the message is still being typed out, one frame passes first, so the press that
            // ended the wait above is not counted again. The text is then completed, and a fresh
            // press is needed to move on.
            if (SingletonMonoBehaviour<TalkWindowManager>.Instance.showTextRoutine != null)
            {
                yield return null;
                SingletonMonoBehaviour<TalkWindowManager>.Instance.ShowAllMessage();

                while (Input.GetButtonDown("Fall") == false)
                {
                    yield return null;
                }
            }

            while (SingletonMonoBehaviour<MissionManager>.Instance.isShowEvent == true)
            {
                yield return null;
            }

            if (talkSteps[i].activateObject != null)
            {
                talkSteps[i].activateObject.SetActive(false);

            }

            // Closing after each step leaves the window empty before the next entry is shown.
            SingletonMonoBehaviour<TalkWindowManager>.Instance.Close();
        }

        StartCoroutine(SecondEndingRoutine());

    }

    IEnumerator SecondEndingRoutine()
    {
        CanvasGroupAlpha canvasAlpha = endrollCanvas.GetComponent<CanvasGroupAlpha>();

        SingletonMonoBehaviour<SoundManager>.Instance.StopStageMusic(3f);

        StartCoroutine(ChangeAudioSourceRoutine());
        // The message from entry 6 is shown with a 0.3 interval while the music coroutine starts
        // in parallel.
        string text = SingletonMonoBehaviour<GeneralGameManager>.Instance.GetMessageTextFromId(talkSteps[6].msgId);

        SingletonMonoBehaviour<TalkWindowManager>.Instance.SetMessage(text);
        SingletonMonoBehaviour<TalkWindowManager>.Instance.SetImage(talkSteps[6].iconType);
        SingletonMonoBehaviour<TalkWindowManager>.Instance.SetInterval(0.3f);
        SingletonMonoBehaviour<TalkWindowManager>.Instance.Show();

        // After the 7s wait, the credits canvas fades in over 4s, matching the following 4s wait.
        yield return new WaitForSeconds(7f);

        endrollCanvas.SetActive(true);
        canvasAlpha.SetAlpha(1f, 4f);

        yield return new WaitForSeconds(4f);

        float textFadeDuration = 3f;
        float showDuration = 3f;

        // Each centered text takes 3s fade-in, 3s hold and 3s fade-out, so 9s per entry. For
        // example, three entries take 27s after the 11s lead-in.
        for (int i = 7; i < talkSteps.Length; i++)
        {
            text = SingletonMonoBehaviour<GeneralGameManager>.Instance.GetMessageTextFromId(talkSteps[i].msgId);

            centerText.SetText(text);
            centerText.SetAlpha(1f, textFadeDuration);

            yield return new WaitForSeconds(textFadeDuration + showDuration);

            centerText.SetAlpha(0f, textFadeDuration);

            yield return new WaitForSeconds(textFadeDuration);

        }
    }

    IEnumerator ChangeAudioSourceRoutine()
    {
        tapeAudioSource.Play();

        float changeTime = 46.55f;

        yield return new WaitForSeconds(changeTime);

        // The hifi source starts from the tape's current position, so the track continues
        // seamlessly. The tape is stopped only after hifi has started.
        hifiAudioSource.time = tapeAudioSource.time;
        hifiAudioSource.Play();

        tapeAudioSource.Stop();

        yield return new WaitForSeconds(1f);

        endrollTextRectTf.gameObject.SetActive(true);

        float elapsedTime = 0;
        // The scroll lasts for the rest of the hifi clip after the switch point and the 1s pause.
        // For a 300s clip, 300 − 46.55 − 1 = 252.45s.
        float duration = hifiAudioSource.clip.length - changeTime - 1f;
        float t = 0;
        Vector2 startPos = new Vector2(endrollTextRectTf.anchoredPosition.x, endrollStartPosY);
        Vector2 endPos = new Vector2(endrollTextRectTf.anchoredPosition.x, endrollEndPosY);

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;

            // Clamping means the final frame lands at t = 1 even if elapsedTime overshoots
            // duration.
            t = Mathf.Clamp01(elapsedTime / duration);

            endrollTextRectTf.anchoredPosition = Vector2.Lerp(startPos, endPos, t);

            yield return null;
        }

        SingletonMonoBehaviour<SceneLoading>.Instance.SetSceneName("Title");
        SingletonMonoBehaviour<SceneLoading>.Instance.StartLoading(false);

        // If duration is zero or negative, the loop never runs, and this line places the text at
        // its end position directly.
        endrollTextRectTf.anchoredPosition = endPos;

        SingletonMonoBehaviour<GeneralGameManager>.Instance.SetClearTrueEnd();

        yield return new WaitForSeconds(5f);

        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(7f);

        yield return new WaitForSeconds(7f);

        // Control and the next scene are released only after a 5s pause and a 7s fade-out, 12s
        // after loading began.
        GeneralGameManager.isLockControl = false;
        SceneLoading.isAllowNextScene = true;
    }
}
