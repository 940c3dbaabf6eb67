using UnityEngine;

/// <summary>
/// フォークリフトが接地しているかを判定するクラス
/// </summary>
public class CheckGrounding : MonoBehaviour {
    #region variable

    private WheelCollider[] wheelColliders;

    /// <summary>
    /// いずれかの車輪が地面に接していればtrue
    /// </summary>
    public bool isGround {
        get {
            if (wheelColliders == null) {
                wheelColliders = GetComponentsInChildren<WheelCollider>(true);
            }
            for (int i = 0; i < wheelColliders.Length; i++) {
                if (wheelColliders[i].isGrounded) return true;
            }
            return false;
        }
    }

    #endregion
}
