/*
 * One dialogue step; an autoNextTime of 0 waits for the Fall button instead.
 */
using UnityEngine;

[System.Serializable]
public class TalkStep
{
    public string msgId;
    public TalkWindowManager.TalkIconType iconType;
    public GameObject activateObject; 
    public float autoNextTime;
}
