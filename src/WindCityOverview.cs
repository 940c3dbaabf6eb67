/*
 * Plays a one-time camera tour of the city the first time this component starts, tracked by the
 * "WindcityFirstTime" ObscuredPrefs flag. Start always deactivates every tour camera and the title
 * canvas, then runs the tour only while the flag is still true. The tour locks player control,
 * drops the "SeOffset" mixer value to -80, cycles the cameras in array order, shows the logo
 * canvas, then restores everything. Only then does it write the flag, so a tour cut short plays
 * again next time.
 */
using System.Collections;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using UnityEngine.Audio;
#pragma warning disable 1591

public class WindCityOverview : MonoBehaviour
{
    [Header("Status")]
    [SerializeField]
    private bool isFirstTime = default;
    [Header("Settings")]
    [SerializeField]
    private GameObject canvasRoot = default;
    [SerializeField]
    private AudioMixer mixer = default;
    [SerializeField]
    private AudioClip logoSound = default;
    [Header("Camera Objects")]
    [SerializeField]
    private GameObject[] overviewCams = default;

    private const float WAIT_TIME = 4.0f;

    private void Start()
    {
        isFirstTime = ObscuredPrefs.GetBool("WindcityFirstTime", true);
        ResetAll();
        if (!isFirstTime)
        {
            return;
        }
        StartCoroutine(OverviewRoutine());
    }

    private void ResetAll()
    {
        for (int i = 0; i < overviewCams.Length; i++)
        {
            overviewCams[i].SetActive(false);
        }
        canvasRoot.SetActive(false);
    }

    private IEnumerator OverviewRoutine()
    {
        GeneralGameManager.isLockControl = true;
        yield return new WaitForSeconds(1.8f);
        ScreenFadeCanvas.Instance.FadeOut(1.0f);
        yield return new WaitForSeconds(1.0f);
        mixer.SetFloat("SeOffset", -80.0f);

        MapManager.Instance.SetShowMiniMap(false);
        overviewCams[0].SetActive(true);
        ScreenFadeCanvas.Instance.FadeIn(1.0f);
        yield return new WaitForSeconds(1.0f);

        // Cameras 1 through Length-2 each hold for WAIT_TIME; with 10 cameras, this loop shows
        // cameras 1 to 8, and camera 6 holds twice as long, 8 seconds.
        for (int i = 1; i < overviewCams.Length - 1; i++)
        {
            overviewCams[i - 1].SetActive(false);
            overviewCams[i].SetActive(true);
            yield return new WaitForSeconds(WAIT_TIME);
            if (i == 6)
            {
                yield return new WaitForSeconds(WAIT_TIME);
            }
        }
        // Hands over from the second-to-last camera to the last one, which holds for 3 seconds.
        overviewCams[overviewCams.Length - 2].SetActive(false);
        overviewCams[overviewCams.Length - 1].SetActive(true);
        yield return new WaitForSeconds(3.0f);

        // The 0.3 s and 0.7 s waits around the logo sound make the canvas appear 0.7 s after the
        // sound starts.
        yield return new WaitForSeconds(0.3f);
        GetComponent<AudioSource>().PlayOneShot(logoSound);
        yield return new WaitForSeconds(0.7f);
        canvasRoot.SetActive(true);
        canvasRoot.GetComponent<CanvasGroupAlpha>().SetAlpha(1.0f, 1.0f);
        yield return new WaitForSeconds(WAIT_TIME);

        ScreenFadeCanvas.Instance.FadeOut(2.0f);
        yield return new WaitForSeconds(2.0f);
        // Called only after the 2-second screen fade has finished.
        canvasRoot.GetComponent<CanvasGroupAlpha>().SetAlpha(0.0f, 2.0f);

        yield return new WaitForSeconds(3.0f);
        // ResetAll deactivates the last camera and the canvas again.
        ResetAll();

        MapManager.Instance.SetShowMiniMap(true);
        mixer.SetFloat("SeOffset", 0.0f);
        ScreenFadeCanvas.Instance.FadeIn(1.0f);
        yield return new WaitForSeconds(1.0f);
        // Written last so an interrupted tour is not marked as seen.
        isFirstTime = false;
        ObscuredPrefs.SetBool("WindcityFirstTime", false);
        GeneralGameManager.isLockControl = false;
    }
}
