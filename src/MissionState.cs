/*
 * Serializable saved record of one mission's name and its cleared and in-play flags.
 */
using UnityEngine;

[System.Serializable]
public class MissionState
{
    public string missionName;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isCleared;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool isPlaying;
}
