/*
 * Checks the config tables that ConfigManager loads. English is the default, and each template
 * class finds rows by key with known values and row counts. A language-convert hook switches the
 * tables to Chinese and changes what AutoSetLabel writes. The test also covers decimals read under
 * a comma-decimal culture, the two-part Tem overloads, prefix filtering with Lis, and day counting
 * with DateUtils.diffDay.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConfigTests
{
    [Fact]
    public void EnglishTablesLoadForEveryTemplate()
    {
        TestGame.Reset();

        Assert.Equal("english", CandyUtils.GetLanguage());
        Assert.Equal("Pink Claw", ItemTemplate.Tem("claw:2").name);
        Assert.Equal(200, ItemTemplate.Tem("claw:2").coin);
        // These row counts pin the table sizes, so adding or removing data rows fails them.
        Assert.Equal(24, ItemTemplate.Dic().Count);
        Assert.Equal("target:6", LaunchGiftTemplate.Tem("6").itemKey);
        Assert.Equal(7, LaunchGiftTemplate.Lis().Count);
        Assert.Equal(100, LevelCountGiftTemplate.Tem("16").coinNum);
        Assert.Equal(9, LevelCountGiftTemplate.Dic().Count);
        Assert.Equal(29, LevelTemplate.Tem("4").startLevel);
        Assert.Equal(9, LevelTemplate.Lis().Count);
        Assert.Equal(100, RealLevelTemplate.Dic().Count);
        Assert.Equal("Audio/bgm1", SoundTemplate.Tem("bgm1").ClipPath);
        Assert.True(SoundTemplate.Tem("bgm1").IsLoop);
        Assert.Equal(0.25f, SpinGiftTemplate.Tem("1:1").ratio);
        Assert.Equal("Tap to play", StringTemplate.Tem("home:taptoplay").text);
    }

    [Fact]
    public void ChineseTablesThroughLanguageConvert()
    {
        TestGame.Reset();
        ConfigManager.onLanguageConvert = language => "chinese";
        // The hook is set first and Reset follows, so the tables reload with the Chinese language.
        ConfigManager.Reset();

        Assert.Equal("粉色爪子", ItemTemplate.Tem("claw:2").name);
        var home = new GameObject("Home");
        var label = new GameObject("@chooselevel:name9").AddComponent<Text>();
        label.transform.SetParent(home.transform);
        CandyUtils.AutoSetLabel(home);
        Assert.Equal("鲸鱼王国", label.text);

        // The hook is static. It is cleared and the tables reloaded, and the final lookup checks
        // that English is back.
        ConfigManager.onLanguageConvert = null;
        ConfigManager.Reset();
        Assert.Equal("Whale Kingdom", StringTemplate.Tem("@chooselevel:name9").text);
    }

    [Fact]
    public void DecimalsReadTheSameUnderACommaDecimalCulture()
    {
        TestGame.Reset();
        var culture = CultureInfo.CurrentCulture;
        // In de-DE the comma is the decimal separator and '.' is the group separator, so a
        // culture-dependent parse would not read these values as 0.5 and 0.125.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(0.5f, SoundTemplate.Tem("bgm1").volume);
            Assert.Equal(0.125f, SpinGiftTemplate.Tem("1:2").ratio);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TemJoinsKeysAndLisFiltersByPrefix()
    {
        TestGame.Reset();

        // The two-part overloads join their parts with ':' and return the same cached row object.
        // For example, ("claw", 2) becomes "claw:2", and (2, 1) becomes "2:1".
        Assert.Same(ItemTemplate.Tem("claw:2"), ItemTemplate.Tem("claw", 2));
        Assert.Same(SpinGiftTemplate.Tem("2:1"), SpinGiftTemplate.Tem(2, 1));
        Assert.Equal(6, ItemTemplate.Lis("bg").Count);
        // Every row that Lis("bg") returns has a key beginning with "bg:".
        Assert.All(ItemTemplate.Lis("bg"), item => Assert.StartsWith("bg:", item.key));
        Assert.Equal(13, StringTemplate.Lis("@Whale").Count);
    }

    [Fact]
    public void DiffDayAcrossMonthAndYearEnd()
    {
        // Counting Jan 31, Feb 1 and Feb 2 gives 3. Because 2024 is a leap year, Feb 28 to Mar 1
        // passes through Feb 29 and gives 2. Across the year end, the count is 1.
        Assert.Equal(3, DateUtils.diffDay("2024-01-30", "2024-02-02"));
        Assert.Equal(2, DateUtils.diffDay("2024-02-28", "2024-03-01"));
        Assert.Equal(1, DateUtils.diffDay("2023-12-31", "2024-01-01"));
    }
}
