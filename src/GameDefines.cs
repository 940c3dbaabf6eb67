using System;

/// <summary>
/// ゲーム全体で使う定義
/// </summary>
public static class GameDefines {
    /// <summary>
    /// 現在時刻を1970-01-01 UTCからの秒数で返す
    /// </summary>
    public static int GetLogOffTime() {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
