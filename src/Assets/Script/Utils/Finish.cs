/*
 * Runs the level-complete screen: Show fills in stars, the coin reward, the next-level buttons and
 * a level progress track, then Animator events drive the sound and coin effects. Init must run
 * before Show uses the cached children; Awake calls it, and Show calls it again when the object
 * was inactive. Show stores star, gotCoin, isNeedShowTargetLevelLayer and
 * finishProgressTotalCount, and the later event handlers read them back: OnShowStar, CoinFly,
 * OnClickMaskClick and OnShowLevelTargetLayerFinish. Button handlers update GameManager state,
 * send analytics and load another scene through Loading.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class Finish : MonoBehaviour
{
    public GameObject SpinUIGo;
    public GameObject ClothUIGo;


    GameObject mNextBtn;
    GameObject mNoStarNextBtn;
    GameObject mComingSoonGo;
    GameObject mShareBtn;
    GameObject mSpinBtn;

    Animator mAnimator;
    Text mLevelnumText;
    RawImage mPicTexture;

    /// <summary>
    /// Set by Init, so child lookups, button listeners and the coin event subscription happen once
    /// even though both Awake and Show call Init.
    /// </summary>
    bool isInit;

    /// <summary>
    /// True from the start of CoinFly until its last tween callback; OnClickMaskClick only skips
    /// the coin animation while this is set.
    /// </summary>
    bool isFlyingCoin;

    ClawControl clawControl;

    RectTransform m_photoTransform;
    Transform m_buttonLayerTrans;
    Vector3 m_bgDefaultScale;

    RectTransform picRectTrans;

    /// <summary>
    /// Pixel size of the photo area, taken from the pic rect size times the photo scale.
    /// </summary>
    int m_textureMaxWidth;
    int m_textureMaxHeight;

    GameObject mBackBtn;
    GameObject mLevelBtn;
    GameObject mRetryBtn;
    GameObject mClothBtn;
    GameObject mClothHitGo;

    GameObject mClickMaskGo;
    private Text mTotalCoinNum;

    /// <summary>
    /// Stars earned this run, kept by Show so the OnShowStar animation events can tell earned stars
    /// from unearned ones.
    /// </summary>
    private int star;
    /// <summary>
    /// Coins earned this run, at 5 per star beyond the best result stored for the level; read by
    /// CoinFly and OnClickMaskClick.
    /// </summary>
    private int gotCoin;

    /// <summary>
    /// True when no "UnlockLevel" value is stored for the chosen level, meaning this is its first
    /// clear. It adds one to the progress counts and decides whether the track animates a new
    /// unlock or only shows its idle state.
    /// </summary>
    private bool isNeedShowTargetLevelLayer;

    private bool isShowTargetLevelLayer;

    /// <summary>
    /// Either 4 or 12, the circle count of the current track. Written by ShowLevelTargetLayer and
    /// read later by OnShowLevelTargetLayerFinish, so that method must run first.
    /// </summary>
    private int finishProgressTotalCount;

    private bool canClickMaskToNextPage;


    void Awake()
    {
        Init();
    }

    void Start()
    {

    }

    /// <summary>
    /// Unsubscribes from the coin event so GameManager does not call into a destroyed screen, but
    /// skips touching the singleton while the application is quitting.
    /// </summary>
    private void OnDestroy()
    {
        if (!Singleton<GameManager>.applicationIsQuitting)
        {
            Singleton<GameManager>.Instance.onCoinChangeEvent -= RefreshCoinNum;
        }
    }

    /// <summary>
    /// Handler for onCoinChangeEvent: shows the new total and re-checks the cloth hint, since the
    /// hint depends on what the player can afford.
    /// </summary>
    private void RefreshCoinNum()
    {
        mTotalCoinNum.text = Singleton<GameManager>.Instance.GetCurrentCoin().ToString();
        CheckClothHintShow();
    }

    /// <summary>
    /// Caches the child objects, wires every button with a click sound, and subscribes to coin
    /// changes. The isInit guard stops listeners and components from being added twice.
    /// </summary>
    void Init()
    {
        if (!isInit)
        {
            mAnimator = gameObject.GetComponent<Animator>();

            mNextBtn = CandyUtils.FindGameObject(gameObject, "next");
            mNoStarNextBtn = CandyUtils.FindGameObject(gameObject, "nostar");
            mComingSoonGo = CandyUtils.FindGameObject(gameObject, "ComingSoon");
            mShareBtn = CandyUtils.FindGameObject(gameObject, "share");
            mSpinBtn = CandyUtils.FindGameObject(gameObject, "spin");

            mBackBtn = CandyUtils.FindGameObject(gameObject, "Back");
            mLevelBtn = CandyUtils.FindGameObject(gameObject, "Level");
            mRetryBtn = CandyUtils.FindGameObject(gameObject, "Retry");
            mClothBtn = CandyUtils.FindGameObject(gameObject, "Cloth");
            mClothHitGo = CandyUtils.FindGameObject(mClothBtn, "hint");

            mClickMaskGo = CandyUtils.FindGameObject(gameObject, "clickmask");

            mNextBtn.GetComponent<Button>().onClick.AddListener(OnNextClick);
            mComingSoonGo.GetComponent<Button>().onClick.AddListener(OnComingSoonClick);
            mShareBtn.GetComponent<Button>().onClick.AddListener(OnShareClick);
            mSpinBtn.GetComponent<Button>().onClick.AddListener(OnSpinClick);
            mBackBtn.GetComponent<Button>().onClick.AddListener(OnBackClick);
            mLevelBtn.GetComponent<Button>().onClick.AddListener(OnLevelClick);
            mRetryBtn.GetComponent<Button>().onClick.AddListener(OnRetryClick);
            mClothBtn.GetComponent<Button>().onClick.AddListener(OnClothClick);

            mNextBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mComingSoonGo.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mShareBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mSpinBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mBackBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mLevelBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mRetryBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            mClothBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
            // Only the spin button also gets a TapticButton.
            mSpinBtn.gameObject.AddComponent<TapticButton>();

            clawControl = GameObject.Find("ClawControl").GetComponent<ClawControl>();
            mLevelnumText = CandyUtils.FindGameObject(gameObject, "levelnum").GetComponent<Text>();

            isInit = true;


            mPicTexture = CandyUtils.FindGameObject(gameObject, "pic").GetComponent<RawImage>();
            m_photoTransform = CandyUtils.FindGameObject(gameObject, "photo").GetComponent<RectTransform>();
            m_buttonLayerTrans = CandyUtils.FindGameObject(gameObject, "buttonLayer").transform;

            picRectTrans = CandyUtils.FindGameObject(gameObject, "pic").GetComponent<RectTransform>();

            // Example: a 400-unit-wide pic under a photo scaled by 1.5 gives 600.
            m_textureMaxWidth = (int)(picRectTrans.sizeDelta.x * m_photoTransform.localScale.x);
            m_textureMaxHeight = (int)(picRectTrans.sizeDelta.y * m_photoTransform.localScale.y);


            mTotalCoinNum = CandyUtils.FindGameObject(gameObject, "totalCoinNum").GetComponent<Text>();
            mTotalCoinNum.text = Singleton<GameManager>.Instance.GetCurrentCoin().ToString();

            Singleton<GameManager>.Instance.onCoinChangeEvent += RefreshCoinNum;
        }
    }

    /// <summary>
    /// Opens the screen for a cleared level with leftStar stars. Everything inside runs only when
    /// the object is not already active, so a second call while showing only overwrites star.
    /// </summary>
    public void Show(int leftStar)
    {
        star = leftStar;

        if (!isActiveAndEnabled)
        {
            // Restores normal time scale so scaled-time work such as Invoke and the coin tweens
            // keeps running.
            Time.timeScale = 1;
            gameObject.SetActive(true);
            Init();

            CandyUtils.AutoSetLabel(gameObject);


            Transform parentTrans = m_photoTransform.parent;

            int currentTarget = Singleton<GameManager>.Instance.GetCurrentTarget();

            // Spawns the UI model of the current target under the photo's parent and starts its
            // happy caught animation; the prefab path is built from the target number.
            GameObject picNeedGo = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(string.Format("Perfabs/Target/Target{0}_UI", currentTarget)), parentTrans);
            picNeedGo.transform.localPosition = new Vector3(0, 0, 0);
            picNeedGo.transform.localScale = new Vector3(150, 150, 150);
            picNeedGo.GetComponent<Animator>().Play("happyIn");
            picNeedGo.GetComponent<Animator>().SetBool("catch", true);

            // Hides star i whenever i is greater than leftStar: 0 hides all three, and any value
            // of 3 or more keeps all of them.
            for (int i = 1; i <= 3; i++)
            {
                GameObject starGo = CandyUtils.FindGameObject(gameObject, "star" + i);
                if (i > leftStar)
                {
                    starGo.SetActive(false);
                }
            }

            // The -1 default comes back only when no value is stored for this level, which marks a
            // first clear.
            int finishLevelCount = PlayerPrefs.GetInt("UnlockLevel" + Singleton<GameManager>.Instance.ChooseLevelNo, -1);
            isNeedShowTargetLevelLayer = finishLevelCount == -1;


            // Reads the same key again with default 0, so a first clear counts every star as new.
            finishLevelCount = PlayerPrefs.GetInt("UnlockLevel" + Singleton<GameManager>.Instance.ChooseLevelNo, 0);
            if (leftStar > finishLevelCount)
            {
                // Example: 3 stars against a stored 1 gives (3 - 1) * 5 = 10 coins; a first clear
                // with 3 stars gives 15.
                gotCoin = (leftStar - finishLevelCount) * 5;
                CandyUtils.FindGameObject(gameObject, "getCoinNum").GetComponent<Text>().text = gotCoin.ToString();
            }
            else
            {
                gotCoin = 0;
                // No new stars means no reward, and the reward display is hidden.
                CandyUtils.FindGameObject(gameObject, "getCoin").SetActive(false);
            }

            CheckClothHintShow();

            ShowLevelTargetLayer();





            // Levels at or past SMALL_LEVEL_COUNT have no next level, so Next is swapped for the
            // Coming Soon button.
            if (Singleton<GameManager>.Instance.ChooseLevelNo >= GameManager.SMALL_LEVEL_COUNT)
            {
                mNextBtn.SetActive(false);
                mComingSoonGo.SetActive(true);
            }
            else
            {
                // gotCoin / 5 gives back the number of new stars, which is subtracted from what
                // the next level needs; a positive remainder swaps Next for the locked variant.
                int unlockNextLevelNeedStar = Singleton<GameManager>.Instance.GetUnlockNeedStar(Singleton<GameManager>.Instance.ChooseLevelNo + 1) - gotCoin / 5;
                if (unlockNextLevelNeedStar > 0)
                {
                    mNextBtn.SetActive(false);
                    mNoStarNextBtn.SetActive(true);

                    // The lambda captures the missing star count so the tip shows that number when
                    // clicked.
                    mNoStarNextBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        OnNoStarNextClick(unlockNextLevelNeedStar);
                    });
                }
            }

            mLevelnumText.text = Singleton<GameManager>.Instance.ChooseLevelNo.ToString();

            Singleton<GameManager>.Instance.ShowFinishInterstitialAd();
        }
    }

    public void Hide()
    {
        mAnimator.Play("FinishUI@SucessOut");
    }

    /// <summary>
    /// Animation event at the end of the out animation; the screen stays active while the
    /// first-clear progress layer still has to play.
    /// </summary>
    public void OnAniOutFinish()
    {
        if (!isNeedShowTargetLevelLayer)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Animation event; starts the coin flight after 0.02 seconds through a name-based Invoke.
    /// </summary>
    public void OnSuccessAni1Finish()
    {
        Invoke("CoinFly", 0.02f);
    }

    public void OnSuccessAni2Finish(int count)
    {
    }

    /// <summary>
    /// Animation event for star number count; it plays that star's sound only when it was earned,
    /// so with star = 2 the event for star 3 is silent.
    /// </summary>
    public void OnShowStar(int count)
    {
        if (star >= count)
            SampleSound2D.PlayEffect("finish_star" + count.ToString());
    }

    /// <summary>
    /// Moves on to the next level. If GetCurrentLevel differs from the next level number, the Game
    /// scene loads directly. Otherwise, entering a new big level for the first time loads NewMap
    /// instead and clears that big level's first-entry flag.
    /// </summary>
    void OnNextClick()
    {
        if (CandyUtils.CanClick("next"))
        {
			Singleton<GameManager>.Instance.playcountBeforeEnterbackground ++;
			Singleton<GameManager>.Instance.playCountBeforeFinishAd ++;

            if (Singleton<GameManager>.Instance.GetCurrentLevel() != Singleton<GameManager>.Instance.ChooseLevelNo + 1)//解锁下一关
            {
                Singleton<GameManager>.Instance.ChooseLevelNo += 1;

                Loading.Instance.LoadScene(Loading.Scene.Game,2);
            }
            else
            {
                int oldLevelType = Singleton<GameManager>.Instance.GetBigLevelByLevelNo(Singleton<GameManager>.Instance.ChooseLevelNo);
                int targetLevelType = Singleton<GameManager>.Instance.GetBigLevelByLevelNo(Singleton<GameManager>.Instance.ChooseLevelNo + 1);
                if (oldLevelType != targetLevelType && PlayerPrefs.GetInt("IsFirstInToBigLevel" + targetLevelType, 1) == 1)
                {
                    Singleton<GameManager>.Instance.ChooseLevelNo += 1;

                    Loading.Instance.LoadScene(Loading.Scene.NewMap,1);
                    PlayerPrefs.SetInt("IsFirstInToBigLevel" + targetLevelType, 0);
                    // Returns before the analytics call, so this path sends no levelstart event.
                    return;
                }
                else
                {
                    Singleton<GameManager>.Instance.ChooseLevelNo += 1;

                    Loading.Instance.LoadScene(Loading.Scene.Game,2);
                }
            }

            // Logs the start of the level just chosen, since ChooseLevelNo was already raised in
            // every branch that reaches here.
            GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object>() { {"level",Singleton<GameManager>.Instance.ChooseLevelNo},
                                                                                                           {"realLevel",Singleton<GameManager>.Instance.GetRealLevel(Singleton<GameManager>.Instance.ChooseLevelNo)},
                                                                                                           {"levelType",Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B"},
                                                                                                           {"type","next"}});

        }
    }

    /// <summary>
    /// Shows a tip built from a localized template filled with the number of stars still missing.
    /// </summary>
    void OnNoStarNextClick(int unlockNeedStar)
    {
        FlyTextUI.ShowTipWithStrings(string.Format(StringTemplate.Tem("tip:needStarToUnlock").text, unlockNeedStar));
    }

	void OnComingSoonClick()
	{
		Loading.Instance.LoadScene (Loading.Scene.ChooseLevel,1);
	}

    /// <summary>
    /// Replays the same level: ChooseLevelNo is left as it is and the Game scene is reloaded.
    /// </summary>
    void OnRetryClick()
    {
        if (!CandyUtils.CanClick("retry"))
            return;
        GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object>() { {"level",Singleton<GameManager>.Instance.ChooseLevelNo},
                                                                                                       {"realLevel",Singleton<GameManager>.Instance.GetRealLevel(Singleton<GameManager>.Instance.ChooseLevelNo)},
                                                                                                       {"levelType",Singleton<GameManager>.Instance.isLevelTypeA ? "A" : "B"},
                                                                                                       {"type","again"}});
        Loading.Instance.LoadScene(Loading.Scene.Game,2);
    }

    /// <summary>
    /// Same as OnLevelClick but also sets isBackToBigLevelChoose on GameManager before loading the
    /// level choice scene.
    /// </summary>
    void OnBackClick()
    {
        GameApplication.Instance.UnityAnalyticsCustom("backToChoose");
        GameApplication.Instance.HideBanner();
        Singleton<GameManager>.Instance.isBackToBigLevelChoose = true;
        Loading.Instance.LoadScene(Loading.Scene.ChooseLevel, 1);
    }

    void OnLevelClick()
    {
        GameApplication.Instance.UnityAnalyticsCustom("backToChoose");
        GameApplication.Instance.HideBanner();
        Loading.Instance.LoadScene(Loading.Scene.ChooseLevel, 1);
    }

    /// <summary>
    /// Shares a localized text together with the texture held in CandyUtils.s_lastCSTexture.
    /// </summary>
    void OnShareClick()
    {
        if (!CandyUtils.CanClick("share"))
            return;

        GameApplication.Instance.Share(StringTemplate.Tem("Share:Text1").text, CandyUtils.s_lastCSTexture);

        GameApplication.Instance.UnityAnalyticsCustom("share", new Dictionary<string, object>() { { "from", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name },
                                                                                                  {"level",Singleton<GameManager>.Instance.ChooseLevelNo },
                                                                                                  {"realLevel",Singleton<GameManager>.Instance.GetRealLevel(Singleton<GameManager>.Instance.ChooseLevelNo) }});


    }

    /// <summary>
    /// Opens the spin panel and hides the spin button, the same as a direct spin click.
    /// </summary>
    void WatchAdSuccess()
    {
        SpinUIGo.SetActive(true);
        mSpinBtn.gameObject.SetActive(false);
    }

    void WatchAdFail()
    {
        Debug.Log("show ads fail");
    }

    void OnSpinClick()
    {
        SpinUIGo.SetActive(true);
        mSpinBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Credits gotCoin to GameManager and then animates one coin sprite per coin toward the total
    /// counter. The counter starts from the total read before the credit and goes up by one as each
    /// coin lands.
    /// </summary>
    void CoinFly()
    {
        SampleSound2D.PlayEffect("finish_coin");

        GameObject fromTrans = CandyUtils.FindGameObject(gameObject, "getCoin");
        GameObject toTrans = CandyUtils.FindGameObject(gameObject, "coin");
        var currentCoin = Singleton<GameManager>.Instance.GetCurrentCoin();
        Singleton<GameManager>.Instance.AddCoin(gotCoin, "finish", false);

        isFlyingCoin = true;

        // Coin i waits 0.05 * i seconds, fades in over a random 0.3 to 0.6 seconds, then jumps to
        // the counter in 1 second.
        for (int i = 0; i < gotCoin; i++)
        {
            GameObject newCoin = GameObject.Instantiate(Resources.Load<GameObject>("Perfabs/coin"));
            newCoin.transform.SetParent(fromTrans.transform.parent);
            //Animation
            newCoin.transform.position = fromTrans.transform.position + new Vector3(UnityEngine.Random.Range(-200f, 200f) / 768.0f, UnityEngine.Random.Range(-200f, 200f) / 768.0f, 0);
            newCoin.transform.localScale = Vector3.one * 0.5f;

            Image newCoinImage = newCoin.GetComponent<Image>();

            newCoinImage.color = new Color(1, 1, 1, 0);

            Sequence coinSequnence = DOTween.Sequence();

            coinSequnence.AppendInterval(0.05f * i);

            coinSequnence.Append(DOTween.ToAlpha(() => newCoinImage.color, x => newCoinImage.color = x, 1, UnityEngine.Random.Range(0.3f, 0.6f)));

            coinSequnence.Append(newCoin.transform.DOJump(toTrans.transform.position, 0.3f, 1, 1.0f).SetEase(Ease.InSine));

            coinSequnence.OnComplete(() => {
                currentCoin += 1;
                mTotalCoinNum.text = currentCoin.ToString();
                newCoin.SetActive(false);

                // The "coinget" throttle plays the landing sound at most once per 0.05 seconds
                // even when many coins land together.
                if (CandyUtils.CanClick("coinget", 0.05f))
                {
                    SampleSound2D.PlayEffect("finish_coinget");
                }
            });

        }

        // With no coins no tween exists to end the flight, so the flag and the mask are cleared at
        // once.
        if (gotCoin == 0)
        {
            isFlyingCoin = false;
            HideClickMask();
            return;
        }

        Sequence coinCallbackSequence = DOTween.Sequence();
        // Example: 10 coins means the last starts at 0.45 s and lands by 0.45 + 0.6 + 1.0 = 2.05
        // s, before this 2.1 s callback.
        coinCallbackSequence.AppendInterval(0.05f * gotCoin + 1.6f);
        coinCallbackSequence.AppendCallback(() => {
            isFlyingCoin = false;
            HideClickMask();
        });
    }

    /// <summary>
    /// Tapping the mask skips the coin flight: it shows the final total, finishes the tweens at
    /// once and plays the next success animation. Taps outside the flight do nothing unless
    /// canClickMaskToNextPage is set.
    /// </summary>
    void OnClickMaskClick()
    {
        if (!CandyUtils.CanClick("clickmask"))
            return;

        if (canClickMaskToNextPage)
        {
            RealNextMethod();
            return;
        }

        if (!isFlyingCoin)
        {
            return;
        }

        isFlyingCoin = false;

        HideClickMask();

        // Sets the final total by hand, as the current coin count plus gotCoin.
        mTotalCoinNum.text = (Singleton<GameManager>.Instance.GetCurrentCoin() + gotCoin).ToString();

        // Jumps every active DOTween tween to its end, not only this screen's coins.
        DOTween.CompleteAll();

        Singleton<GameManager>.Instance.AddCoin(0, "finish", true);

        mAnimator.Play("FinishUI@SucessIn2");
        GameObject.Find("/waterLayer").transform.GetComponent<Animator>().Play("waterLayer@down");
    }

    void HideClickMask()
    {
        mClickMaskGo.SetActive(false);
    }

    void OnClothClick()
    {
        if(ClothUIGo != null)
        {
            ClothUIGo.GetComponent<ClothUI>().Show(ClothUI.ShowPlace.Finish);
        }
    }

    /// <summary>
    /// Plays the hint animation and shows the hint marker whenever GameManager reports an item the
    /// player can buy; otherwise it resets them to idle.
    /// </summary>
    void CheckClothHintShow()
    {
        if (Singleton<GameManager>.Instance.CheckCanBuyItemByIcon())
        {
            mClothBtn.GetComponent<Animator>().Play("Cloth@Hint");
            mClothHitGo.SetActive(true);
        }
        else
        {
            mClothBtn.GetComponent<Animator>().Play("Cloth@Idle");
            mClothHitGo.SetActive(false);
        }
    }

    /// <summary>
    /// The first track has 4 circles and every later round has 12. A first clear counts this level
    /// ahead of time, so a fourth finished level plus this clear gives 5 and moves to the 12 track.
    /// </summary>
    int GetCurrentProgressTotalCount()
    {
        int finishLevelCount = Singleton<GameManager>.Instance.GetFinishLevelCount();
        if (isNeedShowTargetLevelLayer)
        {
            finishLevelCount++;
        }

        if(finishLevelCount<=4)
        {
            return 4;
        }
        else
        {
            return 12;
        }
    }

    /// <summary>
    /// Position on the track: the finished count while 4 or fewer, then (count - 4) % 12. Example:
    /// 10 finished gives 6, and 16 gives 0, which callers read as a full round.
    /// </summary>
    int GetCurrentProgressCount()
    {
        int finishLevelCount = Singleton<GameManager>.Instance.GetFinishLevelCount();

        if (finishLevelCount <= 4)
        {
            return finishLevelCount;
        }
        else
        {
            int realLevel = (finishLevelCount - 4) % 12;

            return realLevel;
        }
    }

    /// <summary>
    /// Same mapping for one more finished level. A result of 0 becomes 12 only on a first clear, so
    /// the circle just filled is the last one rather than none; for example, 15 finished gives 16,
    /// which maps to 0 and then 12.
    /// </summary>
    int GetNextProgressCount()
    {
        int finishLevelCount = Singleton<GameManager>.Instance.GetFinishLevelCount();
        finishLevelCount++;

        if (finishLevelCount <= 4)
        {
            return finishLevelCount;
        }
        else
        {
            int realLevel = (finishLevelCount - 4) % 12;
            if (realLevel == 0 && isNeedShowTargetLevelLayer)
            {
                realLevel = 12;
            }

            return realLevel;
        }
    }

    /// <summary>
    /// Sets the progress track's idle state and fill. Circles 1 to next get white numbers, and all
    /// but the last also get the fill color. On a first clear that has a gift, it subscribes
    /// OnShowLevelTargetLayerFinish to this object's animation events to play the unlock later.
    /// </summary>
    void ShowLevelTargetLayer()
    {
        GameObject levelTargetLayerGo = CandyUtils.FindGameObject(gameObject, "levelTargetLayer");

        int finishLevelCount = Singleton<GameManager>.Instance.GetFinishLevelCount();


        finishProgressTotalCount = GetCurrentProgressTotalCount();

        int realFinishLevelCount = GetCurrentProgressCount();
        if (realFinishLevelCount == 0)
        {
            // 0 means the round is complete, so it is shown as the full track.
            realFinishLevelCount = finishProgressTotalCount;
        }

        int nextFinishLevelCount = GetNextProgressCount();

        if (!isNeedShowTargetLevelLayer)
        {
            // Without a first clear nothing new was reached, so the next position equals the
            // current one.
            nextFinishLevelCount= realFinishLevelCount;
        }

        bool isFinishRound = false;
        // Four finished levels on a 12 track happens only on a first clear that completes the
        // 4-circle track, so it counts as a finished round.
        if(finishLevelCount==4 && finishProgressTotalCount==12)
        {
            isFinishRound = true;
        }
        else
        {
            isFinishRound = (realFinishLevelCount == finishProgressTotalCount);
        }


        int targetLevelCount = isNeedShowTargetLevelLayer ? (finishLevelCount + 1) : finishLevelCount;
        // The gift belongs to the end level of the big level that holds the reached level count,
        // looked up through LevelTemplate.
        int giftLevel = LevelTemplate.Tem(Singleton<GameManager>.Instance.GetBigLevelByLevelNo(targetLevelCount).ToString()).endLevel;

        GameObject fillLayerGo;
        if (finishProgressTotalCount == 4)
        {
            fillLayerGo = CandyUtils.FindGameObject(gameObject, "fillLayer_first");
        }
        else
        {
            fillLayerGo = CandyUtils.FindGameObject(gameObject, "fillLayer");
        }

        Debug.Log("finishLevelCount:" + finishLevelCount);
        Debug.Log("finishProgressTotalCount:" + finishProgressTotalCount);
        Debug.Log("toLevelCount:" + targetLevelCount);
        Debug.Log("giftLevel:" + giftLevel);

        fillLayerGo.SetActive(true);

        for (int i = 1; i <= nextFinishLevelCount; i++)
        {
            GameObject circleGo = CandyUtils.FindGameObject(fillLayerGo, "circle" + i);

            // The target circle itself is left unfilled here; only its number turns white.
            if (i != nextFinishLevelCount)
            {
                circleGo.GetComponent<Image>().color = new Color32(242, 85, 126, 255);
            }


            GameObject numGo = CandyUtils.FindGameObject(circleGo, "num");
            if (numGo)
            {
                numGo.GetComponent<Text>().color = Color.white;
            }
        }

        if (Gift.GetGiftByLevel(giftLevel) != null)
        {
            if (!isNeedShowTargetLevelLayer)
            {
                // Here next equals the current position, so the index always becomes one past it.
                int index = nextFinishLevelCount;


                if (realFinishLevelCount == nextFinishLevelCount)
                {
                    index++;
                }
                if (finishProgressTotalCount == 4)
                {
                    levelTargetLayerGo.GetComponent<Animator>().Play("idle_unlock" + index + "_first");
                }
                else
                {
                    levelTargetLayerGo.GetComponent<Animator>().Play("idle_unlock" + index);
                }

                return;
            }
            else
            {
                gameObject.GetComponent<AnimationEventCallback>().onAnimationEventCallback += OnShowLevelTargetLayerFinish;

            }


        }

        // A completed round shows idle state 0; otherwise the state is named after the next
        // position.
        if (finishProgressTotalCount == 4)
        {
            levelTargetLayerGo.GetComponent<Animator>().Play("idle_unlock" + (isFinishRound ? 0 : nextFinishLevelCount) + "_first");
        }
        else
        {
            levelTargetLayerGo.GetComponent<Animator>().Play("idle_unlock" + (isFinishRound ? 0 : nextFinishLevelCount) );
        }
    }

    /// <summary>
    /// Runs from an animation event and plays the unlock animation for the current circle; the
    /// three branches choose the same state name. When the track is full, after 0.5 seconds it
    /// shows the circle's "water" child and unlocks the gift for the finished level count read
    /// here.
    /// </summary>
    void OnShowLevelTargetLayerFinish()
    {
        isShowTargetLevelLayer = true;

        GameObject levelTargetLayerGo = CandyUtils.FindGameObject(gameObject, "levelTargetLayer");

        int finishLevelCount = Singleton<GameManager>.Instance.GetFinishLevelCount();

        int realFinishLevelCount = GetCurrentProgressCount();
        if (realFinishLevelCount == 0)
        {
            realFinishLevelCount = finishProgressTotalCount;
        }

        if (realFinishLevelCount == 1)
        {
            if(finishProgressTotalCount==4)
            {
                levelTargetLayerGo.GetComponent<Animator>().Play("unlock" + realFinishLevelCount + "_first");
            }
            else
            {
                levelTargetLayerGo.GetComponent<Animator>().Play("unlock" + realFinishLevelCount);
            }

        }
        else if (realFinishLevelCount < finishProgressTotalCount)
        {
            if (finishProgressTotalCount == 4)
            {
                levelTargetLayerGo.GetComponent<Animator>().Play("unlock" + realFinishLevelCount + "_first");
            }
            else
            {
                levelTargetLayerGo.GetComponent<Animator>().Play("unlock" + realFinishLevelCount);
            }
        }
        else if (realFinishLevelCount == finishProgressTotalCount)
        {
            if (finishProgressTotalCount == 4)
            {
                levelTargetLayerGo.GetComponent<Animator>().Play("unlock" + realFinishLevelCount + "_first");
            }
            else
            {
                levelTargetLayerGo.GetComponent<Animator>().Play("unlock" + realFinishLevelCount);
            }

            GameObject circleGo = CandyUtils.FindGameObject(gameObject, "circle" + realFinishLevelCount);

            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(0.5f);

            sequence.OnComplete(() =>
            {
                GameObject riverGo = CandyUtils.FindGameObject(circleGo, "water");
                if (riverGo)
                {
                    riverGo.SetActive(true);
                }

                Singleton<GameManager>.Instance.UnlockLevelGift(finishLevelCount);
            });
        }


    }

    /// <summary>
    /// Credits the level gift and flies one coin sprite per 20 coins, so the counter steps by 20
    /// and integer division drops the rest. Example: 110 coins flies 5 sprites and the counter
    /// shows 100 more; under 20 flies none and only the 1.6 s callback runs.
    /// </summary>
    void GiftCoinFly(int gotCoin)
    {
        SampleSound2D.PlayEffect("finish_coin");

        GameObject fromTrans = CandyUtils.FindGameObject(CandyUtils.FindGameObject(gameObject, "levelTargetLayer"), "coin");
        GameObject toTrans = CandyUtils.FindGameObject(gameObject, "coin");
        var currentCoin = Singleton<GameManager>.Instance.GetCurrentCoin();
        Singleton<GameManager>.Instance.AddCoin(gotCoin, "levelgift", false);


        int downscaleRate = 20;
        int coinCount = gotCoin / downscaleRate;

        for (int i = 0; i < coinCount; i++)
        {
            GameObject newCoin = GameObject.Instantiate(Resources.Load<GameObject>("Perfabs/coin"));
            newCoin.transform.SetParent(fromTrans.transform.parent);
            //Animation
            newCoin.transform.position = fromTrans.transform.position + new Vector3(UnityEngine.Random.Range(-200f, 200f) / 768.0f, UnityEngine.Random.Range(-200f, 200f) / 768.0f, 0);
            newCoin.transform.localScale = Vector3.one * 0.5f;

            Image newCoinImage = newCoin.GetComponent<Image>();

            newCoinImage.color = new Color(1, 1, 1, 0);

            Sequence coinSequnence = DOTween.Sequence();

            coinSequnence.AppendInterval(0.05f * i);

            coinSequnence.Append(DOTween.ToAlpha(() => newCoinImage.color, x => newCoinImage.color = x, 1, UnityEngine.Random.Range(0.3f, 0.6f)));

            coinSequnence.Append(newCoin.transform.DOJump(toTrans.transform.position, 0.3f, 1, 1.0f).SetEase(Ease.InSine));

            coinSequnence.OnComplete(() => {
                currentCoin += downscaleRate;
                mTotalCoinNum.text = currentCoin.ToString();
                newCoin.SetActive(false);

                if (CandyUtils.CanClick("coinget", 0.05f))
                {
                    SampleSound2D.PlayEffect("finish_coinget");
                }
            });

        }

        Sequence coinCallbackSequence = DOTween.Sequence();
        coinCallbackSequence.AppendInterval(0.05f * coinCount + 1.6f);
        // After the last coin lands it calls AddCoin with 0 and true, then goes on to
        // RealNextMethod.
        coinCallbackSequence.AppendCallback(() => {
            Singleton<GameManager>.Instance.AddCoin(0, "levelgift", true);
            RealNextMethod();
        });
    }

    /// <summary>
    /// Name of the method that RealNextMethod invokes; both the gift flight and the click mask go
    /// on through it.
    /// </summary>
    string nextMethod = "";
    /// <summary>
    /// Looks up nextMethod by name on this component through MonoBehaviour.Invoke with no delay.
    /// </summary>
    public void RealNextMethod()
    {
        Invoke(nextMethod, 0);
    }
}
