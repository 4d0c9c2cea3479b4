/*
 * Drives GameManager through fresh launches and checks level and star progress, coins, wardrobe
 * items, hints, level-count gifts, interstitial ads and daily play totals. Each test starts with
 * TestGame.Reset, which wipes PlayerPrefs. It then either calls GameManager methods directly or
 * seeds PlayerPrefs keys before TestGame.Launch, so that the launch logic reads them. Console
 * output is captured to see platform calls such as ads. TestGame.Frames advances game time at 1/30
 * s per frame unless another step is given.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameManagerTests
{
    // 关卡进度

    [Fact]
    public void UnlockLevelCountsStarsAndOpensNextLevel()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        // No GameAchievement exists yet; the first UnlockLevel below is expected to bring one into
        // being.
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameAchievement>());

        gm.UnlockLevel(1, 3);

        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameAchievement>());
        Assert.Equal(3, gm.GetTotalStar());
        Assert.Equal(3, gm.GetBigLevelStar(1));
        Assert.Equal(1, gm.GetFinishLevelCount());
        Assert.True(gm.IsLevelUnlock(2));
        Assert.Equal(2, gm.GetCurrentLevel());
        Assert.Equal(2, gm.GetBigLevelByLevelNo(5));
        // Level 1 gives three stars and chapter 2 needs eight, which leaves 8 - 3 = 5 still needed
        // for level 5.
        Assert.Equal(5, gm.GetUnlockNeedStar(5));
        Assert.Equal(7, gm.GetRealLevel(7));
    }

    [Fact]
    public void UnlockLevelKeepsBestStarCount()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();

        gm.UnlockLevel(1, 2);
        // Replays with 3 and then 1 star keep the best count, 3, and the total is not the sum 2 +
        // 3 + 1 = 6.
        gm.UnlockLevel(1, 3);
        gm.UnlockLevel(1, 1);

        Assert.Equal(3, PlayerPrefs.GetInt("UnlockLevel1"));
        Assert.Equal(3, gm.GetTotalStar());
    }

    [Fact]
    public void CurrentLevelWaitsForChapterNeedStar()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        for (var i = 1; i <= 4; i++)
        {
            gm.UnlockLevel(i, 1);
        }

        // 第2章(5-16关)要8颗星
        Assert.Equal(4, gm.GetCurrentLevel());
        Assert.False(gm.IsLevelUnlock(5));
        // Four levels at one star each give 4 stars, so 8 - 4 = 4 are still missing and the
        // current level cannot pass 4.
        Assert.Equal(4, gm.GetUnlockNeedStar(5));
        Assert.Equal(0, gm.GetUnlockNeedStar(1));

        // Raising levels 1 and 2 to three stars makes 3 + 3 + 1 + 1 = 8. That is enough to open
        // level 5 but not level 6, since level 5 is not yet finished.
        gm.UnlockLevel(1, 3);
        gm.UnlockLevel(2, 3);

        Assert.Equal(5, gm.GetCurrentLevel());
        Assert.True(gm.IsLevelUnlock(5));
        Assert.False(gm.IsLevelUnlock(6));
        Assert.Equal(0, gm.GetUnlockNeedStar(5));
    }

    [Fact]
    public void CurrentLevelStopsAtLastLevel()
    {
        TestGame.Reset();
        for (var i = 1; i <= 99; i++)
        {
            PlayerPrefs.SetInt("UnlockLevel" + i, 3);
        }
        // With 99 finished levels and a saved current level of 99, launch moves the current level
        // to 100.
        PlayerPrefs.SetInt("CurrentLevel", 99);
        var gm = TestGame.Launch();
        Assert.Equal(100, gm.GetCurrentLevel());

        gm.UnlockLevel(100, 3);
        Assert.Equal(100, gm.GetCurrentLevel());
        // A stored value past the end still reads as 100, and levels outside 1..100 map to chapter
        // -1.
        PlayerPrefs.SetInt("CurrentLevel", 101);
        Assert.Equal(100, gm.GetCurrentLevel());
        Assert.Equal(9, gm.GetBigLevelByLevelNo(100));
        Assert.Equal(-1, gm.GetBigLevelByLevelNo(0));
        Assert.Equal(-1, gm.GetBigLevelByLevelNo(101));
    }

    // 金币

    [Fact]
    public void AddAndUseCoinRaiseCoinChange()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        var changes = 0;
        gm.onCoinChangeEvent += () => changes++;

        // Passing true makes AddCoin raise onCoinChangeEvent, and the successful UseCoin raises it
        // a second time, leaving 100 - 30 = 70.
        gm.AddCoin(100, "test", true);
        Assert.True(gm.UseCoin(30));

        Assert.Equal(70, gm.GetCurrentCoin());
        Assert.Equal(2, changes);
    }

    [Fact]
    public void UseCoinAboveBalanceAndQuietAddChangeNothing()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        var changes = 0;
        gm.onCoinChangeEvent += () => changes++;

        // AddCoin without the third argument raises no event. UseCoin(51) against a balance of 50
        // returns false, spends nothing and raises nothing.
        gm.AddCoin(50, "test");
        Assert.False(gm.UseCoin(51));

        Assert.Equal(50, gm.GetCurrentCoin());
        Assert.Equal(0, changes);
    }

    // 衣橱

    [Fact]
    public void UnlockAndChooseItems()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        // Reading the talk consumes the launch talk, which would otherwise stay in place of the
        // item-change talks checked below.
        TargetTalk.GetTheTalk();
        Assert.Equal(GameManager.LockType.CoinAndIapLock, gm.GetItemLockState("claw:2"));

        gm.UnlockItem("claw:2", false);
        Assert.Equal(GameManager.LockType.Unlock, gm.GetItemLockState("claw:2"));

        // Each SetCurrentItemNo stores the chosen number for its item type and sets its own talk.
        gm.SetCurrentItemNo(GameManager.ItemType.Claw, 2);
        Assert.Equal(2, gm.GetCurrentClaw());
        Assert.Equal("Nice claw! Be gentle with me!", TargetTalk.GetTheTalk());
        gm.SetCurrentItemNo(GameManager.ItemType.Target, 3);
        Assert.Equal(3, gm.GetCurrentTarget());
        Assert.Equal("Do I look good in this?", TargetTalk.GetTheTalk());
        gm.SetCurrentItemNo(GameManager.ItemType.Bg, 4);
        Assert.Equal(4, gm.GetCurrentBG());
        Assert.Equal("What a lovely new place!", TargetTalk.GetTheTalk());
    }

    [Fact]
    public void SecondUnlockItemChangesNothing()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        // The first unlock logs the item key; a second unlock of the same key prints nothing at
        // all and leaves the item unlocked.
        Assert.Contains("unlockItem key=bg:2", Log(() => gm.UnlockItem("bg:2", false)));

        Assert.Equal("", Log(() => gm.UnlockItem("bg:2", false)));
        Assert.Equal(GameManager.LockType.Unlock, gm.GetItemLockState("bg:2"));
    }

    [Fact]
    public void CanBuyByIconOnlyWhenCoinItemAffordable()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        // 0金币时只有内购物品(coin 0)不算
        Assert.False(gm.CheckCanBuyItemByIcon());
        // 199 coins are one short of the cheapest coin item at 200, and one more coin makes it
        // affordable.
        gm.AddCoin(199, "test");
        Assert.False(gm.CheckCanBuyItemByIcon());
        gm.AddCoin(1, "test");
        Assert.True(gm.CheckCanBuyItemByIcon());

        // 200金币的 claw:2, target:2 已买, bg:2 要300
        gm.UnlockItem("claw:2", false);
        gm.UnlockItem("target:2", false);
        Assert.False(gm.CheckCanBuyItemByIcon());
    }

    // 提示

    [Fact]
    public void AddAndUseTipHint()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();

        // Starting from the 3 hints a new game has, adding 2 and using 1 leaves 3 + 2 - 1 = 4.
        gm.AddTipHintCount(2);
        Assert.True(gm.UseTipHint());

        Assert.Equal(4, gm.GetTipHintCount());
    }

    [Fact]
    public void ThreeHintsToStartAndNoneBelowZero()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();
        Assert.Equal(3, gm.GetTipHintCount());

        for (var i = 0; i < 3; i++)
        {
            Assert.True(gm.UseTipHint());
        }

        // At 0, UseTipHint fails and the count does not go negative.
        Assert.False(gm.UseTipHint());
        Assert.Equal(0, gm.GetTipHintCount());
    }

    // 关卡数礼物

    static void FinishLevels(int count)
    {
        // Marks levels 1..count as finished with one star directly in PlayerPrefs, so it must run
        // before a launch for the launch-time checks to see it.
        for (var i = 1; i <= count; i++)
        {
            PlayerPrefs.SetInt("UnlockLevel" + i, 1);
        }
    }

    [Fact]
    public void LaunchGrantsLevelCountGift()
    {
        TestGame.Reset();
        // Five finished levels at launch are expected to unlock claw:4 and to set the levelgift4
        // flag, which records the gift as given.
        FinishLevels(5);
        var gm = TestGame.Launch();

        Assert.Equal(GameManager.LockType.Unlock, gm.GetItemLockState("claw:4"));
        Assert.Equal(1, PlayerPrefs.GetInt("levelgift4"));
    }

    [Fact]
    public void LevelCountGiftOnlyBelowFinishCountAndOnce()
    {
        TestGame.Reset();
        FinishLevels(16);
        var gm = TestGame.Launch();
        // With 16 finished levels, no coin gift is paid.
        Assert.Equal(0, gm.GetCurrentCoin());

        FinishLevels(17);
        // At 17 finished levels the next launch pays 100 coins. A further relaunch pays nothing
        // more, so the gift is given once.
        Assert.Equal(100, TestGame.Relaunch().GetCurrentCoin());
        Assert.Equal(100, TestGame.Relaunch().GetCurrentCoin());
    }

    // 广告和游戏时长

    static string Log(Action action)
    {
        // Swaps Console.Out for a StringWriter while the action runs and restores it in finally,
        // so a throwing action does not leave the console redirected.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static int AdsShown(Action action)
    {
        // Counts the ad marker by splitting on it: n occurrences give n + 1 pieces, so one shown
        // ad gives 2 - 1 = 1.
        return Log(action).Split("[platform] ShowInterstitialAd").Length - 1;
    }

    static GameManager LaunchWithAds(params (string key, object value)[] values)
    {
        TestGame.Reset();
        foreach (var (key, value) in values)
        {
            // Remote values are set before Launch so that the launch reads them.
            RemoteSettings.TestValues[key] = value;
        }
        var gm = TestGame.Launch();
        // Runs three seconds of game time (90 frames at 1/30 s) after launch before any ad is
        // requested.
        TestGame.Frames(90);
        // 主场景的 ClawControl 启动时记下所玩关卡
        gm.ChooseLevelNo = gm.GetCurrentLevel();
        return gm;
    }

    static void Pause(GameManager gm, bool pause)
    {
        // Sends the same OnApplicationPause message Unity sends when the app goes to the
        // background (true) and when it comes back (false).
        gm.gameObject.SendMessage("OnApplicationPause", pause);
    }

    [Fact]
    public void ResumeShowsAdAndQuitAddsPlayTime()
    {
        var gm = LaunchWithAds(("isEnableAds", true), ("interstitial2_intervalcount", 2));

        // With interstitial2_intervalcount at 2, the first resume shows no ad and the second shows
        // one.
        Assert.Equal(0, AdsShown(() => { Pause(gm, true); Pause(gm, false); }));
        Assert.Equal(1, AdsShown(() => { Pause(gm, true); Pause(gm, false); }));

        TestGame.Frames(60);
        gm.playcountBeforeEnterbackground = 2;
        var time = PlayerPrefs.GetInt("DayPlayTime");
        var count = PlayerPrefs.GetInt("DayPlayCount");
        // Two seconds of play (60 frames at 1/30 s) and a play count of 2 are added to the day
        // totals when the application quits.
        Application.Quit();
        Assert.Equal(time + 2, PlayerPrefs.GetInt("DayPlayTime"));
        Assert.Equal(count + 2, PlayerPrefs.GetInt("DayPlayCount"));
    }

    [Fact]
    public void FinishAdFromStartLevelOncePerIntervalOrLevelCount()
    {
        var gm = LaunchWithAds(("isEnableAds", true), ("interstitial1_startlevel", 3),
            ("interstitial1_intervaltime", 30), ("interstitial1_levelCount", 2));
        // Runs 30 frames of one second each.
        TestGame.Frames(30, 1f);
        // The current level is 1, below the start level of 3, so no ad shows.
        Assert.Equal(0, AdsShown(gm.ShowFinishInterstitialAd));

        gm.UnlockLevel(1, 3);
        gm.UnlockLevel(2, 3);
        // Finishing levels 1 and 2 makes the current level 3, so the first finish ad shows, and an
        // immediate second call shows none.
        Assert.Equal(1, AdsShown(gm.ShowFinishInterstitialAd));
        Assert.Equal(0, AdsShown(gm.ShowFinishInterstitialAd));
        gm.playCountBeforeFinishAd = 2;
        // A play count of 2 does not exceed the levelCount of 2; 3 does, and an ad shows.
        Assert.Equal(0, AdsShown(gm.ShowFinishInterstitialAd));
        gm.playCountBeforeFinishAd = 3;
        Assert.Equal(1, AdsShown(gm.ShowFinishInterstitialAd));
        TestGame.Frames(31, 1f);
        // After 31 more seconds, past the 30-second interval, an ad shows again.
        Assert.Equal(1, AdsShown(gm.ShowFinishInterstitialAd));
    }

    [Fact]
    public void BackToChooseAdEveryIntervalCountReturns()
    {
        var gm = LaunchWithAds(("isEnableAds", true), ("interstitial3_intervalcount", 3));

        var shown = new int[6];
        for (var i = 0; i < 6; i++)
        {
            shown[i] = AdsShown(gm.ShowBackToChooseLevelInterstitialAd);
        }

        // With an interval count of 3, every third return shows an ad.
        Assert.Equal(new[] { 0, 0, 1, 0, 0, 1 }, shown);
    }

    [Fact]
    public void NoAdsWhenAdsAreOff()
    {
        // isEnableAds is left unset, so even these permissive settings show no ad from any of the
        // three paths.
        var gm = LaunchWithAds(("interstitial1_startlevel", 1), ("interstitial1_intervaltime", 0),
            ("interstitial2_intervalcount", 0), ("interstitial3_intervalcount", 1));

        Assert.Equal(0, AdsShown(() =>
        {
            gm.ShowFinishInterstitialAd();
            gm.ShowBackToChooseLevelInterstitialAd();
            Pause(gm, true);
            Pause(gm, false);
        }));
    }

    [Fact]
    public void PauseAddsSessionTimeAndPlayCountToDayTotals()
    {
        TestGame.Reset();
        var gm = TestGame.Launch();

        // Resuming starts a session. The 90 frames at 1/30 s make 3 seconds, and pausing adds
        // them, with the play count of 4, to the day totals.
        Pause(gm, false);
        TestGame.Frames(90);
        gm.playcountBeforeEnterbackground = 4;
        Pause(gm, true);
        Assert.Equal(3, PlayerPrefs.GetInt("DayPlayTime"));
        Assert.Equal(4, PlayerPrefs.GetInt("DayPlayCount"));

        Pause(gm, false);
        TestGame.Frames(60);
        gm.playcountBeforeEnterbackground = 1;
        Pause(gm, true);
        // The second session adds 60 / 30 = 2 seconds and 1 play, giving 3 + 2 = 5 and 4 + 1 = 5.
        Assert.Equal(5, PlayerPrefs.GetInt("DayPlayTime"));
        Assert.Equal(5, PlayerPrefs.GetInt("DayPlayCount"));
    }
}
