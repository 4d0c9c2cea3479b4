/*
 * Builds the level-selection screen: Awake creates one button per small level and one card per big
 * level from prefabs, wires their click handlers, and fills stars, images and labels from
 * GameManager, PlayerPrefs and the level templates. The Canvas Animator's "BigLevel" bool switches
 * between the big-level list and the small-level list. ShowCurrentSmallLevel filters the small
 * buttons down to one big level and updates the progress widgets, and OnBackBigClick returns to
 * the big list. Start then positions both scroll views, and a GameManager coin event keeps the
 * cloth hint current until OnDestroy unsubscribes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelChoose : MonoBehaviour {

    /// <summary>
    /// Page size for PushInToPage's page arithmetic.
    /// </summary>
    private int levelPerPage = 6; // 每页的关卡数
    public GameObject ClothUIGo;

    /// <summary>
    /// Copied from GameManager.SMALL_LEVEL_COUNT in Awake; it bounds the small-level loops and the
    /// total-star label (levelCount * 3).
    /// </summary>
    private int levelCount;
    private GameObject smallLevelChooseGo;
    private LevelChooseScroll smallLevelChooseScroll;

    private GameObject bigLevelChooseGo;
    private GameObject bigLevelChooseScrollGo;
    public ScrollRect bigLevelChooseScrollRect;

    private GameObject mClothGo;
    private GameObject mClothHitGo;

    private GameObject mStarGo;

    private Animator levelChooseAnimator;

    private Image mProgressImage;
    private Text mProgressText;
    private Text mStarProgressText;

    /// <summary>
    /// Background spawned by the latest ShowCurrentSmallLevel call; OnBackBigClick clears it once
    /// its out animation starts.
    /// </summary>
    private GameObject smallBgGo;

    void Awake() {
        InitBg();

        GameApplication.Instance.ShowBanner(false);
        levelCount = GameManager.SMALL_LEVEL_COUNT;
        // The "BigLevel" bool on this Animator selects which list is shown: true for big levels,
        // false for small levels.
        levelChooseAnimator = GameObject.Find("Canvas").GetComponent<Animator>();
        smallLevelChooseScroll = CandyUtils.FindGameObject("Canvas", "smallLevelChoose").GetComponent<LevelChooseScroll>();
        smallLevelChooseGo = CandyUtils.FindGameObject(smallLevelChooseScroll.gameObject, "PageList");

#region 生成大关卡界面
        bigLevelChooseScrollGo = CandyUtils.FindGameObject("Canvas", "bigLevelChoose");
        bigLevelChooseScrollRect = bigLevelChooseScrollGo.GetComponent<ScrollRect>();
        bigLevelChooseGo = CandyUtils.FindGameObject(bigLevelChooseScrollGo.gameObject, "PageList");
#endregion

        int currentLevel = Singleton<GameManager>.Instance.GetCurrentLevel();
        int lastPlayLevelNo = Singleton<GameManager>.Instance.GetLastPlayLevel();
        int lastPlayBigLevel = Singleton<GameManager>.Instance.GetLastPlayBigLevel();
        int totalStar = Singleton<GameManager>.Instance.GetTotalStar();

#region 生成小关卡
        // Small levels are numbered from 1. Each button is renamed "smallLevel" + levelNo below so
        // that ShowCurrentSmallLevel can find it again.
        for (int levelNo = 1; levelNo <= levelCount; levelNo++) {
            GameObject levelGo;
            int bigLevel = Singleton<GameManager>.Instance.GetBigLevelByLevelNo(levelNo);
            int realLevelImg = Singleton<GameManager>.Instance.GetRealLevel(levelNo);
            if (Singleton<GameManager>.Instance.IsLevelUnlock(levelNo)) {
                //到达那一关
                levelGo = CandyUtils.InstantiatePrefab("Perfabs/ChooseLevel/UnlockLevel", smallLevelChooseGo);
                Button btn = levelGo.GetComponent<Button>();
                // levelGo is declared inside the loop body, so each lambda captures its own
                // button. OnPlayClick reads the level number back from that button's LevelNum
                // label.
                btn.onClick.AddListener(() => OnPlayClick(levelGo));

                // Stars are stored per level under "UnlockLevel" + levelNo. A missing key reads as
                // 0 here, the same as a level with no stars.
                int star = PlayerPrefs.GetInt("UnlockLevel" + levelNo, 0);
                // With no stars, the completion mark and all three star slots are hidden and the
                // outline is shown instead.
                if (star == 0) {
                    levelGo.transform.Find("complete").gameObject.SetActive(false);
                    levelGo.transform.Find("outline").gameObject.SetActive(true);
                    for (int i = 1; i <= 3; i++) {
                        CandyUtils.FindGameObject(levelGo, "star" + i).SetActive(false);
                    }
                }

                if (levelNo == lastPlayLevelNo) {
                    GameObject lastGo = CandyUtils.FindGameObject(levelGo, "last");
                    CandyUtils.AutoSetLabel(lastGo);
                    lastGo.SetActive(true);
                }

                // The first star slots are then switched on together with their "full" child; for
                // example, star = 2 lights star1 and star2 and leaves star3 as it was.
                for (int i = 1; i <= star; i++) {
                    GameObject parentGo = CandyUtils.FindGameObject(levelGo, "star" + i);
                    GameObject fullGo = CandyUtils.FindGameObject(parentGo, "full");
                    parentGo.SetActive(true);
                    fullGo.SetActive(true);
                }

                btn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            } else {
                //unlock by star
                levelGo = CandyUtils.InstantiatePrefab("Perfabs/ChooseLevel/LockLevel", smallLevelChooseGo);
                Text starnum = CandyUtils.FindGameObject(levelGo, "starnum").GetComponent<Text>();
                // A locked small level shows the star requirement of the big level it belongs to.
                LevelTemplate lockLevelStarTem = LevelTemplate.Tem(bigLevel);
                starnum.text = lockLevelStarTem.needStar.ToString();

                // A for-loop variable is shared by every iteration in C#. Without this copy, each
                // lambda would see the final value, levelCount + 1.
                int tempLevel = levelNo;
                Button btn = levelGo.GetComponent<Button>();
                btn.onClick.AddListener(() => OnLockSmallLevelClick(tempLevel));

                btn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            }

            Text levelTxt = CandyUtils.FindGameObject(levelGo, "LevelNum").GetComponent<Text>();
            levelTxt.text = levelNo.ToString();

            Image photoImage = CandyUtils.FindGameObject(levelGo, "photo").GetComponent<Image>();
            photoImage.sprite = LoadLevelImage(levelNo);

            levelGo.name = "smallLevel" + levelNo;

            // The board sprite is chosen by the big level, so every level in one group shares the
            // same frame.
            levelGo.GetComponent<Image>().sprite = Resources.Load<Sprite>("GameTexture/chooselevel/levelboard_" + bigLevel);
        }
#endregion
#region 大关卡界面
        for (int i = 0; i < GameManager.BIG_LEVEL_CONUT; i++) {
            // Big levels are numbered from 1. This per-iteration copy is what the click lambdas
            // capture.
            int tempBigLevelNo = i + 1;
            GameObject heroGo;
            LevelTemplate tem = LevelTemplate.Tem(tempBigLevelNo);
            int bigLevelNeedStar = tem.needStar;
            // A big level can be entered when its needStar is at most the player's total; for
            // example, needStar 30 opens with 30 stars but not with 29.
            if (bigLevelNeedStar <= totalStar) {//可进入
                heroGo = CandyUtils.InstantiatePrefab("Perfabs/ChooseLevel/UnlockBigLevel", bigLevelChooseGo);
                if (lastPlayBigLevel == i + 1) {
                    GameObject lastGo = CandyUtils.FindGameObject(heroGo, "last");
                    CandyUtils.AutoSetLabel(lastGo);
                    lastGo.SetActive(true);
                }

                Button btn = heroGo.GetComponent<Button>();
                btn.onClick.AddListener(() => OnBigLevelClick(tempBigLevelNo));

                btn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            } else {//不可进入
                heroGo = CandyUtils.InstantiatePrefab("Perfabs/ChooseLevel/LockBigLevel", bigLevelChooseGo);
                CandyUtils.AutoSetLabel(heroGo);
                Text starnum = CandyUtils.FindGameObject(heroGo, "lockstarnum").GetComponent<Text>();
                starnum.text = bigLevelNeedStar.ToString();

                Button btn = heroGo.GetComponent<Button>();
                btn.onClick.AddListener(() => OnLockBigLevelClick(tempBigLevelNo));

                btn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            }

            heroGo.GetComponent<Image>().sprite = Resources.Load<Sprite>(string.Format("GameTexture/chooselevel/biglevel/Level_{0:00}", tempBigLevelNo));
            CandyUtils.FindGameObject(heroGo, "LevelNum").GetComponent<Text>().text = string.Format("{0} - {1}", tem.startLevel, tem.endLevel);
            // Earned stars are shown over levelCount * 3, allowing three stars per level; a
            // 20-level group shows "x/60".
            CandyUtils.FindGameObject(heroGo, "starnum").GetComponent<Text>().text = string.Format("{0}/{1}", Singleton<GameManager>.Instance.GetBigLevelStar(tempBigLevelNo), tem.levelCount * 3);
            CandyUtils.FindGameObject(heroGo, "LevelName").GetComponent<Text>().text = StringTemplate.Tem(string.Format("@chooselevel:name{0}", tempBigLevelNo)).text;
            CandyUtils.FindGameObject(heroGo, "photo").GetComponent<Image>().sprite = LoadLevelImage(tem.startLevel);
            heroGo.name = "bigLevel" + tempBigLevelNo;
            // After the last big-level card, one extra MoreBigLevel card is appended at the end of
            // the list.
            if (tempBigLevelNo == GameManager.BIG_LEVEL_CONUT) {
                heroGo = CandyUtils.InstantiatePrefab("Perfabs/ChooseLevel/MoreBigLevel", bigLevelChooseGo);
                CandyUtils.AutoSetLabel(heroGo);
            }
        }

        Button btnBigLevelBack = CandyUtils.FindGameObject("Canvas", "Back").GetComponent<Button>();
        // This Back button leaves the small-level list and returns to the big-level list.
        btnBigLevelBack.onClick.AddListener(OnBackBigClick);
        btnBigLevelBack.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
#endregion

        mClothGo = CandyUtils.FindGameObject("Canvas", "Cloth");
        mClothGo.GetComponent<Button>().onClick.AddListener(OnClothClick);
        mClothHitGo = CandyUtils.FindGameObject(mClothGo, "hint");
        // The hint is set once here and set again on every coin change through RefreshCoinNum.
        CheckClothHintShow();
        mClothGo.AddComponent<ButtonSoundEffect>().sound = "general_click";


        mStarGo = CandyUtils.FindGameObject("Canvas", "TotalStar");
        CandyUtils.FindGameObject(mStarGo, "nowstarNum").GetComponent<Text>().text = Singleton<GameManager>.Instance.GetTotalStar().ToString();
        CandyUtils.FindGameObject(mStarGo, "totalstarNum").GetComponent<Text>().text = (levelCount * 3).ToString();


        // This handler is removed again in OnDestroy.
        Singleton<GameManager>.Instance.onCoinChangeEvent += RefreshCoinNum;

        // The rating prompt is tried at most once. The flag defaults to 1 and is cleared as soon
        // as the current level exceeds 5, even when CanRateInGame returns false, so later visits
        // skip this block.
        if (PlayerPrefs.GetInt("isfirstInChooseLevel", 1) == 1 && Singleton<GameManager>.Instance.GetCurrentLevel() > 5) {
            if (GameApplication.Instance.CanRateInGame()) {
                GameApplication.Instance.RateInGame();
            }
            PlayerPrefs.SetInt("isfirstInChooseLevel", 0);
        }
#region 进度
        // These widgets must be located before the ShowCurrentSmallLevel call below, because that
        // method writes to them.
        GameObject progressLayer = CandyUtils.FindGameObject(smallLevelChooseScroll.gameObject, "progressLayer");
        GameObject levelProgress = CandyUtils.FindGameObject(progressLayer, "leveprogress");
        mProgressImage = CandyUtils.FindGameObject(levelProgress, "progress").GetComponent<Image>();
        mProgressText = CandyUtils.FindGameObject(levelProgress, "Text").GetComponent<Text>();
        GameObject starProgress = CandyUtils.FindGameObject(progressLayer, "starprogress");
        mStarProgressText = CandyUtils.FindGameObject(starProgress, "Text").GetComponent<Text>();
#endregion
        // The small list opens on the group of the big level played last.
        ShowCurrentSmallLevel(Singleton<GameManager>.Instance.GetLastPlayBigLevel());
    }

    void Start() {
        // Start runs after every Awake, when the small buttons and their templates are already in
        // place.
        smallLevelChooseScroll.SetToChooseLevelPos(Singleton<GameManager>.Instance.GetLastPlayLevel());
        int lastPlayBigLevel = Singleton<GameManager>.Instance.GetLastPlayBigLevel();
        // Worked values: lastPlayBigLevel 1 gives 1 - 0.4/9 ≈ 0.956, and 5 gives 1 - 4.4/9 ≈
        // 0.511, so later big levels scroll further down.
        bigLevelChooseScrollRect.verticalNormalizedPosition = (1 - ((1.0f * lastPlayBigLevel) - 0.6f) / 9f);

        // When returning to the big list is requested, the screen switches to it, plays
        // BigLevelStay, and clears the flag so the next visit opens normally.
        if (Singleton<GameManager>.Instance.isBackToBigLevelChoose) {
            OnBackBigClick();
            levelChooseAnimator.Play("BigLevelStay");
            Singleton<GameManager>.Instance.isBackToBigLevelChoose = false;
        }
    }

    private void InitBg() {
        // The background prefab is picked by the GetCurrentBG index and renamed so that ChangeBg
        // can find it by name.
        int bg = Singleton<GameManager>.Instance.GetCurrentBG();
        GameObject bgPrefab = Resources.Load<GameObject>("Perfabs/Bg/bg" + bg);
        GameObject bgGo = Instantiate(bgPrefab);
        bgGo.name = "levelchoosebg";
    }

    public void ChangeBg() {
        // The old object is renamed before Destroy because Unity removes it only at the end of the
        // frame. Until then, GameObject.Find("levelchoosebg") could return it instead of the
        // replacement that InitBg creates under the same name.
        Object obj = GameObject.Find("levelchoosebg");
        obj.name = "bg222";
        Destroy(obj);
        InitBg();
    }

    void OnDestroy() {
        // The unsubscription is skipped while Singleton<GameManager>.applicationIsQuitting is set.
        if (!Singleton<GameManager>.applicationIsQuitting) {
            Singleton<GameManager>.Instance.onCoinChangeEvent -= RefreshCoinNum;
        }
    }

    #region ============金币事件==============
    void RefreshCoinNum() {
        CheckClothHintShow();
    }
    #endregion

    //将关卡放进page中
    private void PushInToPage(GameObject levelGo, int index) {
        // Pages are numbered from 1. With 6 levels per page, indexes 1–6 go to Page1 and index 7
        // goes to Page2 ((7 - 1) / 6 + 1).
        int pageIndex = (index - 1) / levelPerPage + 1;
        Transform page = smallLevelChooseGo.transform.Find("Page" + pageIndex);
        // A page is created from its prefab the first time a level needs it.
        if (page == null) {
            page = CandyUtils.InstantiatePrefab("Perfabs/ChooseLevel/Page", smallLevelChooseGo).transform;
            page.name = "Page" + pageIndex;
        }
        levelGo.transform.SetParent(page);
    }

    //进入游戏界面
    private void OnPlayClick(GameObject sender) {
        // The level number is recovered by parsing the LevelNum label set in Awake, so that label
        // must stay a plain integer.
        int levelNo = int.Parse(CandyUtils.FindGameObject(sender, "LevelNum").GetComponent<Text>().text);
        Singleton<GameManager>.Instance.ChooseLevelNo = levelNo;

        GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object> { { "level", levelNo }, { "realLevel", Singleton<GameManager>.Instance.GetRealLevel(levelNo) }, { "levelType", Singleton<GameManager>.Instance.isLevelTypeA ? ("A") : ("B") }, { "type", "menu" } });

        // Both play counters are incremented before the scene change starts.
        Singleton<GameManager>.Instance.playcountBeforeEnterbackground++;
        Singleton<GameManager>.Instance.playCountBeforeFinishAd++;
        // Type 1 selects the white loading screen in Loading.
        Loading.Instance.LoadScene(Loading.Scene.Game, 1);
        sender.GetComponent<Animator>().Play("level@click");
    }

    //点击未解锁的小关卡
    void OnLockSmallLevelClick(int smallLevelNo) {
        int bigLevel = Singleton<GameManager>.Instance.GetBigLevelByLevelNo(smallLevelNo);
        LevelTemplate tem = LevelTemplate.Tem(bigLevel.ToString());
        int startLevel = tem.startLevel;
        int endLevel = tem.endLevel;

        // This loop finds the first locked level in the group. If every level from startLevel to
        // endLevel is unlocked, leftLevel stays 0 and the tip shows 0.
        int leftLevel = 0;
        for (int i = startLevel; i <= endLevel; i++) {
            if (!Singleton<GameManager>.Instance.IsLevelUnlock(i)) {
                leftLevel = i;
                break;
            }
        }
        FlyTextUI.ShowTipWithStrings(string.Format(StringTemplate.Tem("tip:needUnlcokLevel").text, leftLevel));
    }

    #region ======小关卡界面======
    //显示隶属于哪个大关卡的小关卡
    void ShowCurrentSmallLevel(int bigLevelNo) {
        LevelTemplate tem = LevelTemplate.Tem(bigLevelNo.ToString());
        int startLevel = tem.startLevel;
        int endLevel = tem.endLevel;
        int unlockedLevelNum = 0;
        int totalStar = 0;
        // Every small button is visited, not only those in the group, so buttons from other big
        // levels get hidden.
        for (int i = 1; i <= levelCount; i++) {
            GameObject go = CandyUtils.FindGameObject(smallLevelChooseGo, "smallLevel" + i);
            if (i >= startLevel && i <= endLevel) {
                go.SetActive(true);
                if (Singleton<GameManager>.Instance.IsLevelUnlock(i)) {
                    // The default of -1 separates "no record" from 0 stars. An unlocked level with
                    // no stored entry is left out of both counts, while a stored 0 counts as
                    // unlocked with no stars.
                    int star = PlayerPrefs.GetInt("UnlockLevel" + i, -1);
                    if (star != -1) {
                        totalStar += star;
                        unlockedLevelNum++;
                    }
                }
            } else {
                go.SetActive(false);
            }
        }
        // Example: 8 counted levels in a 20-level group give a fillAmount of 0.4, the label
        // "8/20", and a star label out of 60.
        mProgressImage.fillAmount = unlockedLevelNum * 1.0f / tem.levelCount;
        mProgressText.text = string.Format("{0}/{1}", unlockedLevelNum, tem.levelCount);
        mStarProgressText.text = string.Format("{0}/{1}", totalStar, tem.levelCount * 3);

        GameObject bg = GameObject.Find("bgLayer");
        // A new background instance is created under bgLayer on every call and kept in smallBgGo
        // for OnBackBigClick.
        smallBgGo = CandyUtils.InstantiatePrefab("Perfabs/Bg/uibg" + bigLevelNo, bg);
    }
    #endregion
    #region ======大关卡界面======
    //点击大关卡
    void OnBigLevelClick(int bigLevelNo) {
        // The small list scrolls to the last played level if it belongs to this group. Otherwise
        // it goes to the current level when this is the current big level, and failing that to the
        // group's first level.
        int levelNo = Singleton<GameManager>.Instance.GetLastPlayLevel();
        int bigLevel = Singleton<GameManager>.Instance.GetLastPlayBigLevel();
        ShowCurrentSmallLevel(bigLevelNo);
        if (bigLevel == bigLevelNo) {
            smallLevelChooseScroll.SetToChooseLevelPos(levelNo);
        } else {
            int currentLevel = Singleton<GameManager>.Instance.GetCurrentLevel();
            if (Singleton<GameManager>.Instance.GetCurrentBigLevel() == bigLevelNo) {
                smallLevelChooseScroll.SetToChooseLevelPos(currentLevel);
            } else {
                smallLevelChooseScroll.SetToChooseLevelPos(LevelTemplate.Tem(bigLevelNo.ToString()).startLevel);
            }
        }

        // Setting the bool to false switches the Animator to the small-level list.
        levelChooseAnimator.SetBool("BigLevel", false);

    }

    //点击未解锁的大关卡
    void OnLockBigLevelClick(int bigLevelNo) {
        int needStar = LevelTemplate.Tem(bigLevelNo.ToString()).needStar;
        int currentStar = Singleton<GameManager>.Instance.GetTotalStar();
        // Example: needStar 30 with 22 stars shows 8 in the tip.
        int leftStar = needStar - currentStar;
        FlyTextUI.ShowTipWithStrings(string.Format(StringTemplate.Tem("tip:needStarToUnlock").text, leftStar));
    }
    #endregion

    /// <summary>
    /// Picks ImgA or ImgB from the RealLevelTemplate for this level number, depending on
    /// isLevelTypeA, and loads that sprite from Resources under GameTexture/LevelImage.
    /// </summary>
    UnityEngine.Sprite LoadLevelImage(int level) {
        RealLevelTemplate tem = RealLevelTemplate.Tem(level.ToString());
        string levelImg = "";
        if (Singleton<GameManager>.Instance.isLevelTypeA) {
            levelImg = tem.ImgA;
        } else {
            levelImg = tem.ImgB;
        }

        return Resources.Load<Sprite>("GameTexture/LevelImage/" + levelImg);
    }

    //回到大关卡
    void OnBackBigClick() {
        levelChooseAnimator.SetBool("BigLevel", true);
        // Unity's bool check is false both for null and for destroyed objects. Dropping the
        // reference lets this background play out, and the next ShowCurrentSmallLevel then spawns
        // a fresh one.
        if (smallBgGo) {
            smallBgGo.GetComponent<Animator>().Play("uibg@Out");
            smallBgGo = null;
        }
    }

    void OnClothClick() {
        // ClothUIGo is a public field; if it is left unset, the click does nothing.
        if (ClothUIGo != null) {
            ClothUIGo.GetComponent<ClothUI>().Show(ClothUI.ShowPlace.ChooseLevel);
        }
    }

    void CheckClothHintShow() {
        // Both the Animator state and the hint badge follow CheckCanBuyItemByIcon, and this check
        // runs again on every coin change.
        bool isHint = Singleton<GameManager>.Instance.CheckCanBuyItemByIcon();
        if (isHint) {
            mClothGo.GetComponent<Animator>().Play("Cloth@Hint");
            mClothHitGo.SetActive(true);
        } else {
            mClothGo.GetComponent<Animator>().Play("Cloth@Idle");
            mClothHitGo.SetActive(false);
        }
    }
}
