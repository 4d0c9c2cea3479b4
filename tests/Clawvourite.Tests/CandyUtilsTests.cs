using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CandyUtilsTests
{
    [Fact]
    public void UtilitiesBuildSnapshotReadFilesAndKeepFlags()
    {
        TestGame.Reset();

        // 建立并查找子物体
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        var panel = CandyUtils.CreateGameObject("panel", canvas.transform, new Vector3(1, 2, 0),
            Quaternion.identity, Vector3.one);
        // Assert.Same requires the lookup to return the very object that CreateGameObject made,
        // found by root name and then child name.
        Assert.Same(panel, CandyUtils.FindGameObject("Canvas", "panel"));
        Assert.Equal(new Vector3(1, 2, 0), panel.transform.localPosition);

        // 截屏
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var shot = CandyUtils.Snapshoot(200, 100, 20, 10);
        // The returned texture takes its size from the last two arguments, 20 by 10, not from the
        // first pair.
        Assert.Equal((20, 10), (shot.width, shot.height));
        // After the snapshot, the main camera must have no target texture left, so it draws to the
        // screen again.
        Assert.Null(Camera.main.targetTexture);
        CandyUtils.DoSnapshot();
        // DoSnapshot returns nothing. Its screen-sized texture is read back from the static
        // s_lastCSTexture.
        var screen = CandyUtils.s_lastCSTexture;
        Assert.Equal((Screen.width, Screen.height), (screen.width, screen.height));

        // 安全区: 整个屏幕
        Assert.Equal(0f, CandyUtils.safeAreaLeft + CandyUtils.safeAreaTop);
        Assert.Equal(0f, CandyUtils.safeAreaRight + CandyUtils.safeAreaBottom);

        // StreamingAssets 下的文件, 名字带空格
        Directory.CreateDirectory(Application.streamingAssetsPath);
        var file = Path.Combine(Application.streamingAssetsPath, "candy utils.txt");
        File.WriteAllText(file, "level data");
        // The file name is passed as is, space included, and the call must return the file's exact
        // text.
        Assert.Equal("level data", CandyUtils.ReadStreamingAssets("candy utils.txt"));
        File.Delete(file);
        // Once the file is gone, the read gives null rather than throwing.
        Assert.Null(CandyUtils.ReadStreamingAssets("candy utils.txt"));

        // 声音和震动开关
        CandyUtils.IsOpenVibrateEffect = true;
        Assert.True(CandyUtils.IsOpenVibrateEffect);
        // The switch is stored under is_vibrate_on, the key that GameApplication.TapticImpact
        // reads; a 0 there skips the haptic call.
        Assert.Equal(1, PlayerPrefs.GetInt("is_vibrate_on"));
        CandyUtils.IsOpenSoundEffect = false;
        // The value is set to false twice to show that a repeated set does not toggle it back on.
        // The result also shows up as SampleSound2D's mute flag.
        CandyUtils.IsOpenSoundEffect = false;
        Assert.True(SampleSound2D.IsSoundEffectMute);
        Assert.False(CandyUtils.IsOpenSoundEffect);
    }

    [Fact]
    public void FindGameObjectPrefersDirectChildAndIsNullUnderMissingParent()
    {
        TestGame.Reset();
        var root = new GameObject("Root");
        var group = CandyUtils.CreateGameObject("group", root.transform);
        var deep = CandyUtils.CreateGameObject("num", group.transform);
        var direct = CandyUtils.CreateGameObject("num", root.transform);
        var leaf = CandyUtils.CreateGameObject("leaf", deep.transform);

        // The deeper "num" under group was created first, yet the direct child of Root is the one
        // returned.
        Assert.Same(direct, CandyUtils.FindGameObject("Root", "num"));
        Assert.Same(deep, CandyUtils.FindGameObject(group, "num"));
        // The extension form finds leaf three levels below root, so the search goes past direct
        // children.
        Assert.Same(leaf, root.FindGameObject("leaf"));
        Assert.Null(CandyUtils.FindGameObject("Missing", "num"));
        Assert.Null(CandyUtils.FindGameObject(root, "missing"));
    }

    [Fact]
    public void CanClickIsFalseWithinItsIntervalAndTrueAfter()
    {
        TestGame.Reset();
        Assert.True(CandyUtils.CanClick("CandyUtilsTests", 0.5f));
        // A second call with the same key inside 0.5 s is refused. A different key has its own
        // timer.
        Assert.False(CandyUtils.CanClick("CandyUtilsTests", 0.5f));
        Assert.True(CandyUtils.CanClick("CandyUtilsTests.other", 0.5f));

        // 不受 timeScale 影响
        Time.timeScale = 0;
        try
        {
            // Time.timeScale is 0, so only unscaled time moves. 12 frames of 0.03 s make 0.36 s,
            // which is under 0.5 s, so the click is refused.
            TestGame.Frames(12, 0.03f);
            Assert.False(CandyUtils.CanClick("CandyUtilsTests", 0.5f));
            TestGame.Frames(6, 0.03f);
            // After 18 frames (0.54 s), the click passes. The refusal at 0.36 s therefore did not
            // restart the interval; if it had, only 0.18 s would have passed here.
            Assert.True(CandyUtils.CanClick("CandyUtilsTests", 0.5f));
        }
        finally
        {
            // timeScale is global, so it is restored even if an assert above fails.
            Time.timeScale = 1;
        }
        // The accepted click above started a new interval, so an immediate retry is refused.
        Assert.False(CandyUtils.CanClick("CandyUtilsTests", 0.5f));
    }

    [Fact]
    public void AutoSetLabelFillsTextsNamedWithAt()
    {
        TestGame.Reset();
        var ui = new GameObject("GetclothUI");
        var title = CandyUtils.CreateGameObject("@Get:getText", ui.transform).AddComponent<Text>();
        // This label is nested under another labelled Text, so AutoSetLabel must walk the whole
        // subtree. The full object name, @ included, serves as the StringTemplate key, as
        // ConfigTests also shows.
        var daily = CandyUtils.CreateGameObject("@Get:Daily", title.transform).AddComponent<Text>();
        var count = CandyUtils.CreateGameObject("count", ui.transform).AddComponent<Text>();
        count.text = "3";

        CandyUtils.AutoSetLabel(ui);

        Assert.Equal("You got a new item!", title.text);
        Assert.Equal("Daily bonus reward!", daily.text);
        // "count" has no @ prefix, so its text is left as set.
        Assert.Equal("3", count.text);
    }
}
