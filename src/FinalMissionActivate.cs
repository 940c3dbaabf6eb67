/*
 * A singleton that opens and closes the final mission area. Activate turns on the elevator and
 * mission-start triggers and hides the barricade. On the first activation ever, read from
 * ObscuredPrefs, it plays a locked-control cutscene that moves the elevator from its inactive
 * height to its activated height. Later activations snap the elevator there directly. Close
 * restores the triggers, the barricade and the inactive height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class FinalMissionActivate : SingletonMonoBehaviour<FinalMissionActivate>
{
    [Header("Status")]
    [SerializeField] private ObscuredBool isActivateFirstTime = false;

    [Header("Settings")]
    [SerializeField] private GameObject elavatorTrigger = null;
    [SerializeField] private GameObject missionStartTrigger = null;
    [SerializeField] private GameObject elevatorCam = null;
    [SerializeField] private GameObject barricadeObj = null;
    [SerializeField] private AudioClip activateSound = null;
    [SerializeField] private Transform elevatorPlatformTf = null;
    [SerializeField] private AnimationCurve animCurve = null;

    /// <summary>
    /// Local Y heights. Activate and Close snap between them; the cutscene animates between them.
    /// </summary>
    private ObscuredFloat elevatorInactivePosY = 316.95f;
    private ObscuredFloat elevatorActivatedPosY = 312.95f;

    private void Start()
    {
        // The key defaults to true when absent, so a save without it plays the cutscene.
        isActivateFirstTime = ObscuredPrefs.GetBool("FinalMissionOpenFirstTime", true);
    }

    public void Activate()
    {
        elavatorTrigger.SetActive(true);
        missionStartTrigger.SetActive(true);
        barricadeObj.SetActive(false);
        if (isActivateFirstTime) //첫 활성화시에만 연출
        {
            ActivateEvent();
            // The early return leaves the platform's final height to the cutscene.
            return;
        }
        elevatorPlatformTf.localPosition = new Vector3(elevatorPlatformTf.localPosition.x, elevatorActivatedPosY, elevatorPlatformTf.localPosition.z);
    }

    public void Close()
    {
        elavatorTrigger.SetActive(false);
        missionStartTrigger.SetActive(false);
        barricadeObj.SetActive(true);
        elevatorPlatformTf.localPosition = new Vector3(elevatorPlatformTf.localPosition.x, elevatorInactivePosY, elevatorPlatformTf.localPosition.z);
    }

    [ContextMenu("ActivateEvent")]
    private void ActivateEvent()
    {
        StartCoroutine(ActivateEventRoutine());
    }

    private IEnumerator ActivateEventRoutine()
    { 
        // Controls stay locked for the whole sequence, about 11.5 seconds of waits and movement.
        GeneralGameManager.isLockControl = true;

        //엘베 원위치로
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(1.0f);
        yield return new WaitForSeconds(1.0f);
        // Only Y changes; the current x and z are kept.
        Vector3 startPos = new Vector3(elevatorPlatformTf.localPosition.x, elevatorInactivePosY, elevatorPlatformTf.localPosition.z);
        Vector3 endPos = new Vector3(elevatorPlatformTf.localPosition.x, elevatorActivatedPosY, elevatorPlatformTf.localPosition.z);
        // The snap to the inactive height happens while the screen is faded out.
        elevatorPlatformTf.localPosition = startPos;
        SingletonMonoBehaviour<MapManager>.Instance.SetShowMiniMap(false);
        elevatorCam.SetActive(true);
        yield return new WaitForSeconds(1.0f);

        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(1.0f);
        yield return new WaitForSeconds(1.5f);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(activateSound);
        yield return new WaitForSeconds(1.0f);

        //엘베 이동
        float elapsedTime = 0.0f;
        float duration = 3.0f;
        float lerpValue = 0;
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // Clamping keeps the last frame exactly at endPos after the curve.
            lerpValue = Mathf.Clamp01(elapsedTime / duration);

            elevatorPlatformTf.localPosition = Vector3.Lerp(startPos, endPos, animCurve.Evaluate(lerpValue));
            yield return null;
        }
        yield return new WaitForSeconds(1.0f);

        //카메라 원위치
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(1.0f);
        yield return new WaitForSeconds(1.0f);
        SingletonMonoBehaviour<MapManager>.Instance.SetShowMiniMap(true);
        elevatorCam.SetActive(false);
        yield return new WaitForSeconds(1.0f);
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(1.0f);
        yield return new WaitForSeconds(1.0f);
        // The flag is saved only at the end, so a routine stopped partway replays the cutscene
        // next time.
        ObscuredPrefs.SetBool("FinalMissionOpenFirstTime", false);
        isActivateFirstTime = false;

        // Controls unlock only after the final fade-in.
        GeneralGameManager.isLockControl = false;
    }
}
