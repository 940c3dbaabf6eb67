/*
 * Connects the game to Steam through Steamworks.NET. On start it copies the Steam persona name and
 * ID into PlatformManager, waits a second, then checks the app licence and quits if Steam is not
 * initialized or no licence is found. The in-game overlay pauses the game, and unlocked
 * achievements are stored with a retry every frame until Steam accepts them.
 */
using Steamworks;
using UnityEngine;

public class SteamPlatform : SingletonMonoBehaviour<SteamPlatform>
{
    
    /// <summary>
    /// Holding the registration in a field keeps the overlay callback alive for as long as this
    /// component exists.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    [Header("Status")]
    public string playerName;
    public string playerID;
    [SerializeField] uint pcbTicket;
    [SerializeField] HAuthTicket hAuthTicket;

    [Header("Settings")]
    public uint appId;
    bool needStoreStats = false;

    [Header("---- DEBUG MODE ----")]
    [SerializeField, Tooltip("仮のPlayerIDを割り当てます")] bool enableDebugMode;


    System.Collections.IEnumerator Start()
    {
        if (SteamManager.Initialized)
        {
            // GetPlayerID fills the name and ID before returning, so the empty callback is only
            // there to satisfy its signature.
            GetPlayerID(() => {
            });
            yield return new WaitForSeconds(1f);
            EntitlementCheck();
        }
        else
        {
            Debug.Log("Steam Init failed. Quit App.");
            Application.Quit();
        }
    }

   void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            // The overlay callback is registered only when Steam is initialized; otherwise no
            // overlay pause happens.
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    void Update()
    {
        if (needStoreStats)
        {
            // StoreStats is called again every frame until it returns true, so a failed store is
            // retried.
            bool success = SteamUserStats.StoreStats();
            needStoreStats = !success;
        }
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // A nonzero m_bActive means the overlay has opened; closing it does not resume the game
        // here.
        if (pCallback.m_bActive != 0)
        {
            if (PauseManager.Instance)
            {
                PauseManager.Instance.Pause();
            }
        }
    }
    

    public delegate void OnComplete();

    public void GetPlayerID(OnComplete callback)
    {
        playerName = SteamFriends.GetPersonaName(); 
        playerID = SteamUser.GetSteamID().ToString();

        PlatformManager.instance.playerName = playerName;
        PlatformManager.instance.playerID = playerID;

        // The callback runs synchronously, after both values are set on PlatformManager.
        callback();
    }

    public void EntitlementCheck()
    {
        // GetAuthSessionTicket writes the ticket into this 1024-byte buffer and its real length
        // into pcbTicket, and only that length is passed to BeginAuthSession for the user's own
        // SteamID.
        byte[] pTicket = new byte[1024];
        hAuthTicket = SteamUser.GetAuthSessionTicket(pTicket, 1024, out pcbTicket);
        var result = SteamUser.BeginAuthSession(pTicket, (int)pcbTicket, SteamUser.GetSteamID());
        // The auth session result is only logged; the licence check below alone decides whether
        // the app quits.
        Debug.Log(string.Format("[Steam]BeginAuthResult:{0}", result));

        var entitlementResult = SteamUser.UserHasLicenseForApp(SteamUser.GetSteamID(), new AppId_t(appId));
        Debug.Log(string.Format("Entitlement result:{0}", entitlementResult));
        // Any result other than HasLicense, including NoAuth, quits the application.
        if (entitlementResult != EUserHasLicenseForAppResult.k_EUserHasLicenseResultHasLicense)
        {
            Application.Quit();
        }
    }

    public void UnlockAchievement(string apiName)
    {
        Debug.Log("Unlock:" + apiName);

        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamUserStats.SetAchievement(apiName);
        // The achievement is set locally, and the flag makes Update push the stats to Steam.
        needStoreStats = true;
    }
}
