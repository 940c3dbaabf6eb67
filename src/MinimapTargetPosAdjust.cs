/*
 * Keeps a minimap icon over targetTf every frame, lying flat at the map's fixed icon height, and
 * enlarges it by the full-map multiplier while the full map shows.
 */
using UnityEngine;

public class MinimapTargetPosAdjust : MonoBehaviour
{
    [SerializeField]
    private Transform targetTf;

    private float baseScale;

    void Start()
    {
        // Only x is read, so the icon is scaled uniformly from here on.
        baseScale = transform.localScale.x;
    }

    private void LateUpdate()
    {
        transform.localScale = Vector3.one * (MapManager.Instance.isShowFullMap ?
                                              baseScale * MapManager.Instance.iconSizeMlpInFullMap : baseScale);

        transform.position = new Vector3(targetTf.position.x, MapManager.Instance.mapIconPosY, targetTf.position.z);
        transform.eulerAngles = Vector3.zero + Vector3.right * 90;
    }
}
