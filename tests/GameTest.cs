/*
 * The one helper of the tests: each test starts from a fresh engine, server and game statics,
 * drives the game by input and frames, and fails if the game logged an error.
 */
using System;
using System.Linq;
using PlayFab;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Engine.Reset("Title");
        PlayFabServer.Reset();
        SteamUserStats.Reset();
        Callback<GameOverlayActivated_t>.Reset();
        GeneralGameManager.isLockControl = false;
        GeneralGameManager.nextScenePosNum = 0;
        SceneLoading.isAllowNextScene = false;
        MousePointerManager.isLock = false;
        MousePointerManager.isKeepUnlock = false;
    }

    public virtual void Dispose()
    {
        Assert.Empty(Engine.Errors);
    }

    protected static void Frames(int n = 1) { Engine.Step(n); }
    protected static void Seconds(float s) { Engine.Run(s); }

    /// <summary>Presses a virtual button for one frame and runs that frame.</summary>
    protected static void Press(string button) { Input.PressButton(button); Engine.Step(); }
    protected static void PressKey(KeyCode key) { Input.PressKey(key); Engine.Step(); }

    protected static bool Logged(string text) { return Engine.Log.Any(l => l.message.Contains(text)); }
    protected static int Played(AudioSource source, AudioClip clip) { return source.played.Count(c => c == clip); }
}
