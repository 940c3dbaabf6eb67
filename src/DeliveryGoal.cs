/*
 * Clears the parent MissionControl's mission once its delivery target has stayed inside this
 * trigger for a second, every part of the item is asleep, and the player is at least 2.6 units
 * away. Time builds up while the target stays and resets when it leaves. The goal disables itself
 * once the mission reads as cleared.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public class DeliveryGoal : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private ObscuredFloat stayTime;
    [SerializeField] private ObscuredFloat playerDistance;

    private MissionControl missionControl;

    void Start()
    {
        stayTime = 0.0f;
        missionControl = GetComponentInParent<MissionControl>();
    }

    private void Update()
    {
        playerDistance = (SingletonMonoBehaviour<PlayerManager>.Instance.transform.position - transform.position).magnitude;

        if (missionControl.isCleared)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (missionControl.isCleared) return;
        // The target is matched through the collider's parent, so a collider sitting directly on
        // the target's root object never counts.
        if (other.transform.parent == null) return;
        if (other.transform.parent.gameObject != missionControl.deliveryTarget) return;

        stayTime += Time.deltaTime;

        // stayTime keeps growing while the item settles, so the one-second test may already pass
        // on the first frame everything is asleep.
        if (!missionControl.deliveryTarget.transform.parent.GetComponent<DeliveryItem>().IsAllSleep()) return;

        if (stayTime >= 1.0f && playerDistance >= 2.6f) //パレットインしてすぐ位置調整されないようチェック
        {
            missionControl.ClearMission();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.parent == null) return;
        if (other.transform.parent.gameObject != missionControl.deliveryTarget) return;
        stayTime = 0.0f;
    }
}
