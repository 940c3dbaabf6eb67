/*
 * Starts the parent MissionControl when an object tagged Player enters this trigger, but only when
 * no mission is current and this one is unlocked, not playing and not cleared.
 */
using UnityEngine;

/// <summary>
/// 引受判定
/// </summary>

public class MissionStartTrigger : MonoBehaviour {
    
    private MissionControl missionControl;

    void Start()
    {
        // The trigger collider must sit on a direct child of the MissionControl object.
        missionControl = transform.parent.GetComponent<MissionControl>();
    }

    void OnTriggerEnter(Collider other)
    {
        if(!other.tag.Equals("Player"))return;

		// 最初からはじめる or 途中からはじめる場合
        if(MissionManager.Instance.currentMissionCtrl != null) 
        {
            return;
        }
        if(missionControl.isPlaying)return;
        if(!missionControl.isEnableStartByTrigger)return;
        if(missionControl.isCleared)return;

        missionControl.StartMission();
    }
}
