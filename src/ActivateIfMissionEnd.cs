/*
 * Shows one set of objects and hides another depending on whether the MissionControl on the same
 * object reports its mission cleared. Start waits in a coroutine until that component has loaded
 * its saved state, then applies the result once. RunTrigger applies it again on demand, reading
 * the cleared flag at that moment.
 */
using System.Collections;
using UnityEngine;

public class ActivateIfMissionEnd : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private GameObject[] activateObjects;
    [SerializeField] private GameObject[] inActivateObjects;

    private MissionControl missionControl;

    protected void Start()
    {
        missionControl = GetComponent<MissionControl>();
        StartCoroutine(CheckClearedRoutine());
    }

    private IEnumerator CheckClearedRoutine()
    {
        // Checks once per frame; if isPrefLoaded never turns true, neither object set is ever
        // touched.
        while (!missionControl.isPrefLoaded)
        {
            yield return null;
        }

        ApplyToObject();
    }

    public void RunTrigger()
    {
        ApplyToObject();
    }

    private void ApplyToObject()
    {
        if (activateObjects.Length != 0)
        {
            for (int i = 0; i < activateObjects.Length; i++)
            {
                activateObjects[i].SetActive(missionControl.isCleared);
            }
        }
        if (inActivateObjects.Length != 0)
        {
            for (int i = 0; i < inActivateObjects.Length; i++)
            {
                inActivateObjects[i].SetActive(!missionControl.isCleared);
            }
        }
    }
}
