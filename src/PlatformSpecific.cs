/*
 * Keeps only the player rig that matches PlatformManager's platform type: the other two assigned
 * rigs are destroyed and the matching one is activated. The platform is read in Start, so
 * PlatformManager.instance must already be set by its Awake.
 */
using UnityEngine;

/// <summary>
/// プラットフォームによって使用するPrefabを変更する
/// </summary>

public class PlatformSpecific : MonoBehaviour {
    [SerializeField] GameObject playerOpenVR;
    [SerializeField] GameObject playerOculusRift;
    [SerializeField] GameObject playerPSVR;

	void Start () {
		EnableSpecificPlayerObject();
	}

    void EnableSpecificPlayerObject()
    {
        Debug.Log("CurrentPlatformType:" + PlatformManager.instance.platformType);
        // The rig for the platform in use must be assigned, because only the other two are
        // null-checked. A type outside these three cases leaves every rig as it was.
        switch(PlatformManager.instance.platformType)
        {
            case PlatformManager.PlatformType.Steam:
                if (playerOculusRift != null) Destroy(playerOculusRift);
                if (playerPSVR != null) Destroy(playerPSVR);
                playerOpenVR.SetActive(true);
                break;
            case PlatformManager.PlatformType.Oculus:
                if (playerOpenVR != null) Destroy(playerOpenVR);
                if (playerPSVR != null) Destroy(playerPSVR);
                playerOculusRift.SetActive(true);
                break;
            case PlatformManager.PlatformType.PS4:
                if (playerOpenVR != null) Destroy(playerOpenVR);
                if (playerOculusRift != null) Destroy(playerOculusRift);
                playerPSVR.SetActive(true);
                break;
        }
    }
}
