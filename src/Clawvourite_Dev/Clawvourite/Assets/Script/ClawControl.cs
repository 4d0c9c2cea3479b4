/*
 * Runs one level of the claw game: it picks the claw prefab, level prefab, background and camera,
 * builds the home screen and in-level top bar, and then tracks claw uses, stars, timing and the
 * finish or retry outcome. Awake has an order to keep: InitClaw must come before LoadLevel, which
 * toggles the claw's drag object, and LoadLevel must come before InitUI, which draws claw icons
 * from the coin count it sets. Claw and level scripts report back through UseClawCoin, GetItem,
 * CheckFinish and CheckRetry. Play time and retry counts are carried across scene reloads in
 * GameManager fields, and analytics events go out on start, finish, exit and quit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using System.Diagnostics;
using TMPro;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;



/// <summary>
/// Scene controller for a level. Its state lives in the fields below and is rebuilt on every scene
/// load, since retrying reloads the Game scene.
/// </summary>
public class ClawControl : MonoBehaviour
{
    /// <summary>
    /// Claws granted at the start of the level, the sum of the three star thresholds set in
    /// LoadLevel. The starting 5 only matters before LoadLevel runs.
    /// </summary>
    private int fullCoin = 5;
    /// <summary>
    /// Claws still available. It counts down in UseClawCoin, and CheckRetry treats 0 or less as out
    /// of claws.
    /// </summary>
    [HideInInspector]
    public int leftCoin = 5;
    /// <summary>
    /// Starts at 3 and is lowered only by CheckStar, to 2 and then to 1. It never goes below 1, so
    /// finishing always shows at least one star.
    /// </summary>
    private int leftStar = 3; // 剩余星星数

    private Button mBackBtn;
    private Button mRetryBtn;
    private Button mTipsBtn;
    private GameObject mTipsWatchAdGo;
    private GameObject mTipsFreeCountGo;
    private Text mTipFreeCountNumText;

    private Claw clawScript;

    public DailyBonus dailyBonus;
    public Tips tipsScript;
    public FlyTextUI flyTextUI;
    public Finish finishAScript;
    public Finish finishBScript;
    [HideInInspector]
    public Finish finishScript;
    public RetryUI retryScript;
    public ClothUI clothScript;

    /// <summary>
    /// Set by GetItem once the target is caught. It stops the play timer in Update and decides the
    /// outcome in CheckFinish.
    /// </summary>
    private bool isFinishTarget;

    /** 关卡ID */
    public int levelNo;
    public GameObject mLevelGo;
    public LevelConfig mLevelConfig;

    public GameObject mTopUICanvasGo;
    private Animator mTopUICanvasAnimator;
    private GameObject mUILayer;

    public GameObject mHomeUIGo;
    private Animator mHomeAnimator;
    private Text mTotalCoinNum;

    /// <summary>
    /// Seconds spent on this level. Awake seeds it from GameManager.lastPlayTime, so time from
    /// earlier failed attempts adds up across retries.
    /// </summary>
    private float finishLevelTime;
    /// <summary>
    /// Counts claw uses in this attempt only, for analytics.
    /// </summary>
    private int useCoinCount; // 通关时用了几个夹子

    public bool isDebugLevel = false;

    [HideInInspector]
    public bool isTutorial = false;
    /// <summary>
    /// True only while the player is on a tutorial level that is also their current level and the
    /// first tutorial animation has not finished. Dragging is blocked until then.
    /// </summary>
    private bool isFirstTutorial = false;
    public TargetTip targetTip;
    private CinemachineVirtualCamera zoomInCam; // 选中对象后的推镜头
    private GameObject mClothHitGo;

    [HideInInspector]
    public bool isFinishShow;

    /// <summary>
    /// Counts tutorial animation events. Only the first one changes anything.
    /// </summary>
    private int tutorialCount;

    private void Awake()
    {
        // Resets the time scale, because ZoomInCam slows time to 0.2 and a scene reload does not
        // undo that.
        Time.timeScale = 1;
        GameApplication.Instance.ShowBanner(false);

        // Must run before LoadLevel, which reads clawScript.dragGo.
        InitClaw();

        // Runs before InitUI. It only needs the inspector-assigned mTopUICanvasGo, not the buttons
        // that InitUI looks up.
        ShowTipsHint();

        if (Singleton<GameManager>.Instance.IsFinishTypeLandscape())
        {
            finishScript = finishBScript;
        }
        else
        {
            finishScript = finishAScript;
        }

        // A ChooseLevelNo of 0 means no level was picked, so the current level is played. The
        // number is stored back afterwards so that retries and UnlockLevel use the same level.
        int loadLevelNo = Singleton<GameManager>.Instance.ChooseLevelNo;
        if (loadLevelNo == 0)
        {
            loadLevelNo = Singleton<GameManager>.Instance.GetCurrentLevel();
        }
        levelNo = loadLevelNo;

        // Removes any "Level" object left in the scene before instantiating, so later lookups by
        // that name find the new one.
        ClearLevel();
        LoadLevel();

        Singleton<GameManager>.Instance.ChooseLevelNo = levelNo;

        InitBg();
        InitHomeUI();
        InitUI();

        // Takes the carried-over time and clears the GameManager copy, so it is only added once.
        finishLevelTime = Singleton<GameManager>.Instance.lastPlayTime;
        Singleton<GameManager>.Instance.lastPlayTime = 0f;

        if (Singleton<GameManager>.Instance.retryCount >= 3)
        {
            TipButtonFlyAnimation();
        }

        // The bonus flag is stored per day, because the key includes today's date. A value of 0
        // means nothing has been granted today.
        int todayBonus = PlayerPrefs.GetInt("dayBouns" + DateUtils.GetDateToday(), 0);
        if (todayBonus == 0)
        {
            bool dailyBonusShow = Singleton<GameManager>.Instance.IsShowDailyBonus();
            if (dailyBonusShow)
            {
                dailyBonus.gameObject.SetActive(true);
            }
            else
            {
                // Cycles the reward index through 1..7 by play day. TotalPlayDay 1 gives 1, 7
                // gives 7, 8 gives 1 again, and 9 gives 2.
                int dayBonusIdx = (PlayerPrefs.GetInt("TotalPlayDay", 1) - 1) % 7 + 1;
                LaunchGiftTemplate launchGiftTem = LaunchGiftTemplate.Tem(dayBonusIdx.ToString());
                // When the daily panel is not shown, an item-type gift for the day is granted
                // silently if it is still locked, and the day is marked as done. Other gift types
                // leave the flag at 0.
                if (launchGiftTem.type == "item" && Singleton<GameManager>.Instance.GetItemLockState(launchGiftTem.itemKey) != GameManager.LockType.Unlock)
                {
                    Singleton<GameManager>.Instance.UnlockItem(launchGiftTem.itemKey, true);
                    PlayerPrefs.SetInt("dayBouns" + DateUtils.GetDateToday(), 1);
                }
            }
        }
    }

    private void Start()
    {
        // On the first entry, the game waits for the player to tap the home screen
        // (OnHomeStartClick) before the tutorial and target tip appear.
        if (!Singleton<GameManager>.Instance.isFirstInGame)
        {
            StartGame();
        }
    }

    private void StartGame()
    {
        ShowTutorial(true);
        ShowTargetTip();
    }

    private void OnDestroy()
    {
        // Skips the unsubscribe when GameManager reports the application is quitting, so the
        // singleton is not reached during shutdown.
        if (!Singleton<GameManager>.applicationIsQuitting)
        {
            Singleton<GameManager>.Instance.onCoinChangeEvent -= RefreshCoin;
        }
    }

    #region UI相关
    /**
     * 初始化界面UI
     */
    private void InitUI()
    {
        CandyUtils.AutoSetLabel(mTopUICanvasGo);

        mTopUICanvasAnimator = mTopUICanvasGo.GetComponent<Animator>();
        // On the first entry, the top bar stays off screen until OnHomeStartClick plays its "In"
        // animation.
        if (Singleton<GameManager>.Instance.isFirstInGame)
        {
            mTopUICanvasAnimator.Play("TopUICanvas@StayOut");
        }
        else
        {
            mTopUICanvasAnimator.Play("TopUICanvas@StayIn");
        }

        mBackBtn = CandyUtils.FindGameObject("TopUICanvas", "Back").GetComponent<Button>();
        mBackBtn.onClick.AddListener(OnBackClick);
        mBackBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

        mRetryBtn = CandyUtils.FindGameObject("TopUICanvas", "Retry").GetComponent<Button>();
        mRetryBtn.onClick.AddListener(OnRetryClick);
        mRetryBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

        mTipsBtn = CandyUtils.FindGameObject("TopUICanvas", "Tips").GetComponent<Button>();
        mTipsBtn.onClick.AddListener(OnTipsClick);
        mTipsWatchAdGo = CandyUtils.FindGameObject(mTipsBtn.gameObject, "TipsWatchAd");
        mTipsFreeCountGo = CandyUtils.FindGameObject(mTipsBtn.gameObject, "Count");
        mTipFreeCountNumText = CandyUtils.FindGameObject(mTipsFreeCountGo, "num").GetComponent<Text>();
        mTipsBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

        CandyUtils.FindGameObject("TopUICanvas", "LevelNum").GetComponent<Text>().text = "LEVEL " + levelNo;

        // A retry after a hint was used comes back with both hint indicators hidden. Tapping Tips
        // then goes to the last branch of OnTipsClick and shows tips directly. The flag is cleared
        // so it applies to one reload only.
        if (Singleton<GameManager>.Instance.isRetryAndTipWatched)
        {
            mTipsWatchAdGo.SetActive(false);
            mTipsFreeCountGo.SetActive(false);
            Singleton<GameManager>.Instance.isRetryAndTipWatched = false;
        }
        else
        {
            // Otherwise the button shows the free hint count while any remain, and the watch-ad
            // badge when there are none.
            if (Singleton<GameManager>.Instance.GetTipHintCount() > 0)
            {
                mTipFreeCountNumText.text = Singleton<GameManager>.Instance.GetTipHintCount().ToString();
                mTipsWatchAdGo.SetActive(false);
                mTipsFreeCountGo.SetActive(true);
            }
            else
            {
                mTipsWatchAdGo.SetActive(true);
                mTipsFreeCountGo.SetActive(false);
            }
        }

        mUILayer = CandyUtils.FindGameObject("TopUICanvas", "uiLayer");

        GameObject clawCountGo = CandyUtils.FindGameObject("TopUICanvas", "clawcount");
        // Shows one icon per remaining claw, up to four. The fifth icon is always hidden.
        for (int i = 1; i <= 5; i++)
        {
            GameObject one = CandyUtils.FindGameObject(clawCountGo, "claw_" + i);
            if (i <= leftCoin)
            {
                one.SetActive(true);
            }
            else
            {
                one.SetActive(false);
            }
            if (i == 5)
            {
                one.SetActive(false);
            }
        }

        // With five claws, four icons are shown and the fourth carries the count "2", which stands
        // for the two claws it covers. UseClawCoin changes this to "1" after the first use.
        if (fullCoin == 5)
        {
            GameObject clawNumGo = CandyUtils.FindGameObject(CandyUtils.FindGameObject(clawCountGo, "claw_4"), "num");
            Text clawNumText = clawNumGo.GetComponent<Text>();
            clawNumText.text = 2 + "";
            clawNumGo.SetActive(true);
        }

        RectTransform uiLayerRect = mUILayer.GetComponent<RectTransform>();
    }

    /**
     * 初始化主界面UI
     */
    private void InitHomeUI()
    {
        GameObject goMask = CandyUtils.FindGameObject(mHomeUIGo, "mask");
        goMask.GetComponent<Button>().onClick.AddListener(OnHomeStartClick);
        GameObject goChooseLevel = CandyUtils.FindGameObject(mHomeUIGo, "chooselevel");
        goChooseLevel.GetComponent<Button>().onClick.AddListener(OnChooseLevelClick);
        GameObject goCloth = CandyUtils.FindGameObject(mHomeUIGo, "Cloth");
        goCloth.GetComponent<Button>().onClick.AddListener(OnClothClick);
        mClothHitGo = CandyUtils.FindGameObject(goCloth, "hint");

        // The wardrobe button plays its hint animation and shows a badge when GameManager reports
        // an item can be bought.
        if (Singleton<GameManager>.Instance.CheckCanBuyItemByIcon())
        {
            goCloth.GetComponent<Animator>().Play("Cloth@Hint");
            mClothHitGo.SetActive(true);
        }
        else
        {
            goCloth.GetComponent<Animator>().Play("Cloth@Idle");
            mClothHitGo.SetActive(false);
        }

        mTotalCoinNum = CandyUtils.FindGameObject(mHomeUIGo, "totalCoinNum").GetComponent<Text>();
        // Subscribes so the total coin label follows GameManager's coin changes. OnDestroy removes
        // this subscription.
        Singleton<GameManager>.Instance.onCoinChangeEvent += RefreshCoin;
        RefreshCoin();

        Singleton<GameManager>.Instance.GetCurrentBG();

        goMask.AddComponent<ButtonSoundEffect>().sound = "general_click";
        goChooseLevel.AddComponent<ButtonSoundEffect>().sound = "general_click";
        goCloth.AddComponent<ButtonSoundEffect>().sound = "general_click";

        mHomeAnimator = mHomeUIGo.GetComponent<Animator>();
        Text tapToPlayText = CandyUtils.FindGameObject(mHomeUIGo, "taptoplay").GetComponent<Text>();

        tapToPlayText.text = StringTemplate.Tem("home:taptoplay").text;

        // The home screen appears only on the first entry. On a retry or a level chosen from the
        // menu it is turned off and play starts in Start.
        if (Singleton<GameManager>.Instance.isFirstInGame)
        {
            mHomeAnimator.Play("Home@In");
        }
        else
        {
            mHomeUIGo.SetActive(false);
        }
    }

    private void OnHomeStartClick()
    {
        mHomeAnimator.Play("Home@Out");
        mTopUICanvasAnimator.Play("TopUICanvas@In");
        // Starts the first attempt from the home screen. It does the same as StartGame and also
        // records the start in analytics and in GameManager's play counters.
        ShowTutorial(true);
        ShowTargetTip();
        Singleton<GameManager>.Instance.isFirstInGame = false;

        GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object>()
        {
            {"level", levelNo },
            {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
            {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
            {"type", "home" }
        });

        Singleton<GameManager>.Instance.playcountBeforeEnterbackground++;
        Singleton<GameManager>.Instance.playCountBeforeFinishAd++;
    }

    private void OnChooseLevelClick()
    {
        Singleton<GameManager>.Instance.isFirstInGame = false;
        Loading.Instance.LoadScene(Loading.Scene.ChooseLevel, 1);
    }

    private void OnClothClick()
    {
        clothScript.Show(ClothUI.ShowPlace.Home);
    }
    #endregion

    #region 模型初始化
    private void InitClaw()
    {
        int clawIdx = Singleton<GameManager>.Instance.GetCurrentClaw();
        // The claw prefab depends on the claw the player has selected.
        GameObject clawGo = Object.Instantiate(Resources.Load<GameObject>("Perfabs/Claw/claw" + clawIdx));
        clawGo.name = "claw";

        clawScript = clawGo.GetComponent<Claw>();

        GameObject lineGo = CandyUtils.FindGameObject(clawGo, "line");

        CinemachineVirtualCamera moveCamera = CandyUtils.FindGameObject("Camera", "MoveCam").GetComponent<CinemachineVirtualCamera>();
        CinemachineVirtualCamera notMoveCamera = CandyUtils.FindGameObject("Camera", "notMoveCam").GetComponent<CinemachineVirtualCamera>();
        
        // The cast keeps the division from being done in integers. A 2340x1080 screen gives about
        // 2.17, so the moving camera follows the claw line. A 1920x1080 screen gives about 1.78,
        // so the fixed camera is used.
        if (((float)Screen.height / Screen.width) >= 2)
        {
            moveCamera.Follow = lineGo.transform;
            moveCamera.enabled = true;
            notMoveCamera.enabled = false;
        }
        else
        {
            moveCamera.enabled = false;
            notMoveCamera.enabled = true;
        }
    }

    private void InitBg()
    {
        int bigLevel = Singleton<GameManager>.Instance.GetBigLevelByLevelNo(levelNo);
        // A big level of -1 falls back to 1, so a background is still loaded. LoadLevel uses the
        // same fallback for the mask sprites.
        if (bigLevel == -1)
        {
            bigLevel = 1;
        }
        GameObject bgGo = CandyUtils.InstantiatePrefab("Perfabs/Bg/bg" + bigLevel);
        if (bgGo)
        {
            bgGo.name = "bg";
        }
    }
    #endregion

    #region 关卡初始化
    [ContextMenu("ClearLevel"), ExecuteInEditMode]
    public void ClearLevel()
    {
        mLevelGo = GameObject.Find("Level");
        if (mLevelGo != null)
        {
            // DestroyImmediate lets this also run from the editor context menu, outside play mode.
            Object.DestroyImmediate(mLevelGo);
            mLevelGo = null;
        }
    }

    [ContextMenu("LoadLevel"), ExecuteInEditMode]
    public void LoadLevel()
    {
        // The level number the player sees is mapped to the prefab that is actually loaded. The
        // tutorial checks below and analytics use this mapped number.
        int realLevelNo = Singleton<GameManager>.Instance.GetRealLevel(levelNo);
        mLevelGo = CandyUtils.InstantiatePrefab("Perfabs/Level/Level" + realLevelNo);
        mLevelGo.name = "Level";
        mLevelGo.transform.position = new Vector3(0, 2.5f, 0);

        mLevelConfig = mLevelGo.GetComponent<LevelConfig>();

        // The claw budget is the sum of the three star thresholds. For example, thresholds of 1, 1
        // and 1 give three claws, and CheckStar counts stars down from those same values.
        leftCoin = mLevelConfig.star1 + mLevelConfig.star2 + mLevelConfig.star3;
        fullCoin = leftCoin;

        // These mapped levels show a tutorial. Only on the player's current level is it the first
        // tutorial, with dragging off until TutorialAnimationCount turns it on. On a replayed
        // level the tutorial shows but dragging is allowed right away.
        switch (realLevelNo)
        {
            case 1:
            case 3:
            case 17:
            case 41:
            case 47:
            case 53:
            case 65:
            case 71:
                {
                    if (Singleton<GameManager>.Instance.GetCurrentLevel() == levelNo)
                    {
                        isTutorial = true;
                        isFirstTutorial = true;
                        clawScript.dragGo.SetActive(false);
                    }
                    else
                    {
                        isTutorial = true;
                        isFirstTutorial = false;
                        clawScript.dragGo.SetActive(true);
                    }
                }
                break;
            default:
                {
                    isTutorial = false;
                    clawScript.dragGo.SetActive(true);
                }
                break;
        }

        ChangeChooseTarget();
        Singleton<GameManager>.Instance.SetLastPlayLevel(levelNo);

        // Every object tagged "mask" that has a SpriteRenderer gets the ground mask sprite for
        // this level's big level.
        GameObject[] maskLayers = GameObject.FindGameObjectsWithTag("mask");
        int bigLevel = Singleton<GameManager>.Instance.GetBigLevelByLevelNo(levelNo);
        if (bigLevel == -1)
        { 
            bigLevel = 1;
        }
        foreach (var maskLayer in maskLayers)
        {
            SpriteRenderer sr = maskLayer.GetComponent<SpriteRenderer>();
            if (sr)
            {
                sr.sprite = Resources.Load<Sprite>("GameTexture/Inlevel/levelObject/ground/mask" + bigLevel);
            }
        }
    }

    #endregion

    #region 目标和镜头相关
    /*
     * 镜头切换
     */
    private void ChangeChooseTarget()
    {
        // The zoom camera is aimed at the level's "target" object now, but it stays off until
        // ZoomInCam turns it on.
        GameObject target = CandyUtils.FindGameObject(mLevelGo, "target");
        zoomInCam = CandyUtils.FindGameObject("Camera", "ZoomInCam").GetComponent<CinemachineVirtualCamera>();
        zoomInCam.m_Follow = target.transform;
        zoomInCam.enabled = false;
    }

    private void ShowTargetTip()
    {
        targetTip.ShowTip();
    }

    public void HideTipEffect()
    {
        // Clears GameManager's stored screenshot texture and cancels any pending ShowTargetTip
        // before hiding the tip.
        Singleton<GameManager>.Instance.m_lastScreenShotTexture = null;

        CancelInvoke("ShowTargetTip");
        targetTip.HideTip();
    }
    #endregion

    #region 金币使用与星星管理
    /**
     * 显示使用金币的动效
     */
    public void ShowUsingClawUI()
    {
        // The icon name comes from the claw count before it is used. With 5 claws this is claw_5,
        // which InitUI hides, so no animation plays.
        if (leftCoin > 0)
        {
            GameObject clawGo = CandyUtils.FindGameObject("TopUICanvas", "claw_" + leftCoin);
            if (clawGo.activeInHierarchy)
            {
                Animator ani = clawGo.GetComponent<Animator>();
                ani.Play("clawusing");
            }
        }
    }

    /**
     * 使用金币
     */
    public void UseClawCoin()
    {
        // The decrement happens before CheckStar, so the star thresholds are compared with the
        // count left after this claw.
        leftCoin--;
        useCoinCount++;
        Singleton<GameManager>.Instance.retryUseCoinCount++;
        CheckStar();
        if (leftCoin >= 0 && useCoinCount != 0)
        {
            // On the first of five claws the fourth icon's counter drops from 2 to 1. The claw_5
            // lookup below finds a hidden icon and skips the animation. The next use then animates
            // claw_4.
            if (fullCoin == 5 && leftCoin == 4)
            {
                GameObject clawNumGo = CandyUtils.FindGameObject(CandyUtils.FindGameObject("TopUICanvas", "claw_4"), "num");
                Text clawNumText = clawNumGo.GetComponent<Text>();
                clawNumText.text = 1 + "";
            }
            // The icon for the claw just used is leftCoin + 1. For example, going from 3 to 2
            // claws animates claw_3.
            GameObject clawGo = CandyUtils.FindGameObject("TopUICanvas", "claw_" + (leftCoin + 1));
            if (clawGo.activeInHierarchy)
            {
                Animator ani = clawGo.GetComponent<Animator>();
                ani.Play("clawdown");
            }
        }
    }

    /**
     * 通过使用的金币数量匹配对应的星星
     */
    public void CheckStar()
    {
        // With thresholds of 1, 1 and 1, star2limit is 2 and star1limit is 1. At 2 claws left the
        // third star falls (3 to 2). At 1 left the second star falls (2 to 1). At 0 nothing more
        // changes.
        int star2limit = mLevelConfig.star2 + mLevelConfig.star1;
        int star1limit = mLevelConfig.star1;
        if (leftCoin > star2limit)
        {
            return;
        }
        else
        {
            if (leftCoin > star1limit)
            {
                // The leftStar checks make each star animation start only once, even though this
                // runs on every claw use.
                if (leftStar > 2)
                {
                    leftStar = 2;
                    Animator ani = CandyUtils.FindGameObject("TopUICanvas", "star3").GetComponent<Animator>();
                    ani.enabled = true;
                }
            }
            else
            {
                if (leftStar > 1)
                {
                    leftStar = 1;
                    Animator ani = CandyUtils.FindGameObject("TopUICanvas", "star2").GetComponent<Animator>();
                    ani.enabled = true;
                }
            }
        }
    }
    #endregion

    #region 过关相关
    public void GetItem()
    {
        isFinishTarget = true;
        // Invoke counts scaled time. If ZoomInCam has set the time scale to 0.2, this 1.5 second
        // delay lasts about 7.5 real seconds.
        Invoke("CheckFinish", 1.5f);
        HideTutorial();
        CancelInvoke("ShowTargetTip");
        targetTip.HideTip();
    }

    public void ZoomInCam()
    {
        zoomInCam.enabled = true;
        // Slows the whole game to 0.2 speed. Awake puts it back to 1 on the next scene load.
        Time.timeScale = 0.2f;
    }

    public void CheckFinish()
    {
        if (isFinishShow)
        {
            return;
        }

        // If no target was caught, the tutorial and target tip come back after 2 seconds. The
        // tutorial goes through the parameterless overload, because Invoke can only call methods
        // without arguments.
        if (isFinishTarget)
        {
            HideTutorial();
            isFinishShow = true;
            if (retryScript)
            {
                Destroy(retryScript.gameObject);
            }

            GameApplication.Instance.UnityAnalyticsCustom("levelfinish", new Dictionary<string, object>()
            {
                {"level", levelNo },
                {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
                {"star", leftStar },
                {"claw", useCoinCount  },
                {"time", Mathf.RoundToInt(finishLevelTime) },
                {"hint", mTipsWatchAdGo.activeSelf || mTipsFreeCountGo.activeSelf ? 0 : 1 },
                {"retry", Singleton<GameManager>.Instance.retryCount }
            });

            finishScript.Show(leftStar);
            GameObject.Find("TopUICanvas").SetActive(false);
            HideLevelObject();

            // A stored value of -1 means the level was never finished before, which sends
            // firstfinish. Because -1 is also below 3, a first clear with three stars sends
            // first3star as well.
            int lastStarNum = PlayerPrefs.GetInt("UnlockLevel" + levelNo, -1);
            if (lastStarNum == -1)
            {
                GameApplication.Instance.UnityAnalyticsCustom("firstfinish", new Dictionary<string, object>()
                {
                    {"level", levelNo },
                    {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                    {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
                    {"star", leftStar },
                    {"claw", useCoinCount  },
                    {"time", Mathf.RoundToInt(finishLevelTime) },
                    {"hint", mTipsWatchAdGo.activeSelf || mTipsFreeCountGo.activeSelf ? 0 : 1 },
                    {"retry", Singleton<GameManager>.Instance.retryCount }
                });
            }
            if (lastStarNum < 3 && leftStar == 3)
            {
                GameApplication.Instance.UnityAnalyticsCustom("first3star", new Dictionary<string, object>()
                {
                    {"level", levelNo },
                    {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                    {"star", leftStar },
                    {"claw", useCoinCount  },
                    {"time", Mathf.RoundToInt(finishLevelTime) },
                    {"hint", mTipsWatchAdGo.activeSelf || mTipsFreeCountGo.activeSelf ? 0 : 1 },
                    {"retry", Singleton<GameManager>.Instance.retryCount }
                });
            }

            // Unlocks using ChooseLevelNo, which Awake set equal to levelNo.
            Singleton<GameManager>.Instance.UnlockLevel(Singleton<GameManager>.Instance.ChooseLevelNo, leftStar);

            SampleSound2D.PlayEffect("finish_in");
            SampleSound2D.StopEffect("claw_down");

            // Clears GameManager's retry state once the level is finished.
            Singleton<GameManager>.Instance.ResetRetryInfo();
        }
        else
        {
            Invoke("ShowTutorial", 2f);
            Invoke("ShowTargetTip", 2f);
        }
    }

    /**
     * 检查重试
     */
    public void CheckRetry()
    {
        if (isFinishShow)
        {
            return;
        }

        // Runs after a claw attempt. When no claws are left, the retry panel opens and the elapsed
        // time is saved so a retry keeps counting from it.
        if (leftCoin <= 0)
        {
            HideTutorial();
            Singleton<GameManager>.Instance.lastPlayTime = finishLevelTime;
            retryScript.Show();
        }
    }
    #endregion

    private void OnBackClick()
    {
        GameApplication.Instance.UnityAnalyticsCustom("levelexit", new Dictionary<string, object>()
        {
            {"level", levelNo },
            {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
            {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
            {"type", "menu" },
            {"claw", useCoinCount  },
            {"time", Mathf.RoundToInt(finishLevelTime) }
        });

        SampleSound2D.StopEffect("claw_down");
        // Turns off the claw script so it stops handling input while the menu scene loads.
        clawScript.enabled = false;
        Singleton<GameManager>.Instance.ResetRetryInfo();
        Singleton<GameManager>.Instance.ShowBackToChooseLevelInterstitialAd();
        Loading.Instance.LoadScene(Loading.Scene.ChooseLevel, 1);
    }

    private void OnRetryClick()
    {
        // Ignores taps that come within 0.5 seconds of the last retry.
        if (!CandyUtils.CanClick("retry", 0.5f))
        {
            return;
        }

        // Both indicators hidden means a hint was used on this attempt. The flag keeps them hidden
        // after the reload, and InitUI clears it.
        if (!mTipsWatchAdGo.activeSelf && !mTipsFreeCountGo.activeSelf)
        {
            Singleton<GameManager>.Instance.isRetryAndTipWatched = true;
        }

        Singleton<GameManager>.Instance.retryCount++;

        if (mTipsWatchAdGo.activeSelf || mTipsFreeCountGo.activeSelf)
        {
            GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object>()
            {
                {"level", levelNo },
                {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
                {"type", "retry" }
            });
        }
        else
        {
            GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object>()
            {
                {"level", levelNo },
                {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                {"type", "hint" }
            });
        }

        // Saves the elapsed time so the reloaded level keeps counting from it.
        Singleton<GameManager>.Instance.lastPlayTime = finishLevelTime;
        Loading.Instance.LoadScene(Loading.Scene.Game, 2);
        SampleSound2D.StopEffect("claw_down");
        clawScript.enabled = false;
    }


    private void OnTipsClick()
    {
        // Three states: the watch-ad badge needs a finished rewarded video, the count badge uses
        // up a free hint, and with neither shown the tips appear at no cost.
        if (mTipsWatchAdGo.activeSelf)
        {
            if (GameApplication.Instance.IsIncentivizedAdAvailable())
            {
                GameApplication.Instance.ShowIncentivizedAd((ret) =>
                {
                    // The reward callback gets true only for a finished video. In that case the
                    // tips are shown and the ad badge is hidden, which moves later taps to the
                    // no-cost branch.
                    if (ret)
                    {
                        GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>()
                        {
                            { "level", levelNo },
                            { "realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                            {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
                            { "type", "hint" },
                            { "action", "finish" },
                        });

                        if (tipsScript)
                        {
                            tipsScript.ShowTips();
                            mTipsWatchAdGo.SetActive(false);
                        }
                    }
                    else
                    {
                        GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>()
                        {
                            { "level", levelNo },
                            { "realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                            {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
                            { "type", "hint" },
                            { "action", "fail" },
                            { "reason", "usercancel" },
                            { "network", Application.internetReachability.ToString() }
                        });
                        Debug.Log("UnFinishVideoAds");
                    }
                });
            }
            else
            {
                GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>()
                {
                    { "level", levelNo },
                    { "realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
                    { "type", "hint" },
                    { "action", "fail" },
                    { "reason", "notready" },
                    { "network", Application.internetReachability.ToString() }
                });
                Debug.Log("no video load");
                flyTextUI.ShowTip("tip:noads");
            }
        }
        else if (mTipsFreeCountGo.activeSelf)
        {
            // Shows tips only if GameManager confirms a free hint was used up. Otherwise it shows
            // the same message as the no-ad case.
            if (Singleton<GameManager>.Instance.UseTipHint())
            {
                if (tipsScript)
                {
                    tipsScript.ShowTips();
                    mTipsFreeCountGo.SetActive(false);
                }
            }
            else
            {
                flyTextUI.ShowTip("tip:noads");
            }
        }
        else
        {
            tipsScript.ShowTips();
        }
    }

    #region 教学
    // Invoke("ShowTutorial") 只能调用无参方法: 失败后再次显示教学
    public void ShowTutorial()
    {
        ShowTutorial(false);
    }

    public void ShowTutorial(bool isfirst)
    {
        if (isTutorial)
        {
            GameObject tutorialGo = CandyUtils.FindGameObject(mLevelGo, "tutorial");
            if (tutorialGo)
            {
                SpriteRenderer tutorialSpriteRenderer = CandyUtils.FindGameObject(tutorialGo, "hint").GetComponent<SpriteRenderer>();
                if (tutorialSpriteRenderer)
                {
                    tutorialSpriteRenderer.sprite = Resources.Load<Sprite>("GameTexture/tutorial/calw" + Singleton<GameManager>.Instance.GetCurrentClaw());
                }

                tutorialGo.SetActive(true);
                // The animation callback is added only while no claw has been used. Later calls
                // after a miss show the tutorial again without adding another handler, and
                // HideTutorial removes it.
                if (leftCoin == fullCoin)
                {
                    tutorialGo.GetComponent<AnimationEventCallback>().onAnimationEventCallback += TutorialAnimationCount;
                }

                // The no-control overlay appears only on the first display of a first tutorial,
                // while dragging is still blocked.
                if (isFirstTutorial & isfirst)
                {
                    CandyUtils.FindGameObject(tutorialGo, "notcontrol").SetActive(true);
                }
                else
                {
                    CandyUtils.FindGameObject(tutorialGo, "notcontrol").SetActive(false);
                }

                TextMeshPro tutorialTip = CandyUtils.FindGameObject(tutorialGo, "tip:tutorial").GetComponent<TextMeshPro>();
                tutorialTip.text = StringTemplate.Tem("tip:tutorial").text;
            }
        }
    }

    /**
     * 第一次播放教学动效后的回调
     */
    public void TutorialAnimationCount()
    {
        tutorialCount++;
        // Only the first animation event has an effect. It turns dragging on and, for a first
        // tutorial, plays the overlay's exit animation and clears the first-tutorial state.
        if (tutorialCount == 1)
        {
            clawScript.dragGo.SetActive(true);

            if (isFirstTutorial)
            {
                GameObject notcontrol = CandyUtils.FindGameObject(CandyUtils.FindGameObject(mLevelGo, "tutorial"), "notcontrol");
                Animator notcontrolAnimator = notcontrol.GetComponent<Animator>();
                notcontrolAnimator.Play("nocontrol@out");
                isFirstTutorial = false;
            }
        }
    }

    public void HideTutorial()
    {
        if (isTutorial)
        {
            // Cancels any tutorial scheduled by CheckFinish so it does not appear again after the
            // result.
            CancelInvoke("ShowTutorial");
            GameObject tutorialGo = CandyUtils.FindGameObject(mLevelGo, "tutorial");
            if (tutorialGo)
            {
                tutorialGo.SetActive(false);
                tutorialGo.GetComponent<AnimationEventCallback>().onAnimationEventCallback -= TutorialAnimationCount;
            }
        }
    }
    #endregion

    #region other
    public void ShowTipsHint()
    {
        // Turns on the Tips button animation once this level's run of retries has used at least 3
        // claws or been retried at least 3 times.
        if (Singleton<GameManager>.Instance.retryUseCoinCount >= 3 || Singleton<GameManager>.Instance.retryCount >= 3)
        {
            CandyUtils.FindGameObject(mTopUICanvasGo, "Tips").GetComponent<Animator>().enabled = true;
        }
    }

    public void TipButtonFlyAnimation()
    {
        Animator ani = CandyUtils.FindGameObject(mTopUICanvasGo, "Tips").GetComponent<Animator>();
        ani.Play("Tips@hint3");
    }

    private void HideLevelObject()
    {
        // Finds objects by name, so it depends on the "claw" object from InitClaw, the "Level"
        // object from LoadLevel, and a "waterLayer" object in the scene.
        SpriteRenderer[] clawsrs = GameObject.Find("claw").GetComponentsInChildren<SpriteRenderer>();
        SpriteRenderer[] levelsrs = GameObject.Find("Level").GetComponentsInChildren<SpriteRenderer>();
        SpriteRenderer[] watersrs = GameObject.Find("waterLayer").GetComponentsInChildren<SpriteRenderer>();
        ParticleSystem[] particlesrs = GameObject.Find("waterLayer").GetComponentsInChildren<ParticleSystem>();
        LineRenderer[] lines = GameObject.Find("Level").GetComponentsInChildren<LineRenderer>();

        foreach (var item in clawsrs)
        {
            // Each sprite fades to alpha 0 over 0.6 seconds. Particle systems are turned off
            // instead of faded.
            DOTween.ToAlpha(delegate
            {
                return item.color;
            }, delegate (Color x)
            {
                item.color = x;
            }, 0, 0.6f);
        }

        foreach (var item in levelsrs)
        {
            DOTween.ToAlpha(delegate
            {
                return item.color;
            }, delegate (Color x)
            {
                item.color = x;
            }, 0, 0.6f);
        }

        foreach (var item in watersrs)
        {
            DOTween.ToAlpha(delegate
            {
                return item.color;
            }, delegate (Color x)
            {
                item.color = x;
            }, 0, 0.6f);
        }

        foreach (var item in particlesrs)
        {
            item.gameObject.SetActive(false);
        }

        foreach (var item in lines)
        {
            DOTween.ToAlpha(delegate
            {
                return item.material.color;
            }, delegate (Color x)
            {
                item.material.color = x;
            }, 0, 0.6f);
        }
    }

    public void RefreshCoin()
    {
        mTotalCoinNum.text = Singleton<GameManager>.Instance.GetCurrentCoin().ToString();
    }

    void Update()
    {
        // The timer runs until the target is caught, including the time before the home screen is
        // tapped.
        if (!isFinishTarget)
        {
            finishLevelTime += Time.deltaTime;
        }
    }

    private void OnApplicationQuit()
    {
        // Sends the exit event with the same level fields as OnBackClick, plus the retry count,
        // typed as a close.
        GameApplication.Instance.UnityAnalyticsCustom("levelexit", new Dictionary<string, object>()
        {
            {"level", levelNo },
            {"realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) },
            {"levelType", Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B" },
            {"type", "close" },
            {"claw", useCoinCount  },
            {"time", Mathf.RoundToInt(finishLevelTime) },
            {"retry", Singleton<GameManager>.Instance.retryCount }
        });
    }
    #endregion
}
