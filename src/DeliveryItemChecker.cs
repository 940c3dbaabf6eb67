/*
 * A trigger volume that sets its DeliveryItem's isKeepItem. When a collider whose parent is in
 * targetList leaves, isKeepItem turns false and the countdown runs. When one enters, isKeepItem
 * turns true and the timer resets. Events are ignored until SetCheckEnable has switched checking
 * on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DeliveryItemChecker : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private ObscuredBool isEnable = false;

    [Header("Settings")]
    [SerializeField] private List<GameObject> targetList = null;
    
    private DeliveryItem deliveryItem;

    private void Start()
    {
        // The DeliveryItem must sit on this object's grandparent.
        deliveryItem = transform.parent.parent.GetComponent<DeliveryItem>();
        deliveryItem.isKeepItem = true;
    }

    public void SetCheckEnable(ObscuredBool value)
    {
        // Disabling acts at once and also cancels a pending enable routine, so a quick off after
        // an on leaves checking off.
        if (!value) { StopAllCoroutines(); isEnable = false; return; }
        StartCoroutine(SetCheckEnableRoutine(value));
    }
    private IEnumerator SetCheckEnableRoutine(ObscuredBool value)
    {
        // Enabling waits two frames before trigger events are honoured.
        yield return null;
        yield return null;
        isEnable = value;
    }

    private void OnTriggerExit(Collider other)
    {
        if (!isEnable) { return; }
        // During the ending, exits are ignored; entries still count.
        if (SingletonMonoBehaviour<EndingManager>.Instance && SingletonMonoBehaviour<EndingManager>.Instance.isEnding) { return; }
        if (other.transform.parent == null) { return; }
        if (targetList.Contains(other.transform.parent.gameObject))
        {
            deliveryItem.isKeepItem = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!isEnable) { return; }
        if (other.transform.parent == null) { return; }
        if (targetList.Contains(other.transform.parent.gameObject))
        {
            deliveryItem.isKeepItem = true;
            deliveryItem.ResetExitTimeRemain();
        }
    }
}
