/*
 * Picks the line the target says, using static state shared across the game. SetTalkType records a
 * one-shot talk type, and GetTheTalk turns it into localized text and then resets it to Normal.
 */
using UnityEngine;

public class TargetTalk
{
    public enum TalkType {
        Normal,
        OneDayOpenGame,
        TwoDayOpenGame,
        MoreDayOpenGame,

        OpenGame_2,
        OpenGame_3,
        OpenGame_4,
        OpenGame_more,

        oneDayIntervalOpen,
        moreDayIntervalOpen,
        GetGift,
        ChangeClaw,
        ChangeTarget,
        ChangeBg
    }

    /// <summary>
    /// Shared by every caller; Normal is the default and the state after each GetTheTalk.
    /// </summary>
    static TalkType talkType = TalkType.Normal;

    public static string GetTheTalk()
    {
        string textString = "";
        switch (talkType) {
            case TalkType.Normal:
                textString =  StringTemplate.Tem("@Whale:help").text;
                break;
            case TalkType.OneDayOpenGame:
                textString = StringTemplate.Tem("@Whale:help").text ;
                break;
            case TalkType.TwoDayOpenGame:
                textString = StringTemplate.Tem("@Whale:2dayfirst").text ;
                break;
            case TalkType.MoreDayOpenGame:
                textString = StringTemplate.Tem("@Whale:2day").text ;
                break;
            
            case TalkType.OpenGame_2:
                textString = StringTemplate.Tem("@Whale:1day1").text ;
                break;
            case TalkType.OpenGame_3:
                textString = StringTemplate.Tem("@Whale:1day2").text ;
                break;
            case TalkType.OpenGame_4:
                textString = StringTemplate.Tem("@Whale:1day3").text ;
                break;
            case TalkType.OpenGame_more:
                // The % placeholder is replaced with the integer stored in PlayerPrefs under
                // today's date key, or 0 if none is stored.
                textString = StringTemplate.Tem("@Whale:1day4").text.Replace("%", PlayerPrefs.GetInt(DateUtils.GetDateToday(), 0).ToString()) ;
                break;

            case TalkType.oneDayIntervalOpen:
                textString = StringTemplate.Tem("@Whale:return1day").text ;
                break;
            case TalkType.moreDayIntervalOpen:
                textString = StringTemplate.Tem("@Whale:returnmore").text ;
                break;
            case TalkType.GetGift:
                textString =  StringTemplate.Tem("@Whale:gift").text;
                break;
            case TalkType.ChangeClaw:
                textString =  StringTemplate.Tem("@Whale:claw").text;
                break;
            case TalkType.ChangeTarget:
                textString =  StringTemplate.Tem("@Whale:whale").text;
                break;
            case TalkType.ChangeBg:
                textString =  StringTemplate.Tem("@Whale:bg").text;
                break;
        }

        // Resetting makes each special type apply to only one GetTheTalk call.
        talkType = TalkType.Normal;
        textString = getRandomString(textString);
        // Template text holds a literal backslash-n pair, which is turned into real line breaks
        // here.
        return textString.Replace("\\n", System.Environment.NewLine);
    }

    public static void SetTalkType(TalkType toTalkType)
    {
        // The open and return types are sticky: once set, later types are ignored until GetTheTalk
        // clears them. Setting TwoDayOpenGame and then GetGift leaves TwoDayOpenGame.
        switch (talkType) {
            case TalkType.OneDayOpenGame:
            case TalkType.TwoDayOpenGame:
            case TalkType.MoreDayOpenGame:
            case TalkType.oneDayIntervalOpen:
            case TalkType.moreDayIntervalOpen:
                return ;
        }
        talkType = toTalkType;
    }

    static string getRandomString(string str)
    {
        // Variants are separated by |||, and one is chosen uniformly. StringSplitOptions.None
        // keeps empty pieces, so a string without the separator, even an empty one, comes back
        // unchanged.
        string[] strTemp = str.Split(new string[1]{ "|||" }, System.StringSplitOptions.None);
        return strTemp[Random.Range(0, strTemp.Length)];
    }
}
