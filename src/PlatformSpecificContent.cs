/*
 * Removes this object on every platform except the chosen one: it is destroyed when
 * destroyIfUnmatch is set and otherwise only deactivated.
 */
using UnityEngine;

/// <summary>
/// プラットフォーム指定のコンテンツ
/// </summary>

public class PlatformSpecificContent : MonoBehaviour {
    [SerializeField] PlatformManager.PlatformType platform;
    [SerializeField] bool destroyIfUnmatch;

	void Start () {
		if(PlatformManager.instance.platformType == platform)return;

        if(destroyIfUnmatch)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
	}
}
