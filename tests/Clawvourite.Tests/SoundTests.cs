/*
 * Exercises the sound helpers: background music on the platform object, 2D effects by key, 3D
 * effects on their own source objects, AudioManager playback, and mute flags kept in PlayerPrefs.
 * Each test launches a fresh game and advances frames for loading, fading and cleanup before it
 * checks AudioSource state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests
{
    static AudioSource BackgroundSource()
    {
        // The background source sits on the platform object created at launch, so after a relaunch
        // this finds the new source.
        return GameObject.Find("__mtapplication__").GetComponent<AudioSource>();
    }

    [Fact]
    public void LaunchPlaysBackgroundMusicAnd3DEffectsAndAudioManagerPlaysClips()
    {
        TestGame.Reset();
        TestGame.Launch();
        TestGame.Frames(30);

        // 背景音乐: bgm1 循环, 0.5 秒淡入到配置的音量
        var bgm = BackgroundSource();
        Assert.Equal("Audio/bgm1", bgm.clip.name);
        Assert.True(bgm.isPlaying && bgm.loop);
        // After 30 frames (1 s) the volume is 0.5 to three decimals.
        Assert.Equal(0.5f, bgm.volume, 3);
        SampleSound2D.StopBackground();
        Assert.False(bgm.isPlaying);

        // 3D 音效: 在物体位置新建声源, 播完由 Sound3D 移除
        var whale = new GameObject("whale");
        whale.transform.position = new Vector3(3, 4, 0);
        SampleSound2D.Play3DEffect(whale, "claw_catch");
        // Single fails unless exactly one source holds this clip.
        var source = Object.FindObjectsOfType<AudioSource>().Single(s => s.clip?.name == "Audio/claw_catch");
        Assert.Equal(new Vector3(3, 4, 0), source.transform.position);
        // A spatialBlend of 1 makes the source fully 3D.
        Assert.Equal(1f, source.spatialBlend);
        Assert.True(source.isPlaying);
        var sourceGo = source.gameObject;
        TestGame.Frames(2);
        // Unity's == reports both the destroyed source and its object as null within two frames.
        Assert.True(source == null && sourceGo == null);

        // 按 id 停止或全部停止: 声源物体一并移除
        var stopped = Sound3D.PlayEffect(whale, "Audio/claw_catch", true, 0, 1);
        var stoppedGo = Sound3D.QueryEffect(stopped).gameObject;
        var all = Sound3D.QueryEffect(Sound3D.PlayEffect(whale, "Audio/claw_catch", true, 0, 1)).gameObject;
        Sound3D.StopEffect(stopped);
        Sound3D.StopAllEffect();
        TestGame.Frames(1);
        Assert.True(stoppedGo == null && all == null);

        // AudioManager: 异步加载 Audio/ 下的声音后播放
        AudioManager.Instance.ChangeBgm("bgm1");
        AudioManager.Instance.PlaySoundEffect("claw_touch");
        // Two frames let the asynchronous loads finish before the sources are read.
        TestGame.Frames(2);
        var bgmSource = AudioManager.Instance.transform.Find("bgmSource").GetComponent<AudioSource>();
        Assert.Equal("Audio/bgm1", bgmSource.clip.name);
        Assert.True(bgmSource.isPlaying);
        var soundSource = AudioManager.Instance.transform.Find("soundSource").GetComponent<AudioSource>();
        Assert.Equal("Audio/claw_touch", soundSource.clip.name);
    }

    [Fact]
    public void EffectStoppedByKeyNoLongerPlaysWhileOthersGoOnUntilStopAll()
    {
        TestGame.Reset();
        TestGame.Launch();
        SampleSound2D.PlayEffect("spin_rolling");
        SampleSound2D.PlayEffect("claw_touch", true, 0, 1);
        TestGame.Frames(10);
        var rolling = SampleSound2D.QueryEffect("spin_rolling");
        var touch = SampleSound2D.QueryEffect("claw_touch");
        Assert.Equal("Audio/spin_rolling", rolling.clip.name);
        Assert.True(SampleSound2D.IsEffectPlaying("spin_rolling"));

        SampleSound2D.StopEffect("spin_rolling");
        // One frame passes after stopping by key, and the other effect keeps playing.
        TestGame.Frames(1);
        Assert.False(SampleSound2D.IsEffectPlaying("spin_rolling"));
        Assert.False(rolling.isPlaying);
        Assert.True(SampleSound2D.IsEffectPlaying("claw_touch"));

        SampleSound2D.StopAllEffect();
        // StopAllEffect is checked at once, with no frame in between.
        Assert.False(SampleSound2D.IsEffectPlaying("claw_touch"));
        Assert.False(touch.isPlaying);
    }

    [Fact]
    public void MuteSettingsAreKeptInPlayerPrefsAndAppliedToSources()
    {
        TestGame.Reset();
        TestGame.Launch();
        SampleSound2D.PlayEffect("spin_rolling");
        var rolling = SampleSound2D.QueryEffect("spin_rolling");

        SampleSound2D.IsBackgroundMute = true;
        SampleSound2D.IsSoundEffectMute = true;
        // An effect started while muted is muted too, as are the background source and the effect
        // already playing.
        SampleSound2D.PlayEffect("claw_catch");
        Assert.Equal(1, PlayerPrefs.GetInt("IsBackgroundMute"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsSoundEffectMute"));
        Assert.True(BackgroundSource().mute);
        Assert.True(rolling.mute);
        Assert.True(SampleSound2D.QueryEffect("claw_catch").mute);

        // 重开游戏: 新的背景音乐声源仍然静音
        SampleSound2D.StopAllEffect();
        // Effects are stopped first. The new background source reads the stored flag and starts
        // muted.
        TestGame.Relaunch();
        Assert.Equal(1, PlayerPrefs.GetInt("IsBackgroundMute"));
        Assert.True(BackgroundSource().mute);

        SampleSound2D.IsBackgroundMute = false;
        SampleSound2D.IsSoundEffectMute = false;
        Assert.Equal(0, PlayerPrefs.GetInt("IsBackgroundMute"));
        Assert.Equal(0, PlayerPrefs.GetInt("IsSoundEffectMute"));
        Assert.False(BackgroundSource().mute);
    }
}
