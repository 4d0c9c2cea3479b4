/*
 * Sets up audio and the game on Awake. A scene-surviving __mtapplication__ object gets Sound2D and
 * Sound3D, and SampleSound2D's static hooks are pointed at SoundTemplate entries. Only then is
 * GameManager.Instance read. One hook fills clip path, loop flag, delay and volume from a key's
 * template; the other fills only the path.
 */
using UnityEngine;

// 游戏入口: 建立平台对象 __mtapplication__ (Sound2D, Sound3D), 给 SampleSound2D 赋值声音代理, 启动 GameManager
public class GameLauncher : MonoBehaviour
{
    void Awake()
    {
        var app = new GameObject("__mtapplication__");
        DontDestroyOnLoad(app);
        app.AddComponent<Sound2D>();
        app.AddComponent<Sound3D>();

        SampleSound2D.OnKey2Audio = OnKey2Audio;
        SampleSound2D.OnKey2AudioNoParam = OnKey2AudioNoParam;

        var gameManager = GameManager.Instance;
    }

    static void OnKey2Audio(string key, out string clipResName, out bool isLoop, out float delay, out float volume)
    {
        var tem = SoundTemplate.Tem(key);
        clipResName = tem.ClipPath;
        isLoop = tem.IsLoop;
        delay = tem.Delay;
        volume = tem.volume;
    }

    static void OnKey2AudioNoParam(string key, out string clipResName)
    {
        clipResName = SoundTemplate.Tem(key).ClipPath;
    }
}
