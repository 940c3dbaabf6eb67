/*
 * Shows the current language on the button label every frame and switches language when pressed;
 * any value other than English shows the Japanese label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleLanguageButton : MonoBehaviour
{
    [SerializeField]
    private Text buttonText;

    private void Update()
    {
        if (GeneralGameManager.Instance.lang == GeneralGameManager.Lang.English)
        {
            buttonText.text = "ENGLISH";
        }
        else
        {
            buttonText.text = "日本語";
        }
    }

    public void Toggle()
    {
        GeneralGameManager.Instance.ToggleLang();
    }
}
