/// <summary>
/// タイトルデータに保存されるオブジェクトの位置
/// </summary>
[System.Serializable]
public class TitleObjectPosition {
}
