/*
 * Stores a player name and a message, each set through its own setter and shown in the inspector.
 */
using UnityEngine;

public class PlayerDamagedForklift : MonoBehaviour
{
    [Header("Status")]
    [SerializeField] private string playerName;
    [SerializeField] private string message;

    public void SetName(string name)
    {
        playerName = name;
    }
    public void SetMessage(string text)
    {
        message = text;
    }
}
