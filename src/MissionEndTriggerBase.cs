/*
 * Base for behaviour that fires once when the MissionControl on the same GameObject is cleared.
 * Update polls isCleared every frame and calls RunTrigger, which subclasses extend, and
 * isTriggered stops it from running again.
 */
using UnityEngine;

/// <summary>
/// 何らかのオブジェクトをミッションと同調して起動させたい場合はここをInherit
/// Missionのオブジェクトに付与
/// </summary>

public class MissionEndTriggerBase : MonoBehaviour {
    
    [Header("Status")]
    [SerializeField] protected CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isTriggered;

    protected MissionControl missionControl;

    protected virtual void Start()
    {
        missionControl = GetComponent<MissionControl>();
    }

    protected virtual void Update()
    {
        if(isTriggered)return;

        if(missionControl.isCleared)
        {
            RunTrigger();
        }
    }

    protected virtual void RunTrigger()
    {
        isTriggered = true;
    }
}
