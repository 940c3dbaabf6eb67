/*
 * Sets a mission's minimap icon to the map icon height once, hides the child icon once the parent
 * mission is cleared, and enlarges it while the full map shows.
 */
using UnityEngine;

public class MissionMiniMapIcon : MonoBehaviour
{
    [SerializeField]
    private GameObject iconObj;

    private float baseScale;

    private MissionControl missionControl;

    void Start()
    {
        baseScale = transform.localScale.x;

        // Searches this object and then its parents, so the icon must sit on or under a
        // MissionControl.
        missionControl = GetComponentInParent<MissionControl>();

        transform.position = new Vector3(transform.position.x, MapManager.Instance.mapIconPosY, transform.position.z);
    }

    private void Update()
    {
        iconObj.SetActive(missionControl.isCleared == false);
    }

    private void LateUpdate()
    {
        transform.localScale = Vector3.one * (MapManager.Instance.isShowFullMap ?
                                              baseScale * MapManager.Instance.iconSizeMlpInFullMap : baseScale);
    }
}
