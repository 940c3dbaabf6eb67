/*
 * Generic base that keeps one live instance per derived type T in a static field claimed in Awake.
 * A duplicate destroys its whole GameObject and logs a warning, and only the kept instance may
 * persist across scene loads. Instance stays null until the first Awake, so derived classes that
 * override Awake must call the base version.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    [Header("Singleton Setting")]
    [SerializeField]
    private bool dontDestroyOnLoad;

    //インスタンス参照
    public static T Instance { get { return _instance; } }
    //各派生クラスで使う
    private static T _instance;


    /// <summary>
    /// Awakeから共通処理を呼び出す場合はoverrideして使う
    /// </summary>
    protected virtual void Awake()
    {
        //インスタンスへの参照がまだない場合は設定
        if (_instance == null) { _instance = (T)this; }
        //他に同じT型のインスタンスが存在していたら破棄
        if (this != Instance)
        {
            // Destroy takes effect at the end of the frame, so the warning below can still read
            // Instance.
            Destroy(this.gameObject);
            Debug.LogWarning(typeof(T) + " は既に他のGameObjectにアタッチされているため、破棄しました。" + Instance.gameObject.name + " にアタッチされています。");
            return;
        }

        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
