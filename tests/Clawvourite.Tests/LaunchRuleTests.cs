/*
 * Checks the talk chosen at launch from the install date, the opens per day and any missed days,
 * and how launch moves the current level. Each case seeds PlayerPrefs, including a per-date key
 * that counts that day's opens. It then launches and reads the talk, which consumes it.
 */
using UnityEngine;
using Xunit;

public class LaunchRuleTests
{
    /// <summary>
    /// Passes when the current talk is one of the variants in the template text, which are
    /// separated by "|||".
    /// </summary>
    internal static void AssertTalkOneOf(string key)
    {
        Assert.Contains(TargetTalk.GetTheTalk(), StringTemplate.Tem(key).text.Split("|||"));
    }

    [Fact]
    public void FirstLaunchThenSameDayOpensGiveTheirTalks()
    {
        TestGame.Reset();
        TestGame.Launch();
        Assert.Equal(DateUtils.GetDateToday(), PlayerPrefs.GetString("installDate"));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlayDay"));
        // The default of 1 makes this check fail if the key was never written.
        Assert.Equal(0, PlayerPrefs.GetInt("IsFirstDayAfterInstall", 1));
        // 第一天的话不被换装的话盖掉
        TargetTalk.SetTalkType(TargetTalk.TalkType.ChangeClaw);
        AssertTalkOneOf("@Whale:help");

        TestGame.Relaunch();
        AssertTalkOneOf("@Whale:1day1");
        TestGame.Relaunch();
        AssertTalkOneOf("@Whale:1day2");
        TestGame.Relaunch();
        AssertTalkOneOf("@Whale:1day3");
        TestGame.Relaunch();
        // The fifth open of the day fills the open count into its talk, and the total play days
        // stay at 1.
        Assert.Equal("You have opened the game 5 times today!", TargetTalk.GetTheTalk());
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlayDay"));
    }

    [Fact]
    public void FirstOpenAfterMissedDaysGivesReturnTalk()
    {
        // The last open was two days ago, so one day was missed. That gives return1day, a second
        // total play day, and a day play time reset from 50 to 0.
        Assert.Equal(StringTemplate.Tem("@Whale:return1day").text, LaunchAfterLastOpen(-2));
        Assert.Equal(2, PlayerPrefs.GetInt("TotalPlayDay"));
        Assert.Equal(4, PlayerPrefs.GetInt("PlayedDay"));
        Assert.Equal(0, PlayerPrefs.GetInt("DayPlayTime"));

        // The last open was three days ago, so two days were missed, which gives returnmore.
        Assert.Equal(StringTemplate.Tem("@Whale:returnmore").text, LaunchAfterLastOpen(-3));
    }

    static string LaunchAfterLastOpen(int day)
    {
        TestGame.Reset();
        PlayerPrefs.SetString("installDate", DateUtils.GetDateTodayBeforeOrAfter(-3));
        // Marks that date as opened once.
        PlayerPrefs.SetInt(DateUtils.GetDateTodayBeforeOrAfter(day), 1);
        PlayerPrefs.SetInt("IsFirstDayAfterInstall", 0);
        PlayerPrefs.SetInt("TotalPlayDay", 1);
        PlayerPrefs.SetInt("DayPlayTime", 50);
        TestGame.Launch();
        return TargetTalk.GetTheTalk();
    }

    [Fact]
    public void LaunchMovesCurrentLevelPastFinishedOneWhenNextIsUnlocked()
    {
        TestGame.Reset();
        PlayerPrefs.SetInt("UnlockLevel1", 3);
        Assert.Equal(2, TestGame.Launch().GetCurrentLevel());

        // 第2章要8颗星: 1-4关共4颗星时停在4
        for (var i = 1; i <= 4; i++)
        {
            PlayerPrefs.SetInt("UnlockLevel" + i, 1);
        }
        PlayerPrefs.SetInt("CurrentLevel", 4);
        // Four stars fall short of the eight chapter 2 needs, so the saved level 4 stays. At 3 + 3
        // + 1 + 1 = 8 it moves to 5.
        Assert.Equal(4, TestGame.Relaunch().GetCurrentLevel());

        PlayerPrefs.SetInt("UnlockLevel1", 3);
        PlayerPrefs.SetInt("UnlockLevel2", 3);
        Assert.Equal(5, TestGame.Relaunch().GetCurrentLevel());
    }
}
