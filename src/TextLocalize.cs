/*
 * Writes the English or Japanese string into a Text according to the game's current language, on
 * every enable and also every frame if updateEveryFrame is set.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextLocalize : MonoBehaviour
{
    [Header("Setting")]
    [SerializeField]
    private bool updateEveryFrame;
    [SerializeField]
    private Text text;
    [Header("Text Localize")]

    [SerializeField, Multiline]
    private string english;
    [SerializeField, Multiline]
    private string japanese;

    void Update()
    {
        if (updateEveryFrame == false) { return; }
        Apply();
    }


    /// <summary>
    /// Called by the editor when the component is added or reset, so text is filled from the same
    /// GameObject.
    /// </summary>
    void Reset()
    {
        text = GetComponent<Text>();
    }


    void OnEnable()
    {
        Apply();
    }


    private void Apply()
    {
        if (GeneralGameManager.Instance.lang == GeneralGameManager.Lang.English)
        {
            // An empty entry leaves the text already in the Text untouched.
            if (!string.IsNullOrEmpty(english))
            {
                text.text = english;
            }
        }

        if (GeneralGameManager.Instance.lang == GeneralGameManager.Lang.Japanese)
        {
            if (!string.IsNullOrEmpty(japanese))
            {
                text.text = japanese;
            }
        }
    }
}
