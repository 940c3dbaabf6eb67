/*
 * Cutscene that plays each time the object is enabled. It fades out, hides the minimap and
 * switches to an event camera, then swaps static debris for active debris one frame apart. It then
 * shows a wheel loader and fades in, slows the loader, fades out, hides everything, waits, fades
 * back in and disables itself. MissionManager.isShowEvent stays true for the whole sequence, and
 * the timings are chained waits, so changing one shifts every later step.
 */
using System.Collections;
using UnityEngine;
#pragma warning disable 1591

public class Mission04EndEvent : MonoBehaviour
{
    [SerializeField]
    private float waitTimeForBraking = 1.0f;
    [SerializeField]
    private GameObject eventCamera = default;
    [SerializeField]
    private GameObject wheelLoader = default;
    [SerializeField]
    private GameObject beforeDebris = default;
    [SerializeField]
    private GameObject activeDebris = default;
    private CommonCarControl wheelLoaderControl;
    private Coroutine eventRoutine;

    private void OnEnable()
    {
        eventRoutine = StartCoroutine(EventRoutine());
    }

    private IEnumerator EventRoutine()
    {
        MissionManager.Instance.isShowEvent = true;
        // Fetched while the loader may still be inactive; GetComponent also finds components on
        // inactive objects.
        wheelLoaderControl = wheelLoader.GetComponent<CommonCarControl>();
        float duration = 1.0f;
        ScreenFadeCanvas.Instance.FadeOut(duration);
        yield return new WaitForSeconds(duration);
        MapManager.Instance.SetShowMiniMap(false);

        eventCamera.SetActive(true);
        beforeDebris.SetActive(false);
        // One frame passes between hiding the old debris and showing the active debris.
        yield return null;
        activeDebris.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        wheelLoader.SetActive(true);
        PlayerManager.Instance.SetDefaultCam();
        ScreenFadeCanvas.Instance.FadeIn(duration);
        yield return new WaitForSeconds(waitTimeForBraking);

        // Applied waitTimeForBraking seconds after the loader appears.
        wheelLoaderControl.SetSpeedLimit(0.1f);
        yield return new WaitForSeconds(2.0f);

        ScreenFadeCanvas.Instance.FadeOut(duration);
        yield return new WaitForSeconds(duration);

        eventCamera.SetActive(false);
        activeDebris.SetActive(false);
        wheelLoader.SetActive(false);
        MapManager.Instance.SetShowMiniMap(true);
        // The screen stays faded for 3 seconds after cleanup before fading back in.
        yield return new WaitForSeconds(3.0f);

        ScreenFadeCanvas.Instance.FadeIn(duration);
        MissionManager.Instance.isShowEvent = false;

        gameObject.SetActive(false);
        this.eventRoutine = null;
    }
}
