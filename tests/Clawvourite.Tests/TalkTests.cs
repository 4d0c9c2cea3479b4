/*
 * Checks the talk TargetTalk picks for a talk type, its choice among variants, the filling-in of
 * today's open count, and that a pending talk holds until it is read.
 */
using UnityEngine;
using Xunit;

public class TalkTests
{
    [Fact]
    public void SetTalkTypeChoosesTheTalk()
    {
        TestGame.Reset();

        TargetTalk.SetTalkType(TargetTalk.TalkType.GetGift);

        Assert.Equal("Wow, a gift for me? Thank you!", TargetTalk.GetTheTalk());
    }

    [Fact]
    public void TalkPicksOneVariantAndFillsOpenCount()
    {
        TestGame.Reset();
        TargetTalk.SetTalkType(TargetTalk.TalkType.MoreDayOpenGame);
        LaunchRuleTests.AssertTalkOneOf("@Whale:2day");

        // Today's date key holds the open count that the talk fills in.
        PlayerPrefs.SetInt(DateUtils.GetDateToday(), 7);
        TargetTalk.SetTalkType(TargetTalk.TalkType.OpenGame_more);
        Assert.Equal("You have opened the game 7 times today!", TargetTalk.GetTheTalk());
    }

    [Fact]
    public void FirstOpenTalkStaysUntilReadThenNormal()
    {
        TestGame.Reset();

        TargetTalk.SetTalkType(TargetTalk.TalkType.oneDayIntervalOpen);
        // GetGift does not replace the earlier talk. Once that talk is read, the next read gives a
        // help variant rather than the gift talk.
        TargetTalk.SetTalkType(TargetTalk.TalkType.GetGift);

        Assert.Equal("Where were you yesterday? I missed you!", TargetTalk.GetTheTalk());
        LaunchRuleTests.AssertTalkOneOf("@Whale:help");
    }
}
