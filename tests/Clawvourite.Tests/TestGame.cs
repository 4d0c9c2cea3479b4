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
        Application.Quit();
        DOTween.KillAll(false);
        PlayerPrefs.DeleteAll();
        RemoteSettings.TestValues.Clear();
        Singleton<GameManager>.applicationIsQuitting = false;
        Singleton<GameAchievement>.applicationIsQuitting = false;
        Singleton<AudioManager>.applicationIsQuitting = false;
        ConfigManager.onLanguageConvert = null;
        ConfigManager.Reset();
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
            Engine.Frame(deltaTime);
        }
    }
}
