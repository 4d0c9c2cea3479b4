/*
 * A shared harness that puts the game into a fresh state, launches it as the host would, and steps
 * frames. Tests run one at a time because they share PlayerPrefs, scenes and static state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 每个测试从干净的状态开始: 退出上一局, 清空存档, 回到 Main 场景
public static class TestGame
{
    public static void Reset()
    {
        // Quitting comes first, so whatever the quit writes to PlayerPrefs is wiped along with the
        // rest.
        Quit();
        DOTween.KillAll(false);
        PlayerPrefs.DeleteAll();
        RemoteSettings.TestValues.Clear();
        ConfigManager.onLanguageConvert = null;
        ConfigManager.Reset();
    }

    // 像重新打开游戏: 退出再启动, 存档保留
    public static GameManager Relaunch()
    {
        Quit();
        return Launch();
    }

    // 退出这一局, 清掉退出留下的静态状态, 回到 Main 场景
    static void Quit()
    {
        Application.Quit();
        // Clears the quitting flags so the next launch can get these singletons again.
        Singleton<GameManager>.applicationIsQuitting = false;
        Singleton<GameAchievement>.applicationIsQuitting = false;
        Singleton<AudioManager>.applicationIsQuitting = false;
        // Reading the talk consumes any pending one, so it does not carry into the next launch.
        TargetTalk.GetTheTalk();
        SceneManager.LoadScene("Main");
    }

    // 像宿主那样启动: 一个带 GameLauncher 的对象
    public static GameManager Launch()
    {
        new GameObject("GameLauncher").AddComponent<GameLauncher>();
        return GameManager.Instance;
    }

    public static void Frames(int count, float deltaTime = 1f / 30)
    {
        for (var i = 0; i < count; i++)
        {
            // Steps the engine one frame per loop; the default of 1/30 s makes 30 frames one
            // second.
            Engine.Frame(deltaTime);
        }
    }
}
