/*
 * Lazily supplies one instance of T per closed type. Instance reuses the cached one; otherwise it
 * finds a T in the loaded scenes; otherwise it creates a GameObject carrying T that survives scene
 * loads. The quitting flag is static per T and is set in OnDestroy. While it is true, Instance
 * returns null.
 */
using UnityEngine;

/// <summary>
/// 单例基类：场景里找不到时自动创建，切换场景不销毁
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    // 退出游戏时单例已销毁，不再创建新的
    public static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting)
            {
                return null;
            }

            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject singleton = new GameObject("(singleton) " + typeof(T).Name);
                    _instance = singleton.AddComponent<T>();
                    DontDestroyOnLoad(singleton);
                }
            }

            return _instance;
        }
    }

    // 单例只在退出时销毁
    protected virtual void OnDestroy()
    {
        applicationIsQuitting = true;
    }
}
