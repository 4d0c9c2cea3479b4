/*
 * Reports achievements and a leaderboard score through Unity's Social API, gated by
 * GameApplication's leaderboardSupported flag. Start authenticates the local user, and the submit
 * methods check that authentication before reporting, logging instead when it is missing.
 * CheckAchievement maps a small level to its big level and may submit a full-star achievement, a
 * stage-finish achievement, or both. Each stage achievement stores a PlayerPrefs flag on success
 * so it is not reported twice.
 */
using UnityEngine;

public class GameAchievement : Singleton<GameAchievement>
{
    void Awake()
    {

    }

    private void Start()
    {
        // When the flag is false, authentication never starts, and each public entry point returns
        // early on the same flag.
        if (GameApplication.Instance.leaderboardSupported == false)
        {
            return;
        }
        UnityEngine.Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Success to authenticate");
            }
            else Debug.Log("Failed to authenticate");
        });
    }

    void ReportAchievement()
    {
        if (GameApplication.Instance.leaderboardSupported== false)
        {
            return;
        }

        UnityEngine.Social.ReportProgress("Achievement01", 100.0, (result) =>
        {
            if (result)
                Debug.Log("Reported achievement");
            else
                Debug.Log("Failed to report achievement");
        });
    }

    public void CheckAchievement(int smallLevelNo)
    {
        if (GameApplication.Instance.leaderboardSupported== false)
        {
            return;
        }

        // The big level number is used both to read the star total and, as a string, as the
        // LevelTemplate key.
        int bigLevelNo = GameManager.Instance.GetBigLevelByLevelNo(smallLevelNo);
        int curStar = GameManager.Instance.GetBigLevelStar(bigLevelNo);

        var temp = LevelTemplate.Tem(bigLevelNo.ToString());

        // A full-star stage needs three stars per level: with levelCount 10, curStar must be
        // exactly 30.
        if (temp.levelCount*3 == curStar)
        {
            SubmitFullAchievement(bigLevelNo);
        }

        // The finish achievement is checked only when the level being checked is the template's
        // end level and GameManager reports that level unlocked.
        if (temp.endLevel == smallLevelNo&&GameManager.Instance.IsLevelUnlock(temp.endLevel))
        {
            SubmitFinishAchievement(bigLevelNo);
        }
    }

    private void SubmitFinishAchievement(int stage)
    {
        if (GameApplication.Instance.leaderboardSupported== false)
        {
            return;
        }

        // The key for stage 3 is "IsSubmitFinishAchievement3"; it becomes 1 only in the success
        // callback, so a failed or unauthenticated attempt is retried on a later check.
        if (PlayerPrefs.GetInt("IsSubmitFinishAchievement" + stage, 0) == 1)
        {
            return;
        }

        if (UnityEngine.Social.localUser.authenticated)
        {
            UnityEngine.Social.ReportProgress("finishStage" + stage, 100.0, (bool success) =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt("IsSubmitFinishAchievement" + stage, 1);

                    Debug.Log("*** 成就进度上传  finishStage" + stage + " : success = " + success.ToString());
                }
                else
                    Debug.Log("*** 成就进度上传  finishStage" + stage + " : success = " + success.ToString());
            });
        }
        else
            Debug.Log("Failed to authenticate : finishStage" + stage);
    }

    private void SubmitFullAchievement(int stage)
    {
        if (GameApplication.Instance.leaderboardSupported== false)
        {
            return;
        }
        
        if (GameApplication.Instance.leaderboardSupported== false)
        {
            return;
        }

        // Uses the same once-per-stage PlayerPrefs pattern, under a separate key prefix and
        // achievement id.
        if (PlayerPrefs.GetInt("IsSubmitFullAchievement" + stage, 0) == 1)
        {
            return;
        }

        if (UnityEngine.Social.localUser.authenticated)
        {
            UnityEngine.Social.ReportProgress("clawtoy.stage." + stage, 100.0, (bool success) =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt("IsSubmitFullAchievement" + stage, 1);

                    Debug.Log("*** 成就进度上传  clawtoy.stage." + stage + " : success = " + success.ToString());
                }
                else
                    Debug.Log("*** 成就进度上传  clawtoy.stage." + stage + " : success = " + success.ToString());
            });
        }
        else
            Debug.Log("Failed to authenticate : clawtoy.stage." + stage);
    }

    public void SubmitTopScore()
    {

        if (GameApplication.Instance.leaderboardSupported== false)
        {
            return;
        }

          
        if (UnityEngine.Social.localUser.authenticated)
        {
            // There is no stored flag here, so the current total star count is reported again on
            // every call.
            UnityEngine.Social.ReportScore(GameManager.Instance.GetTotalStar(), "finishLevelCount", (bool success) =>
            {
                if (success)
                {
                    Debug.Log("*** 最高分上传  topscore" + GameManager.Instance.GetTotalStar());
                }
                else
                    Debug.Log("*** 最高分上传失败  topscore" + GameManager.Instance.GetTotalStar());
            });
        }
        else
            Debug.Log("Failed to authenticate :topscore");
    }
}
