/*
 * Singleton that switches between the minimap and full map canvases, and holds the icon settings
 * that the map icon scripts read each frame. Showing one canvas hides the other, and the FullMap
 * button toggles between them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マップの管理を行うクラス
/// </summary>
public class MapManager : SingletonMonoBehaviour<MapManager> {
    #region Variables definition

    [Header("Components")]
    [SerializeField] private GameObject miniMapCanvasRoot;
    [SerializeField] private GameObject fullMapCanvasRoot;

    [Header("Status")]
    public bool isShowFullMap;

    [Header("Settings")]
    public float iconSizeMlpInFullMap = 1f;
    public float mapIconPosY = 0.1f;

    #endregion

    #region Unity events

    /// <summary>
    /// 初期化処理前に呼び出される
    /// </summary>
    private void Start() {
        ShowFullMap(false);
    }

    /// <summary>
    /// 毎フレーム呼び出される
    /// </summary>
    private void Update() {
        if (Input.GetButtonDown("FullMap")) {
            // The toggle is based on the full map root's own active state, not on isShowFullMap.
            ShowFullMap(!fullMapCanvasRoot.activeSelf);
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// ミニマップの表示を切り替える
    /// </summary>
    public void SetShowMiniMap(bool isShow) {
        miniMapCanvasRoot.SetActive(isShow);
    }

    /// <summary>
    /// フルスクリーンマップの表示を切り替える
    /// </summary>
    public void ShowFullMap(bool isShow) {
        fullMapCanvasRoot.SetActive(isShow);
        miniMapCanvasRoot.SetActive(!isShow);
        // Read from activeInHierarchy, so this stays false if a parent of the full map root is
        // inactive, even after a request to show it.
        isShowFullMap = fullMapCanvasRoot.activeInHierarchy;
    }

    #endregion
}
