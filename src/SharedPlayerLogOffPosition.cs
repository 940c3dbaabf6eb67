using UnityEngine;

/// <summary>
/// ログオフしたプレイヤーの位置の一覧（タイトルデータに保存される）
/// </summary>
[System.Serializable]
public class SharedPlayerLogOffPosition {
    public PlayerLogOffPosition[] playerLogoffPosition;

    [System.Serializable]
    public class PlayerLogOffPosition {
        public string playFabId;
        public string displayName;
        public string message;
        [SerializeField] private Vector3 position;
        [SerializeField] private Quaternion rotation;

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot) {
            position = pos;
            rotation = rot;
        }

        public Vector3 GetPosition() {
            return position;
        }

        public Quaternion GetRotation() {
            return rotation;
        }
    }
}
