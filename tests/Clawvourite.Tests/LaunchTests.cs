/*
 * Launches a game with console output captured, then checks the objects, log lines and first-run
 * defaults that the launch sets up.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchSetsUpPlatformObjectSoundAndGameManager()
    {
        TestGame.Reset();
        var output = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            var gm = TestGame.Launch();
            TestGame.Frames(70);
        }
        finally
        {
            System.Console.SetOut(console);
        }

        // The platform object created at launch carries both sound components.
        var app = GameObject.Find("__mtapplication__");
        Assert.NotNull(app.GetComponent<Sound2D>());
        Assert.NotNull(app.GetComponent<Sound3D>());
        Assert.NotNull(GameManager.Instance);
        Assert.Contains("GameManager.Awake", output.ToString());
        Assert.Contains("RemoteSettingsUpadated", output.ToString());
        // "Error" must not appear anywhere in the output captured during launch and the following
        // 70 frames.
        Assert.DoesNotContain("Error", output.ToString());
        Assert.Equal(DateUtils.GetDateToday(), PlayerPrefs.GetString("installDate"));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlayDay"));
        Assert.Equal(1, GameManager.Instance.GetCurrentLevel());
        Assert.Equal(3, GameManager.Instance.GetTipHintCount());
    }
}
