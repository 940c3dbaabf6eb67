/*
 * Logs the player into PlayFab with a custom ID taken from the platform player ID, creating the
 * account if none exists, then keeps the title display name in step with the platform player name.
 * Start waits two frames, then a coroutine polls each frame until the platform player ID is
 * non-empty before calling RunLogin. On success the session ticket is stored and broadcast through
 * the static LoggedIn event, the PlayFab ID is saved, and account info is fetched. If the fetched
 * display name differs from the platform name, a rename request follows. Any failed call sets
 * isError and logs a warning.
 */
using System.Collections;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using CodeStage.AntiCheat.ObscuredTypes;

public delegate void LoggedInEventHandler(string sessionTicket);

public class PlayFabManager : SingletonMonoBehaviour<PlayFabManager>
{
    [Header("Status view", order = 50)]
    public ObscuredString playfabID;
    public string displayName;
    public ObscuredString sessionTicket;

    /// <summary>
    /// Set to true when account info arrives and never reset in this class.
    /// </summary>
    public bool isDisplayNameLoaded;

    public bool isError;

    /// <summary>
    /// Raised with the session ticket after each successful login, before playfabID is assigned, so
    /// a handler that reads playfabID during the event still sees the previous value.
    /// </summary>
    public static event LoggedInEventHandler LoggedIn;

    IEnumerator Start()
    {
        yield return null;
        yield return null;

        StartCoroutine(LoginOrRegisterRoutine());
    }

    IEnumerator LoginOrRegisterRoutine()
    {
        while (string.IsNullOrEmpty(PlatformManager.instance.playerID) == true)
        {
            yield return null;
        }

        yield return null;

        Debug.Log("[PlayFab] PlayerID:" + PlatformManager.instance.playerID + "  Try Login to playfab");

        RunLogin();
    }

    void RunLogin()
    {
        Debug.Log("[PlayFab] " + Time.renderedFrameCount + " RunLogin playerID : " + PlatformManager.instance.playerID);
        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest()
        {
            TitleId = PlayFabSettings.TitleId,
            CustomId = PlatformManager.instance.playerID,
            CreateAccount = true
        };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginOrRegisterResult, OnError);
    }

    private void OnLoginOrRegisterResult(LoginResult result)
    {
        sessionTicket = result.SessionTicket;

        if (LoggedIn != null)
        {
            LoggedIn(sessionTicket);
        }

        playfabID = result.PlayFabId;

        GetDisplayName();
    }

    public void GetDisplayName()
    {
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(), OnGetAccountInfoResult, OnError);
    }

    void OnGetAccountInfoResult(GetAccountInfoResult result)
    {
        displayName = result.AccountInfo.TitleInfo.DisplayName;
        isDisplayNameLoaded = true;

        // A rename request is sent only when the names differ, so a matching name costs no extra
        // call.
        if (PlatformManager.instance.playerName.Equals(displayName) == false)
        {
            ChangeDisplayName(PlatformManager.instance.playerName);
        }
    }

    public void ChangeDisplayName(string name)
    {
        var request = new UpdateUserTitleDisplayNameRequest
        {
            DisplayName = name
        };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnUpdateUserTitleDisplayName, OnError);
    }

    void OnUpdateUserTitleDisplayName(UpdateUserTitleDisplayNameResult result)
    {
        // The name echoed back by the server replaces the local copy.
        displayName = result.DisplayName;
    }

    void OnError(PlayFabError error)
    {
        // Nothing in this class clears isError, so after any failed call it stays true.
        isError = true;
        Debug.LogWarning("Got an error PlayFab : " + error.Error + "\n"
            + "Message : " + error.ErrorMessage + "\n" + "Details : " + error.ErrorDetails);
    }
}
