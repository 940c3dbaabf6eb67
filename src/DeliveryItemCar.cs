/*
 * After the first clear, snaps the car to the mission's goal object. Two seconds later it sets
 * motor power to 200 and brake rate to 0 so the car drives off, then deactivates itself three
 * seconds after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeliveryItemCar : MonoBehaviour
{
    [SerializeField] private CommonCarControl commonCarControl = null;

    private MissionControl missionControl;

    private void Start()
    {
        // A MissionControl must exist on this object or a parent, because the routine reads its
        // deliveryGoalObj.
        missionControl = GetComponentInParent<MissionControl>();
    }

    public void ClearFirstTime()
    {
        StartCoroutine(ClearFirstTimeRoutine());
    }

    private IEnumerator ClearFirstTimeRoutine()
    {
        commonCarControl.transform.SetPositionAndRotation(missionControl.deliveryGoalObj.transform.position, missionControl.deliveryGoalObj.transform.rotation);
        yield return new WaitForSeconds(2.0f);
        commonCarControl.motorPower = 200.0f;
        commonCarControl.brakeRate = 0.0f;
        yield return new WaitForSeconds(3.0f);
        gameObject.SetActive(false);
    }
}
