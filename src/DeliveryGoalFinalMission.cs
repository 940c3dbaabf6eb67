/*
 * Plays the final delivery sequence when the mission's delivery target enters this trigger. A
 * single coroutine does the work: it holds the forklift's brake and fades out, then snaps the
 * player, item and bench to a set pose under an overhead camera. After that it drives the forklift
 * forward, slows time and fades again, then destroys the props and hands over to EndingManager.
 * Along the way it changes Time.timeScale, Time.fixedDeltaTime and the global control lock,
 * restoring only the time values.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class DeliveryGoalFinalMission : MonoBehaviour
{
    [SerializeField] private GameObject eagleViewCam;
    [SerializeField] private Transform playerAdjustPos;
    [SerializeField] private GameObject benchObj;
    [SerializeField] private GameObject[] disableObjects;

    private MissionControl missionControl;
    private ObscuredBool isTriggered;

    void Start()
    {
        eagleViewCam.SetActive(false);
        missionControl = GetComponentInParent<MissionControl>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // FinishRoutine sets this flag before its first yield, so any later entry, even one in the
        // same physics step, is ignored.
        if (isTriggered) return;
        if (other.transform.parent == null) return;
        if (other.transform.parent.gameObject != missionControl.deliveryTarget) return;

        StartCoroutine(FinishRoutine(other.transform.parent.gameObject, this.benchObj));
    }

    private IEnumerator FinishRoutine(GameObject androidObj, GameObject benchObj)
    {
        SingletonMonoBehaviour<EndingManager>.Instance.isEnding = true;
        isTriggered = true;
        for (int i = 0; i < disableObjects.Length; i++)
        {
            disableObjects[i].SetActive(false);
        }

        ForkliftCarControl carControl = SingletonMonoBehaviour<PlayerManager>.Instance.GetComponent<ForkliftCarControl>();
        carControl.SetParmanentBrake(true);

        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(0.5f);

        yield return new WaitForSeconds(0.1f);

        eagleViewCam.SetActive(true);
        Transform forkPos = SingletonMonoBehaviour<PlayerManager>.Instance.GetComponent<ForkControl>().forkJoint.transform;

        // Both bodies are made kinematic and parented to the fork, so moving the player carries
        // them along without physics pushing back. One frame later they are released again.
        androidObj.GetComponent<Rigidbody>().isKinematic = true;
        benchObj.GetComponent<Rigidbody>().isKinematic = true;

        androidObj.transform.SetParent(forkPos);
        benchObj.transform.SetParent(forkPos);

        SingletonMonoBehaviour<PlayerManager>.Instance.transform.position = playerAdjustPos.position;
        SingletonMonoBehaviour<PlayerManager>.Instance.transform.forward = playerAdjustPos.forward;

        yield return null;

        androidObj.GetComponent<Rigidbody>().isKinematic = false;
        benchObj.GetComponent<Rigidbody>().isKinematic = false;

        androidObj.transform.SetParent(null);
        benchObj.transform.SetParent(null);


        yield return new WaitForSeconds(1.5f);
        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeIn(0.5f);
        yield return new WaitForSeconds(1.5f);
        carControl.SetParmanentBrake(false);

        float elapsedTime = 0.0f;
        float progressRate = 0.0f;
        float duration = 1.0f;
        float startMotor = 0.0f;
        // Ramps forceMotor linearly from 0 to 300 over about one second of scaled time; for
        // example, 0.5 s in gives 150.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            progressRate = Mathf.Clamp01(elapsedTime / duration);
            carControl.forceMotor = Mathf.Lerp(startMotor, 300.0f, progressRate);
            yield return null;
        }

        GeneralGameManager.isLockControl = true;

        yield return new WaitForSeconds(1.0f);

        elapsedTime = 0.0f;
        progressRate = 0.0f;
        duration = 1.0f;

        // fixedDeltaTime is halved here and again after the slowdown, leaving a quarter of its
        // value; the later multiplication by 4 undoes both.
        Time.fixedDeltaTime *= 0.5f;

        while (elapsedTime < duration)
        {
            // Unscaled time is needed because this loop is what lowers timeScale; scaled time
            // would stretch the ramp out as it slows.
            elapsedTime += Time.unscaledDeltaTime;
            progressRate = Mathf.Clamp01(elapsedTime / duration);
            Time.timeScale = Mathf.Lerp(1.0f, 0.1f, progressRate);
            yield return null;
        }

        Time.fixedDeltaTime *= 0.5f;

        // Realtime waits are used because at timeScale 0.1 a scaled 3 s wait would take about 30
        // real seconds.
        yield return new WaitForSecondsRealtime(3.0f);

        SingletonMonoBehaviour<ScreenFadeCanvas>.Instance.FadeOut(0.2f);

        yield return new WaitForSecondsRealtime(2.0f);

        eagleViewCam.SetActive(false);

        yield return null;

        Destroy(missionControl.deliveryItem.gameObject);
        Destroy(benchObj);
        Destroy(androidObj);

        // timeScale is restored before the scaled one-second wait below, so that wait lasts one
        // real second.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime *= 4.0f;

        yield return new WaitForSeconds(1.0f);
        SingletonMonoBehaviour<PlayerManager>.Instance.GetComponent<ForkliftCarControl>().forceMotor = 0.0f;
        SingletonMonoBehaviour<PlayerManager>.Instance.gameObject.SetActive(false);
        SingletonMonoBehaviour<EndingManager>.Instance.StartEnding();
    }
}
