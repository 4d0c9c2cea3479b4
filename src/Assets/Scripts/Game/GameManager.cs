/*
 * Keeps player progress in PlayerPrefs and exposes it through a singleton. Each level's best stars
 * are stored under "UnlockLevel"+n, where -1 means never finished; totalStar, FinishLevelCount and
 * per big level sums are cached totals rebuilt from those keys. Coins, hints, item lock states and
 * chosen items are also stored there. Awake rebuilds the totals before the current level and level
 * gift checks, which read them, then records today's open count to pick a greeting talk type and
 * loads remote settings that enable and pace interstitial ads. Pause and quit handlers add to the
 * day's play time and play count, which SendLastDayInfo reports and clears on the next day's first
 * launch.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;
using Random = UnityEngine.Random;
using System;

public class GameManager : Singleton<GameManager>
{
    public delegate void OnCoinChangeEvent();

    public delegate void OnItemUnlockEvent(string itemKey);

    public enum ItemType
    {
        Claw,
        Target,
        Bg
    }

    public enum LockType
    {
        Unlock,
        IapLock,
        CoinLock,
        CoinAndIapLock,
        LevelGift,
        LaunchGift,
        Spin
    }

    /// <summary>
    /// Upper bound for level numbers: GetCurrentLevel clamps to it, and star counting scans levels
    /// 1 to this value.
    /// </summary>
    [HideInInspector] public const int SMALL_LEVEL_COUNT = 100;
    /// <summary>
    /// Big levels are the LevelTemplate keys 1 to this value, summed in CountBigLevelTotalStar.
    /// </summary>
    public const int BIG_LEVEL_CONUT = 9;

    /// <summary>
    /// Entries follow the ItemType order: Claw 9, Target 9, Bg 6.
    /// </summary>
    [HideInInspector] public static int[] ItemCountByType = new int[] { 9, 9, 6 };

    [HideInInspector] public Texture2D m_lastScreenShotTexture;

    public int ChooseLevelNo;

    [HideInInspector] public bool isFirstInGame = true;

    public bool isRetryAndTipWatched;

    public int retryCount = 0;
    public int retryUseCoinCount = 0;
    /// <summary>
    /// playcountBeforeEnterbackground is added to DayPlayCount on pause or quit and reset on
    /// resume.
    /// </summary>
    public float lastPlayTime = 0;
    public int playcountBeforeEnterbackground = 0;
    public int playCountBeforeFinishAd = 0;
    /// <summary>
    /// Realtime of the last resume, or 0 before any resume. Play time is measured from this value.
    /// </summary>
    private float playtimeBeforeEnterbackground = 0;

    public bool isBackToBigLevelChoose = false;


    public OnItemUnlockEvent onItemUnlockEvent;

    /// <summary>
    /// These initial values hold only until the first remote update; there the
    /// interstitial1_intervaltime fallback is 300, not 45.
    /// </summary>
    private bool isEnableAds = false;
    private int startlevel = 5;
    private int interstitial1_intervaltime = 45;
    private int interstitial1_levelCount = 5;

    private int interstitial2_intervaltime = 300;
    private int interstitial2_intervalcount = 4;
    private int interstitial3_intervalcount = 2;

    public bool isLevelTypeA = false;

    public bool isFinishLandscape = true;

    public OnCoinChangeEvent onCoinChangeEvent;

    /// <summary>
    /// Realtime of the last finish or resume interstitial. It starts at 0, so the first interval is
    /// measured from startup.
    /// </summary>
    private float FinishInterstitialAdIntervalTime = 0;
    float gamePauseTime = 0;
    int gamePauseCount = 0;
    int backToChooseCount = 0;
    bool isInBackground = false;

    /// <summary>
    /// Star totals must be recounted before CheckCurrentLevel and CheckLevelGiftGet, which read
    /// totalStar and FinishLevelCount.
    /// </summary>
    private void Awake()
    {
        CountTotalStar();
        CheckCurrentLevel();
        CheckLevelGiftGet();

        SampleSound2D.PlayBackground("bgm1", 0.5f);
        SetOpenGameState();
        InitRemoteConfig();
        Debug.Log("GameManager.Awake");
        // The coroutine forces another update after two seconds and then calls the handler
        // directly, so the remote values are read at least once whether or not the Updated event
        // fired.
        StartCoroutine(WaitToInitRemoteSetting());
    }


    void Start()
    {
    }


    void InitRemoteConfig()
    {
        // The handler is subscribed before ForceUpdate, so the update it triggers reaches it.
        RemoteSettings.Updated += OnRemoteSettingsUpadated;
        RemoteSettings.ForceUpdate();
    }

    void OnRemoteSettingsUpadated()
    {
        startlevel = RemoteSettings.GetInt("interstitial1_startlevel", 5);
        interstitial1_intervaltime = RemoteSettings.GetInt("interstitial1_intervaltime", 300);
        interstitial1_levelCount = RemoteSettings.GetInt("interstitial1_levelCount", 5);

        interstitial2_intervaltime = RemoteSettings.GetInt("interstitial2_intervaltime", 300);
        interstitial2_intervalcount = RemoteSettings.GetInt("interstitial2_intervalcount", 4);

        interstitial3_intervalcount = RemoteSettings.GetInt("interstitial3_intervalcount", 2);

        isFinishLandscape = RemoteSettings.GetBool("isFinishLandscape", true);
        isEnableAds = RemoteSettings.GetBool("isEnableAds", false);

        isLevelTypeA = RemoteSettings.GetBool("isLevelTypeA", false);

        Debug.Log("RemoteSettingsUpadated" + " :interstitial1_intervaltime" + interstitial1_intervaltime);
    }

    IEnumerator WaitToInitRemoteSetting()
    {
        yield return new WaitForSeconds(2);
        RemoteSettings.ForceUpdate();
        yield return null;
        OnRemoteSettingsUpadated();
    }

    /// <summary>
    /// The key named by today's date string holds how many times the game was opened today. On the
    /// first open of a day the previous day is reported before PlayedDay and TotalPlayDay are
    /// advanced, so the report carries the old values. The talk type follows the open count. On a
    /// first open it depends on whether yesterday and the day before have non-zero open counts.
    /// </summary>
    void SetOpenGameState()
    {
        var today = DateUtils.GetDateToday();
        var openCount = PlayerPrefs.GetInt(today, 0);
        if (openCount == 0)
        {
            if (PlayerPrefs.GetString("installDate", "") == "")
            {
                PlayerPrefs.SetString("installDate", today);
            }


            SendLastDayInfo();


            // PlayedDay is the day difference since installDate plus one, while TotalPlayDay
            // counts only days on which the game was opened.
            int playDayCount = DateUtils.diffDay(PlayerPrefs.GetString("installDate"), DateUtils.GetDateToday()) + 1;
            PlayerPrefs.SetInt("PlayedDay", playDayCount);
            int totalPlayDayCount = PlayerPrefs.GetInt("TotalPlayDay", 0) + 1;
            PlayerPrefs.SetInt("TotalPlayDay", totalPlayDayCount);
        }

        openCount++;
        PlayerPrefs.SetInt(today, openCount);

        if (openCount == 1)
        {
            // This flag defaults to 1 and is cleared here, so this branch runs only on the first
            // open after install.
            if (PlayerPrefs.GetInt("IsFirstDayAfterInstall", 1) == 1)
            {
                PlayerPrefs.SetInt("IsFirstDayAfterInstall", 0);
                TargetTalk.SetTalkType(TargetTalk.TalkType.OneDayOpenGame);
                return;
            }
            else
            {
                // A zero open count for yesterday means no launch that day. With both days missed
                // the talk type is moreDayIntervalOpen; with only yesterday missed it is
                // oneDayIntervalOpen.
                if (PlayerPrefs.GetInt(DateUtils.GetDateTodayBeforeOrAfter(-1), 0) == 0)
                {
                    if (PlayerPrefs.GetInt(DateUtils.GetDateTodayBeforeOrAfter(-2), 0) == 0)
                    {
                        TargetTalk.SetTalkType(TargetTalk.TalkType.moreDayIntervalOpen);
                        return;
                    }
                    else
                    {
                        TargetTalk.SetTalkType(TargetTalk.TalkType.oneDayIntervalOpen);
                        return;
                    }
                }
                else
                {
                    if (PlayerPrefs.GetInt(DateUtils.GetDateTodayBeforeOrAfter(-2), 0) > 0)
                    {
                        TargetTalk.SetTalkType(TargetTalk.TalkType.MoreDayOpenGame);
                        return;
                    }
                    else
                    {
                        TargetTalk.SetTalkType(TargetTalk.TalkType.TwoDayOpenGame);
                        return;
                    }
                }
            }
        }
        else if (openCount == 2)
        {
            TargetTalk.SetTalkType(TargetTalk.TalkType.OpenGame_2);
        }
        else if (openCount == 3)
        {
            TargetTalk.SetTalkType(TargetTalk.TalkType.OpenGame_3);
        }
        else if (openCount == 4)
        {
            TargetTalk.SetTalkType(TargetTalk.TalkType.OpenGame_4);
        }
        else if (openCount > 4)
        {
            TargetTalk.SetTalkType(TargetTalk.TalkType.OpenGame_more);
        }
    }

    /// <summary>
    /// Returns on the very first launch, when TotalPlayDay is still 0 and there is no previous day.
    /// It reads isLevelTypeA from RemoteSettings because Awake runs this before
    /// OnRemoteSettingsUpadated has set the field. The daily time and count are zeroed after
    /// sending, so each day is reported once.
    /// </summary>
    void SendLastDayInfo()
    {
        var totalPlayDay = PlayerPrefs.GetInt("TotalPlayDay", 0);
        if (totalPlayDay == 0)
        {
            return;
        }

        var installDate = PlayerPrefs.GetString("installDate");
        var Day = PlayerPrefs.GetInt("PlayedDay", 0);

        var dayPlayTime = PlayerPrefs.GetInt("DayPlayTime", 0);


        var EndLevel = PlayerPrefs.GetString("EndLevel", "");

        var DayPlayCount = PlayerPrefs.GetInt("DayPlayCount", 0);

        var starnum = GetTotalStar();
        isLevelTypeA = RemoteSettings.GetBool("isLevelTypeA", false);

        var dic = new Dictionary<string, object>();

        dic.Add("DayCount", totalPlayDay);
        dic.Add("Day", Day);
        dic.Add("DayPlayTime", dayPlayTime);
        dic.Add("FinishLevelCount", DayPlayCount);
        dic.Add("level", GetCurrentLevel());
        dic.Add("realLevel", GetRealLevel(GetCurrentLevel()));
        dic.Add("starnum", starnum);
        dic.Add("coin", GetCurrentCoin());
        dic.Add("levelType", isLevelTypeA ? "A" : "B");

        GameApplication.Instance.UnityAnalyticsCustom("lastPlay", dic);


        PlayerPrefs.SetInt("DayPlayTime", 0);
        PlayerPrefs.SetInt("DayPlayCount", 0);
    }


    public void Share()
    {
        GameApplication.Instance.Share(StringTemplate.Tem("Share:Text1").text,
            Singleton<GameManager>.Instance.m_lastScreenShotTexture);
    }


    /// <summary>
    /// If the current level already has a stored result, is below 100, and the next level is
    /// unlocked, the level advances by exactly one step.
    /// </summary>
    void CheckCurrentLevel()
    {
        var currentLevel = GetCurrentLevel();
        if (PlayerPrefs.GetInt("UnlockLevel" + currentLevel, -1) >= 0 && SMALL_LEVEL_COUNT > currentLevel &&
            IsLevelUnlock(currentLevel + 1))
        {
            PlayerPrefs.SetInt("CurrentLevel", currentLevel + 1);
        }
    }

    /// <summary>
    /// A gift keyed by level L is granted once FinishLevelCount is greater than L and its
    /// "levelgift"+L flag is 0. For example, with 10 finished levels, key "9" is granted and key
    /// "10" is not. Items are unlocked without showing UI, and other gift types add coins.
    /// </summary>
    void CheckLevelGiftGet()
    {
        var finishLevelCount = GetFinishLevelCount();
        foreach (var levelGiftItem in LevelCountGiftTemplate.Lis())
        {
            int level = -1;
            int.TryParse(levelGiftItem.key, out level);
            if (level < finishLevelCount && level != -1 &&
                PlayerPrefs.GetInt("levelgift" + level, 0) == 0)
            {
                if (levelGiftItem.type == "item")
                {
                    UnlockItem(levelGiftItem.itemKey, false);
                }
                else
                {
                    AddCoin(levelGiftItem.coinNum, "levelgift", true);
                }

                PlayerPrefs.SetInt("levelgift" + level, 1);
            }
        }
    }

    public int GetCurrentLevel()
    {
        var currentLevel = PlayerPrefs.GetInt("CurrentLevel", 1);
        if (currentLevel > SMALL_LEVEL_COUNT)
        {
            currentLevel = SMALL_LEVEL_COUNT;
        }

        return currentLevel;
    }


    /// <summary>
    /// Maps a level number through RealLevelTemplate, using the A or B column as chosen by the
    /// remote isLevelTypeA flag.
    /// </summary>
    public int GetRealLevel(int levelNo)
    {
        var result = 0;
        var realLevelTemplate = RealLevelTemplate.Tem(levelNo.ToString());
        if (isLevelTypeA)
        {
            result = realLevelTemplate.realLevelA;
        }
        else
        {
            result = realLevelTemplate.realLevelB;
        }

        return result;
    }


    public int GetCurrentBigLevel()
    {
        return GetBigLevelByLevelNo(GetCurrentLevel());
    }

    public int GetLastPlayLevel()
    {
        return PlayerPrefs.GetInt("LastPlayLevel", 1);
    }

    public int GetLastPlayBigLevel()
    {
        return GetBigLevelByLevelNo(GetLastPlayLevel());
    }

    public void SetLastPlayLevel(int level)
    {
        PlayerPrefs.SetInt("LastPlayLevel", level);
    }

    public int GetTotalStar()
    {
        return PlayerPrefs.GetInt("totalStar", 0);
    }

    /// <summary>
    /// Sums the best stars of every level whose stored value is not -1, and counts those levels as
    /// finished. The results are cached in PlayerPrefs for the getters, then the per big level sums
    /// are rebuilt.
    /// </summary>
    public void CountTotalStar()
    {
        int totalStar = 0;
        int finishLevelCount = 0;
        for (int i = 1; i <= SMALL_LEVEL_COUNT; i++)
        {
            if (PlayerPrefs.GetInt("UnlockLevel" + i, -1) != -1)
            {
                finishLevelCount++;
                totalStar += PlayerPrefs.GetInt("UnlockLevel" + i, 0);
            }
        }

        PlayerPrefs.SetInt("totalStar", totalStar);
        PlayerPrefs.SetInt("FinishLevelCount", finishLevelCount);
        CountBigLevelTotalStar();
    }

    public int GetFinishLevelCount()
    {
        return PlayerPrefs.GetInt("FinishLevelCount", 0);
    }

    /// <summary>
    /// Unplayed levels read as 0 here, so they add nothing to a big level's sum.
    /// </summary>
    public void CountBigLevelTotalStar()
    {
        int totleStar = 0;
        for (int i = 1; i <= BIG_LEVEL_CONUT; i++)
        {
            totleStar = 0;
            LevelTemplate template = LevelTemplate.Tem(i.ToString());
            for (int j = template.startLevel; j <= template.endLevel; j++)
            {
                totleStar += PlayerPrefs.GetInt("UnlockLevel" + j, 0);
            }

            PlayerPrefs.SetInt("bigLevel" + i, totleStar);
        }
    }

    public int GetBigLevelStar(int bigLevelNo)
    {
        return PlayerPrefs.GetInt("bigLevel" + bigLevelNo, 0);
    }

    /// <summary>
    /// Stars are written only when they beat the stored value. Since an unplayed level holds -1, a
    /// first finish with 0 stars is still recorded. The current level then moves one step if it was
    /// the finished level, and the while loop skips ahead past levels already finished. For
    /// example, current 5 with 6 and 7 already finished: the if moves to 6, the loop moves to 7 and
    /// then 8, and it stops because 8 has no result.
    /// </summary>
    public void UnlockLevel(int level, int star)
    {
        int unlockStar = PlayerPrefs.GetInt("UnlockLevel" + level, -1);

        if (star > unlockStar)
        {
            PlayerPrefs.SetInt("UnlockLevel" + level, star);
            CountTotalStar();
            GameAchievement.Instance.CheckAchievement(level);
            GameAchievement.Instance.SubmitTopScore();
        }

        int currentLevel = GetCurrentLevel();
        if (level == currentLevel)
        {
            if (currentLevel < SMALL_LEVEL_COUNT && IsLevelUnlock(currentLevel + 1))
            {
                currentLevel++;
            }

            PlayerPrefs.SetInt("CurrentLevel", currentLevel);
        }

        while (PlayerPrefs.GetInt("UnlockLevel" + currentLevel, -1) != -1 && IsLevelUnlock(currentLevel + 1) &&
               currentLevel < SMALL_LEVEL_COUNT)
        {
            currentLevel++;
        }

        PlayerPrefs.SetInt("CurrentLevel", currentLevel);
    }


    /// <summary>
    /// A level is playable when totalStar reaches its big level's needStar and it is either the big
    /// level's first level or the level before it has a stored result. Levels outside every range
    /// return false.
    /// </summary>
    public bool IsLevelUnlock(int level)
    {
        var BigLevel = GetBigLevelByLevelNo(level);
        if (BigLevel == -1)
        {
            return false;
        }

        var active = LevelTemplate.Tem(BigLevel.ToString());
        var needStar = active.needStar;
        var starLevel = active.startLevel;
        var endLevel = active.endLevel;
        if (GetTotalStar() >= needStar)
        {
            if (level == starLevel)
            {
                return true;
            }

            if (PlayerPrefs.GetInt("UnlockLevel" + (level - 1), -1) != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the key of the first LevelTemplate whose startLevel to endLevel range contains
    /// levelNo, or -1 when none does.
    /// </summary>
    public int GetBigLevelByLevelNo(int levelNo)
    {
        foreach (var itemPair in LevelTemplate.Dic())
        {
            if (itemPair.Value.startLevel <= levelNo && itemPair.Value.endLevel >= levelNo)
            {
                return int.Parse(itemPair.Key);
            }
        }

        return -1;
    }


    /// <summary>
    /// Stars still missing to reach the big level's needStar, never negative. For example, needStar
    /// 30 with 25 stars gives 5, and 40 stars gives 0.
    /// </summary>
    public int GetUnlockNeedStar(int level)
    {
        var BigLevel = GetBigLevelByLevelNo(level);
        var needStar = LevelTemplate.Tem(BigLevel.ToString()).needStar;
        int totalStar = GetTotalStar();
        int result = needStar - totalStar;
        if (result < 0)
        {
            result = 0;
        }

        return result;
    }


    /// <summary>
    /// An item never written reads as CoinAndIapLock. States are stored as the enum's int value
    /// under "LockState"+key.
    /// </summary>
    public LockType GetItemLockState(string itemKey)
    {
        return (LockType) PlayerPrefs.GetInt(String.Format("LockState{0}", itemKey), (int) LockType.CoinAndIapLock);
    }

    /// <summary>
    /// Unlocking an already unlocked item does nothing. With isShowGet false, as in level gift
    /// grants, the item is unlocked and logged without the UI or onItemUnlockEvent.
    /// </summary>
    public void UnlockItem(string itemKey, bool isShowGet = true)
    {
        if (GetItemLockState(itemKey) == LockType.Unlock)
        {
            return;
        }

        PlayerPrefs.SetInt(String.Format("LockState{0}", itemKey), (int) LockType.Unlock);



        GameApplication.Instance.UnityAnalyticsCustom("unlockItem", new Dictionary<string, object>()
        {
            {"key", itemKey},
            {
                "locktype", ItemTemplate.Tem(itemKey).LockType
            }
        });

        if (isShowGet)
        {
            GetClothUI.GetItem(itemKey);
            onItemUnlockEvent?.Invoke(itemKey);
        }
    }

    /// <summary>
    /// Hint and coin gifts are always granted. An item gift that is already unlocked returns before
    /// the gift UI is shown and before the "levelgift"+key flag is set.
    /// </summary>
    public void UnlockLevelGift(int level)
    {
        var gift = Gift.GetGiftByLevel(level);
        if (gift.type == "hint")
        {
            AddTipHintCount(gift.hintNum);
        }
        else if (gift.type == "coin")
        {
            AddCoin(gift.coinNum, "levelGift", true);
        }
        else if (gift.type == "item")
        {
            if (GetItemLockState(gift.itemKey) == LockType.Unlock)
            {
                return;
            }

            PlayerPrefs.SetInt(String.Format("LockState{0}", gift.itemKey), (int) LockType.Unlock);


            GameApplication.Instance.UnityAnalyticsCustom("unlockItem", new Dictionary<string, object>()
            {
                {"key", gift.itemKey},
                {
                    "locktype", ItemTemplate.Tem(gift.itemKey).LockType
                }
            });
        }

        GetLevelGiftUI.GetItem(gift);
        PlayerPrefs.SetInt("levelgift" + gift.key, 1);
    }

    public int GetCurrentItemNo(ItemType itemtype)
    {
        switch (itemtype)
        {
            case ItemType.Claw:
                return GetCurrentClaw();
            case ItemType.Target:
                return GetCurrentTarget();
            case ItemType.Bg:
                return GetCurrentBG();
        }

        // Reached only for ItemType values outside the three cases, and defaults to item 1.
        return 1;
    }

    public void SetCurrentItemNo(ItemType itemtype, int itemNo)
    {
        switch (itemtype)
        {
            case ItemType.Claw:
                SetCurrentClaw(itemNo);
                TargetTalk.SetTalkType(TargetTalk.TalkType.ChangeClaw);
                break;
            case ItemType.Target:
                SetCurrentTarget(itemNo);
                TargetTalk.SetTalkType(TargetTalk.TalkType.ChangeTarget);
                break;
            case ItemType.Bg:
                SetCurrentBG(itemNo);
                TargetTalk.SetTalkType(TargetTalk.TalkType.ChangeBg);
                break;
        }
    }

    public int GetCurrentClaw()
    {
        return PlayerPrefs.GetInt("CurrentClawNo", 1);
    }

    public void SetCurrentClaw(int clawNo)
    {
        PlayerPrefs.SetInt("CurrentClawNo", clawNo);

        GameApplication.Instance.UnityAnalyticsCustom("itemChoose", new Dictionary<string, object>()
        {
            {"type", "claw"},
            {"itemKey", "claw:" + clawNo},
        });
    }

    public int GetCurrentTarget()
    {
        return PlayerPrefs.GetInt("CurrentTarget", 1);
    }

    public void SetCurrentTarget(int targetNo)
    {
        PlayerPrefs.SetInt("CurrentTarget", targetNo);
        GameApplication.Instance.UnityAnalyticsCustom("itemChoose", new Dictionary<string, object>()
        {
            {"type", "target"},
            {"itemKey", "target:" + targetNo},
        });
    }

    public int GetCurrentBG()
    {
        return PlayerPrefs.GetInt("CurrentBG", 1);
    }

    /// <summary>
    /// When the LevelChoose scene is active, its GameScript object is told to redraw the background
    /// immediately.
    /// </summary>
    public void SetCurrentBG(int bgNo)
    {
        PlayerPrefs.SetInt("CurrentBG", bgNo);
        if (SceneManager.GetActiveScene().name == "LevelChoose")
        {
            var obj = GameObject.Find("GameScript");
            if (obj)
            {
                obj.GetComponent<LevelChoose>().ChangeBg();
            }
        }

        GameApplication.Instance.UnityAnalyticsCustom("itemChoose", new Dictionary<string, object>()
        {
            {"type", "bg"},
            {"itemKey", "bg:" + bgNo},
        });
    }

    public int GetCurrentCoin()
    {
        return PlayerPrefs.GetInt("TotalCoin", 0);
    }

    /// <summary>
    /// addCoinNum may be negative, which subtracts coins; analytics are sent only for positive
    /// amounts. Listeners are notified only when changeImmediately is true.
    /// </summary>
    public void AddCoin(int addCoinNum, string reason, bool changeImmediately = false)
    {
        var totalCoin = GetCurrentCoin();
        totalCoin += addCoinNum;
        PlayerPrefs.SetInt("TotalCoin", totalCoin);
        if (addCoinNum > 0)
        {
            GameApplication.Instance.UnityAnalyticsCustom("coin", new Dictionary<string, object>() {
                {"addnum",addCoinNum},
                {"total",totalCoin},
                {"reason",reason}

            });
        }
        if (onCoinChangeEvent != null && changeImmediately)
        {
            onCoinChangeEvent.Invoke();
        }
    }

    /// <summary>
    /// Refuses without changing the balance when the cost exceeds it; for example, 50 coins against
    /// a cost of 60 returns false. On success listeners are always notified.
    /// </summary>
    public bool UseCoin(int useCoinNum, string reason = "")
    {
        var totalCoin = GetCurrentCoin();
        if (useCoinNum > totalCoin)
        {
            return false;
        }
        else
        {
            PlayerPrefs.SetInt("TotalCoin", totalCoin - useCoinNum);
            if (onCoinChangeEvent != null)
            {
                onCoinChangeEvent.Invoke();
            }

            GameApplication.Instance.UnityAnalyticsCustom("coin", new Dictionary<string, object>() {
                {"usenum",useCoinNum},
                {"total",totalCoin - useCoinNum},
                {"reason",reason}

            });
            return true;
        }
    }

    /// <summary>
    /// True as soon as any locked item that can be bought with coins costs no more than the current
    /// balance.
    /// </summary>
    public bool CheckCanBuyItemByIcon()
    {
        var totalCoin = GetCurrentCoin();

        foreach (var item in ItemTemplate.Lis())
        {
            if (GetItemLockState(item.key) != LockType.Unlock)
            {
                var type = (LockType)item.LockType;
                if (type == LockType.CoinLock || type == LockType.CoinAndIapLock)
                {
                    if (totalCoin >= item.coin)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void ResetRetryInfo()
    {
        retryCount = 0;
        retryUseCoinCount = 0;
        isRetryAndTipWatched = false;
    }

    /// <summary>
    /// On pause, the seconds since the last resume (or startup) and the plays since then are added
    /// to the daily totals, and the pause is counted and time-stamped for the resume interstitial.
    /// On resume, the interstitial check runs first, then the play counters restart.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        isInBackground = pause;
        if (pause)
        {
            int time = Mathf.RoundToInt(Time.realtimeSinceStartup - playtimeBeforeEnterbackground);
            PlayerPrefs.SetInt("DayPlayTime",
                PlayerPrefs.GetInt("DayPlayTime", 0) + time);
            PlayerPrefs.SetInt("DayPlayCount",
                PlayerPrefs.GetInt("DayPlayCount", 0) + playcountBeforeEnterbackground);

            GameApplication.Instance.UnityAnalyticsCustom("background", new Dictionary<string, object>()
            {
                {"level",GetCurrentLevel()},
                {"realLevel",GetRealLevel(GetCurrentLevel())},
                {"time",time},
                 {"starnum", GetTotalStar()},
                {"playcount",playcountBeforeEnterbackground},
                {"day",PlayerPrefs.GetInt("TotalPlayDay",0)},
                {"levelType",isLevelTypeA?"A":"B"}
            });


            gamePauseCount++;
            gamePauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            ShowResumeInterstitialAd();
            playcountBeforeEnterbackground = 0;
            playtimeBeforeEnterbackground = Time.realtimeSinceStartup;
        }
    }

    //当应用关闭时调用  
    void OnApplicationQuit()
    {
        // After a pause the interval was already counted, so quitting from the background adds
        // nothing a second time.
        if (isInBackground)
            return;
        int time = Mathf.RoundToInt(Time.realtimeSinceStartup - playtimeBeforeEnterbackground);
        PlayerPrefs.SetInt("DayPlayTime", PlayerPrefs.GetInt("DayPlayTime", 0) + time);
        PlayerPrefs.SetInt("DayPlayCount",
            PlayerPrefs.GetInt("DayPlayCount", 0) + playcountBeforeEnterbackground);
    }

    public int GetTipHintCount()
    {
        // A player who has never changed the hint count starts with 3.
        return PlayerPrefs.GetInt("TipHintCount", 3);
    }

    public void AddTipHintCount(int addNum = 1)
    {
        var hintNum = GetTipHintCount() + addNum;
        PlayerPrefs.SetInt("TipHintCount", hintNum);
    }


    public bool UseTipHint()
    {
        var hintNum = GetTipHintCount();
        if (hintNum >= 1)
        {
            hintNum--;
            PlayerPrefs.SetInt("TipHintCount", hintNum);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Requires ads enabled and the current level at least startlevel. An ad is shown when the
    /// interval has elapsed or when the play count is strictly above the limit. For example, with a
    /// 45 second interval, the last ad at 100s, now 130s, and 6 plays against a limit of 5, an ad
    /// is shown. Both counters then reset.
    /// </summary>
    public void ShowFinishInterstitialAd()
    {
        if (!isEnableAds)
        {
            return;
        }

        if (startlevel > GetCurrentLevel())
        {
            return;
        }

        var passTime = Time.realtimeSinceStartup - FinishInterstitialAdIntervalTime;
        if (passTime >= interstitial1_intervaltime || playCountBeforeFinishAd > interstitial1_levelCount)
        {
            FinishInterstitialAdIntervalTime = Time.realtimeSinceStartup;
            playCountBeforeFinishAd = 0;
            GameApplication.Instance.ShowInterstitialAd();
            GameApplication.Instance.UnityAnalyticsCustom("interstitial", new Dictionary<string, object>()
            {
                {"level", ChooseLevelNo},
                {"realLevel",GetRealLevel(ChooseLevelNo)},
                {"levelType",Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B"},
                {"type","finish"},
                {"action","start"}
            });

            Debug.Log("ShowFinishInterstitialAd" + " passTime:" + passTime + " playCountBeforeFinishAd:" +
                      playCountBeforeFinishAd +
                      " interstitial1_levelCount:" + interstitial1_levelCount + " interstitial1_intervaltime:" +
                      interstitial1_intervaltime);
        }
    }

    /// <summary>
    /// gamePauseTime is stamped on every pause, so the time check measures how long the app stayed
    /// in the background. The pause count check fires after enough pauses since the last resume ad.
    /// Showing one also resets the finish ad timer and count, so a finish ad cannot follow right
    /// after.
    /// </summary>
    public void ShowResumeInterstitialAd()
    {
        if (!isEnableAds)
        {
            return;
        }

        if ((Time.realtimeSinceStartup - gamePauseTime >= interstitial2_intervaltime || gamePauseCount >= interstitial2_intervalcount))
        {
            gamePauseTime = Time.realtimeSinceStartup;
            gamePauseCount = 0;

            FinishInterstitialAdIntervalTime = Time.realtimeSinceStartup;
            playCountBeforeFinishAd = 0;
            GameApplication.Instance.ShowInterstitialAd();
            GameApplication.Instance.UnityAnalyticsCustom("interstitial", new Dictionary<string, object>()
            {
                {"level", ChooseLevelNo},
                {"realLevel",GetRealLevel(ChooseLevelNo)},
                {"levelType",Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B"},
                {"type","background"},
                  {"action","start"}
            });
        }
    }

    /// <summary>
    /// Shows an ad on every interstitial3_intervalcount-th return to level choose. Returns are
    /// counted only while ads are enabled.
    /// </summary>
    public void ShowBackToChooseLevelInterstitialAd()
    {
        if (!isEnableAds)
        {
            return;
        }

        backToChooseCount++;
        if (backToChooseCount >= interstitial3_intervalcount)
        {
            backToChooseCount = 0;

            GameApplication.Instance.ShowInterstitialAd();
            GameApplication.Instance.UnityAnalyticsCustom("interstitial", new Dictionary<string, object>()
            {
                {"level", ChooseLevelNo},
                {"realLevel",GetRealLevel(ChooseLevelNo)},
                {"levelType",Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B"},
                {"type","backtochoose"},
                  {"action","start"}
            });
        }
    }

    /// <summary>
    /// Reads RemoteSettings on each call with a fallback of false, independently of the
    /// isFinishLandscape field and its true default.
    /// </summary>
    public bool IsFinishTypeLandscape()
    {
        return RemoteSettings.GetBool("isFinishLandscape", false);
    }

    public bool IsShowDailyBonus()
    {
        return RemoteSettings.GetBool("IsShowDailyBonus", true);
    }
}
