/*
 * Runs a reward wheel in which every spin is paid for with a rewarded video ad. LoadSpin picks one
 * of four gift sets and fills slots pos1 to pos8 from SpinGiftTemplate. It also rebuilds
 * prizeRateList in slot order. Spin draws a slot by cumulative weight, rotates the wheel onto it
 * and then calls CheckSpinGift, which grants coins through the CoinFly animation, an item or
 * hints. The coin label follows GameManager's onCoinChangeEvent from Init until OnDestroy.
 * spinTime, compared with MaxSpinTime, decides whether the In2 clip replays after a prize.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;

using DG.Tweening;

public class SpinUI : MonoBehaviour
{
    /// <summary>
    /// Init runs from both Awake and Show, so this guard keeps the coin event and the animation
    /// callback from being subscribed twice.
    /// </summary>
    private bool isInit = false;
    private ClawControl clawControl;

    private Animator mAnimator;
    private AnimationEventCallback animationEventCallback;

    private Button rollingBtn;
    private Button rollingAgainBtn;
    private Button mNextBtn;

    private Text mCoinNum;

    /// <summary>
    /// The default of 2 is replaced in Awake by the remote "video_limit" value, with 2 as the
    /// fallback.
    /// </summary>
    private int MaxSpinTime = 2;
    private int spinTime = 0;
    private int spinType = 0;

    public List<int> prizeCoinList = new List<int>() { 50, 25, 50, 100, 50, 200, 100 };
    /// <summary>
    /// Values set here or in the inspector do not last, because LoadSpin clears this list and adds
    /// one ratio per wheel slot.
    /// </summary>
    public List<float> prizeRateList = new List<float>() { 0.2f, 0.1f, 0.2f, 0.1f, 0.2f, 0.1f, 0.1f };

    private RectTransform spinTrans;

    void Awake()
    {
        MaxSpinTime = UnityEngine.RemoteSettings.GetInt("video_limit", 2);

        Init();
    }

    // Start is called before the first frame update
    void Start()
    {
        InitSpin();
    }

    void OnDestroy()
    {
        // The unsubscribe is skipped while the app is quitting, so OnDestroy does not reach
        // GameManager.Instance during shutdown.
        if (!GameManager.applicationIsQuitting)
        {
            GameManager.Instance.onCoinChangeEvent -= RefreshCoinNum;
        }
    }

    void Init()
    {
        if (!isInit)
        {

            mAnimator = gameObject.GetComponent<Animator>();
            animationEventCallback = gameObject.GetComponent<AnimationEventCallback>();
            // The out clip ends by deactivating the panel rather than destroying it, so Show can
            // later activate the same instance again.
            animationEventCallback.onAnimationEventCallback += delegate ()
            {
                gameObject.SetActive(false);
            };

            mNextBtn = CandyUtils.FindGameObject(gameObject, "next").GetComponent<Button>();
            mNextBtn.onClick.AddListener(OnNextClick);
            mNextBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click"; ;
            mNextBtn.gameObject.SetActive(true);

            // The panel needs a scene object named ClawControl; its flyTextUI shows the no-ads
            // tip.
            clawControl = GameObject.Find("ClawControl").GetComponent<ClawControl>();

            mCoinNum = CandyUtils.FindGameObject(this.gameObject, "num").GetComponent<Text>();

            mCoinNum.text = GameManager.Instance.GetCurrentCoin().ToString();

            GameManager.Instance.onCoinChangeEvent += this.RefreshCoinNum;

            isInit = true;

            CandyUtils.AutoSetLabel(gameObject);

        }
    }

    void RefreshCoinNum()
    {
		mCoinNum.text = GameManager.Instance.GetCurrentCoin().ToString();
    }


    void InitSpin()
    {
		GameObject spinGo = CandyUtils.FindGameObject(gameObject, "spin");

		spinTrans = spinGo.GetComponent<RectTransform>();

		rollingBtn = CandyUtils.FindGameObject(gameObject, "rolling").GetComponent<Button>();
		rollingBtn.onClick.AddListener(OnRollingClick);
        rollingBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
        rollingBtn.gameObject.AddComponent<TapticButton>();


		rollingAgainBtn = CandyUtils.FindGameObject(gameObject, "rollingAgain").GetComponent<Button>();
		rollingAgainBtn.onClick.AddListener(OnRollingAgainClick);
        rollingAgainBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

		LoadSpin();

    }

	void LoadSpin(){



		prizeRateList.Clear();
        // The integer Range excludes its upper bound, so spinType is 1 to 4. It picks which
        // template set "spinType:slot" keys read from.
        spinType = UnityEngine.Random.Range(1, 5);

		// Slots are numbered from 1, but their ratios go into prizeRateList from index 0. Spin's
		// prizeNo is that 0-based index, and CheckSpinGift adds 1 to get back to the slot.
		for (int i = 1; i <= 8; i++)
		{
			GameObject pos = CandyUtils.FindGameObject(gameObject, "pos" + i);

            SpinGiftTemplate st = SpinGiftTemplate.Tem($"{spinType}:{i}");

            string type = st.type;

            // An item the player already owns is shown as its coin value. CheckSpinGift repeats
            // this same check, so the payout matches what the slot showed.
            if (type == "item" && GameManager.Instance.GetItemLockState(st.itemKey) == GameManager.LockType.Unlock)
            {
                //已购买则获得金币
                type = "coin";
            }


            if (type == "coin")
			{

                
                GameObject posCoin = CandyUtils.FindGameObject(pos, "coinpos");
                CandyUtils.FindGameObject(CandyUtils.InstantiatePrefab("Perfabs/SpinObj/coin", posCoin), "num").GetComponent<Text>().text = st.coinNum.ToString();
            }
			else if (type == "item")
			{
                // itemKey has the form "kind:index". If the index part does not parse, itemIndex
                // stays 0.
                string[] splits = st.itemKey.Split(':');
                string itemType = splits[0];
                int itemIndex = 0;
                int.TryParse(splits[1],out itemIndex);

                if (itemType == "claw")
				{
                    GameObject posCoin = CandyUtils.FindGameObject(pos, "clawpos");
					CandyUtils.InstantiatePrefab(string.Format("Perfabs/Claw/claw{0}_ui", itemIndex), posCoin);
				}
                else if (itemType == "target")
				{
					GameObject posCoin = CandyUtils.FindGameObject(pos, "targetpos");
                    CandyUtils.InstantiatePrefab(string.Format("Perfabs/Target/target{0}_UI", itemIndex), posCoin);

                }
                    

			}else if (type == "hint"){
                GameObject posCoin = CandyUtils.FindGameObject(pos, "hintpos");
                CandyUtils.FindGameObject(CandyUtils.InstantiatePrefab("Perfabs/SpinObj/hint", posCoin), "num").GetComponent<Text>().text = st.hintNum.ToString();
            }

			// A ratio is added for every slot, whatever its type, so index i-1 always matches slot
			// i.
			prizeRateList.Add(st.ratio);

		}
	}

	void Spin(){

        spinTime++;

		// Cumulative pick. With ratios 0.2, 0.1, 0.2, a roll of 0.25 misses the 0.2 total but
		// falls under 0.3, so prizeNo is 1, which is slot pos2. If the roll is not below the
		// running total at any slot, prizeNo stays 0.
		float spinRate = UnityEngine.Random.Range(0f, 1f);
		int prizeNo = 0;

        float totalRate = 0;
		for (int i = 0; i < prizeRateList.Count; i++)
		{
			totalRate += prizeRateList[i];

			if (spinRate < totalRate)
			{
				prizeNo = i;
				break;
			}
		}
		// The first term cancels the current angle. Each slot is 45° (8 × 45 = 360). A ±10° jitter
		// is added, then 10 to 15 full turns. For z = 90 and prizeNo = 2 with no jitter and 12
		// turns: 90 + (−90 − 90 − 4320) = −4410, which is −90 mod 360, i.e. −45 × 2.
		float endRotate = -spinTrans.eulerAngles.z - 45f * prizeNo - UnityEngine.Random.Range(-10f, 10f) - UnityEngine.Random.Range(10, 16) * 360f;

		// LocalAxisAdd adds endRotate to the current rotation instead of setting an absolute
		// angle. That is why the current angle is subtracted first. The prize is only paid when
		// the 5 s tween completes.
		spinTrans.DOLocalRotate(new Vector3(0, 0, endRotate), 5f, RotateMode.LocalAxisAdd)
			.SetEase(Ease.InOutQuad)
			.OnComplete(() =>
			{
				CheckSpinGift(prizeNo);

				SampleSound2D.StopEffect("spin_rolling");
				SampleSound2D.PlayEffect("spin_stop");
			});

        Debug.Log($"prizeNo:{prizeNo},prizeCoin:{SpinGiftTemplate.Tem($"{spinType}:{prizeNo + 1}").coinNum},rotate:{endRotate % 360f}");

        // The spin button is hidden as soon as the tween starts, so the wheel cannot be started
        // again mid-spin.
        rollingBtn.gameObject.SetActive(false);

		SampleSound2D.PlayEffect("spin_rolling",true,0f,0.5f);
		
	}


	void CoinFly()
	{
		mCoinNum.text = GameManager.Instance.GetCurrentCoin().ToString();

	}

	/// <summary>
	/// The full amount is added to GameManager at once. The label is then counted up from the
	/// earlier balance in steps of downscaleRate. For 50 coins, showCoin is 16, so the flying coins
	/// raise the label by 48.
	/// </summary>
	void CoinFly(int gotCoin)
	{
		SampleSound2D.PlayEffect("finish_coin");
		
		GameObject spinGo = CandyUtils.FindGameObject(gameObject, "spin");
		GameObject coinGo = CandyUtils.FindGameObject(gameObject, "coin");

        int localCoin = GameManager.Instance.GetCurrentCoin();

		GameManager.Instance.AddCoin(gotCoin, "spin", false);

		int downscaleRate = 3;
		int showCoin = gotCoin / downscaleRate;

        for (int i = 0; i < showCoin; i++)
        {
			// Each coin starts fully transparent, and coin i begins its fade 0.05 s × i later, so
			// the coins appear one after another.
			GameObject newCoin = GameObject.Instantiate(Resources.Load<GameObject>("Perfabs/coin"));
			newCoin.transform.SetParent(spinGo.transform.parent);
			//如果是Camera.main上的图片需要减9.6/19.2，如果是overlay需要除768
			newCoin.transform.position = spinGo.transform.position + new Vector3(UnityEngine.Random.Range(-200f, 200f) / 768f, UnityEngine.Random.Range(-200f, 200f) / 768f, 0);
            newCoin.transform.localScale = Vector3.one * 0.5f;
            var newCoinImage = newCoin.GetComponent<Image>();
            newCoinImage.color = new Color(1,1,1,0);

			Sequence s = DOTween.Sequence();
			s.AppendInterval(0.05f * i);
			s.Append(newCoinImage.DOFade(1, UnityEngine.Random.Range(0.3f, 0.6f)));
			s.Append(newCoin.transform.DOJump(coinGo.transform.position, 0.3f, 1, 1f).SetEase(Ease.InSine));
            s.OnComplete(() =>
			{
				   localCoin += downscaleRate;
				   mCoinNum.text = localCoin.ToString();

				   // 金币飞入特效
				   newCoin.SetActive(false);

				   SampleSound2D.PlayEffect("finish_coinget");
                
			   });
        }
	
		Sequence s2 = DOTween.Sequence();
		// Coin i finishes by 0.05 × i + 0.6 + 1.0 s. The last coin, i = showCoin − 1, is therefore
		// done before 0.05 × showCoin + 1.6. This callback runs after every coin has landed.
		s2.AppendInterval(0.05f * showCoin + 1.6f);
        s2.AppendCallback(()=>{
            
            
                // The second AddCoin call adds 0 coins and passes true, and it runs after the
                // animation rather than with the first call.
                GameManager.Instance.AddCoin(0, "spin", true);

                mNextBtn.gameObject.SetActive(true);

                           //点击下一关的缝隙跳过
                if (spinTime < MaxSpinTime)
                {
                    // While fewer spins than the limit have been used, the In2 clip replays. With
                    // the default limit of 2, this happens after the first spin only.
                    mAnimator.Play("SpineUI@In2");
                }

            
        });



	}

    /// <summary>
    /// The next button is hidden while the ad runs and only comes back after a prize is paid. Spin
    /// runs only when the ad callback reports true. If no ad is ready, a tip is shown instead.
    /// </summary>
    void OnRollingClick()
    {
        SampleSound2D.StopEffect("spin_rolling");

        if (GameApplication.Instance.IsIncentivizedAdAvailable())
        {
            mNextBtn.gameObject.SetActive(false);

            GameApplication.Instance.ShowIncentivizedAd(delegate (bool b) {
                if (b)
                {
                    GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>() {
                        {"level",GameManager.Instance.ChooseLevelNo},
                        {"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo)},
                        {"levelType",GameManager.Instance.isLevelTypeA?"A":"B"},
                        {"type","finish_spin"},
                        {"action","finish"},
                    });

                    Spin();
                }
                else
                {
                    GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>() {
                        {"level",GameManager.Instance.ChooseLevelNo},
                        {"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo)},
                        {"levelType",GameManager.Instance.isLevelTypeA?"A":"B"},
                        {"type","finish_spin"},
                        {"action","fail"},
                        {"reason","usercancel"},
                        {"network", Application.internetReachability.ToString() }
                    });

                    WatchAdFail();
                }
            });
        }
        else
        {
            GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>() {
                {"level",GameManager.Instance.ChooseLevelNo},
                {"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo)},
                {"type","finish_spin"},
                {"action","fail"},
                {"reason","notready"},
                {"network", Application.internetReachability.ToString() }
            });

            Debug.Log("no video load");
            clawControl.flyTextUI.ShowTip("tip:noads");
        }
    }



    /// <summary>
    /// This follows the same ad flow as OnRollingClick, but after a paid spin it hides both spin
    /// buttons. It logs under the type "finish_spinagin".
    /// </summary>
    void OnRollingAgainClick()
    {
        SampleSound2D.StopEffect("spin_rolling");

        if (GameApplication.Instance.IsIncentivizedAdAvailable())
        {
            mNextBtn.gameObject.SetActive(false);

			GameApplication.Instance.ShowIncentivizedAd(delegate (bool b) {
				if (b)
				{
					GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>() {
						{"level",GameManager.Instance.ChooseLevelNo},
						{"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo)},
						{"levelType",GameManager.Instance.isLevelTypeA?"A":"B"},
						{"type","finish_spinagin"},
						{"action","finish"},
					});

					Spin();


                    rollingAgainBtn.gameObject.SetActive(false);
                    rollingBtn.gameObject.SetActive(false);
				}
				else
				{
					GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>() {
						{"level",GameManager.Instance.ChooseLevelNo},
						{"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo)},
						{"levelType",GameManager.Instance.isLevelTypeA?"A":"B"},
						{"type","finish_spinagin"},
						{"action","fail"},
						{"reason","usercancel"},
						{"network", Application.internetReachability.ToString() }
					});

					WatchAdFail();
				}
			});
        }
        else
        {
			GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>() {
				{"level",GameManager.Instance.ChooseLevelNo},
				{"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo)},
				{"type","finish_spinagin"},
				{"action","fail"},
				{"reason","notready"},
				{"network", Application.internetReachability.ToString() }
			});

			Debug.Log("no video load");
			clawControl.flyTextUI.ShowTip("tip:noads");
        }

    }


    /// <summary>
    /// Activation and Init only happen when the panel is not already active and enabled. Unity
    /// calls Start on the first activation, which builds the wheel through InitSpin.
    /// </summary>
    public void Show(int leftStar)
    {
        if (!this.isActiveAndEnabled)
        {
            this.gameObject.SetActive(true);
            this.Init();
        }

    }

    void OnNextClick()
    {

        // The Out clip ends with the animation event wired in Init, which deactivates the panel.
        mAnimator.Play("SpineUI@Out");
        SampleSound2D.PlayEffect("general_popout");
        SampleSound2D.StopEffect("spin_rolling");

    }

    void WatchAdSuccess()
    {
        rollingAgainBtn.gameObject.SetActive(false);
        rollingBtn.gameObject.SetActive(true);
    }

    void WatchAdFail()
    {
        Debug.Log("show ads fail");
    }


    /// <summary>
    /// prizeNo is the 0-based index chosen by Spin, so prizeIndex is the wheel slot's number. For
    /// coin prizes, the next button and the In2 replay are handled in CoinFly's delayed callback;
    /// the item and hint branches do both here directly.
    /// </summary>
    public void CheckSpinGift(int prizeNo)
    {

        int prizeIndex = prizeNo + 1;

        SpinGiftTemplate st = SpinGiftTemplate.Tem($"{spinType}:{prizeIndex}");

        string type = st.type;

        if (type == "item" && GameManager.Instance.GetItemLockState(st.itemKey) == GameManager.LockType.Unlock)
        {
            //已购买则获得金币
            type = "coin";
        }


        if (type == "coin")
        {
            CoinFly(st.coinNum);
        }
        else if (type == "item")
        {
            // Once the item is unlocked, the slot's claw or target icon is replaced with its coin
            // icon. This matches the way LoadSpin shows items the player already owns.
            GameManager.Instance.UnlockItem(st.itemKey, false);
            GetClothUI.GetItem(st.itemKey);
            

            GameObject pos = CandyUtils.FindGameObject(gameObject, "pos" + prizeIndex);
			GameObject posCloth = CandyUtils.FindGameObject(pos, "clawpos");
            GameObject posTarget = CandyUtils.FindGameObject(pos, "targetpos");

            // Only the first child of each anchor is removed, and Destroy takes effect at the end
            // of the frame.
            if (posCloth.transform.childCount > 0)
            {
                Destroy(posCloth.transform.GetChild(0).gameObject);
            }

            if (posTarget.transform.childCount > 0)
            {
                Destroy(posTarget.transform.GetChild(0).gameObject);
            }


			GameObject posCoin = CandyUtils.FindGameObject(pos, "coinpos");
            CandyUtils.FindGameObject(CandyUtils.InstantiatePrefab("Perfabs/SpinObj/coin", posCoin), "num").GetComponent<Text>().text = st.coinNum.ToString();

			mNextBtn.gameObject.SetActive(true);

			//点击下一关的缝隙跳过
			if (spinTime < MaxSpinTime)
			{
				mAnimator.Play("SpineUI@In2");
			}


        }else if (type == "hint"){

            GetHintUI.GetFreeHint(st.hintNum);

            mNextBtn.gameObject.SetActive(true);

			//点击下一关的缝隙跳过
			if (spinTime < MaxSpinTime)
			{
				mAnimator.Play("SpineUI@In2");
			}

		}

    }

}
