/*
 * Revives the player's stuck forklift through its ForkliftStuckRevive component, ignoring presses
 * while the talk window shows.
 */
using UnityEngine;

public class ReviveStuckButton : MonoBehaviour
{
    public void Selected()
    {
        if (TalkWindowManager.Instance.isShow)
        {
            return;
        }
        PlayerManager.Instance.GetComponent<ForkliftStuckRevive>().Revive();
    }
}
