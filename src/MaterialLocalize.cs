/*
 * Every frame, swaps the renderer's shared material to match the current game language, Japanese
 * or English. Any other language keeps whatever material is already set. Writing sharedMaterial
 * avoids creating a per-renderer material copy, and the mismatch check skips repeat assignments.
 */
using UnityEngine;

public class MaterialLocalize : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private Material jaMat;
    [SerializeField] private Material enMat;
    [SerializeField] private MeshRenderer targetRenderer;

    // Update is called once per frame
    void Update()
    {
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.Japanese)
        {
            if (targetRenderer.sharedMaterial != jaMat)
            {
                targetRenderer.sharedMaterial = jaMat;
            }
        }
        if (SingletonMonoBehaviour<GeneralGameManager>.Instance.lang == GeneralGameManager.Lang.English)
        {
            if (targetRenderer.sharedMaterial != enMat)
            {
                targetRenderer.sharedMaterial = enMat;
            }
        }
    }
}
