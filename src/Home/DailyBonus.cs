/*
 * Builds a daily login reward popup from the stored play-day count. Start lays out seven tiles:
 * skipped days before today, today's claimable tile and future days, each showing its
 * LaunchGiftTemplate reward; the seventh day goes into a separate special container. Claiming
 * through today's tile or the get button runs OnGetClick once. It plays the out animations, grants
 * an item, hints or coins, and stores a flag keyed by today's date in PlayerPrefs. Coin rewards go
 * through GiftCoinFly, which credits the coins at once and counts the label up as coin sprites
 * land.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonus : MonoBehaviour
{
    private GameObject daylayerGo;
    private GameObject specaildayGo;
    private LaunchGiftTemplate todayLaunchTem;
    private GameObject dayNowGo;
    /// <summary>
    /// Played out after the reward is granted; for coin rewards this waits until the flying coins
    /// have landed.
    /// </summary>
    public GameObject coinUI;//UI里的Coin
    public Text mTotalCoinNum;

    /// <summary>
    /// Landing point for the flying coin sprites; their parent is also this object's parent.
    /// </summary>
    public GameObject coinGo;
    /// <summary>
    /// Prevents a second claim when both claim buttons, or one button twice, are pressed.
    /// </summary>
    private bool isGot = false;

    // Use this for initialization
    void Start()
    {
        coinUI.SetActive(true);
        daylayerGo = CandyUtils.FindGameObject(this.gameObject, "daylayer");
        specaildayGo = CandyUtils.FindGameObject(this.gameObject,"specailday");
        // Defaults to 1 when the key has never been stored.
        int loginDaycount = PlayerPrefs.GetInt("TotalPlayDay",1);
        // Maps the day count onto a 1–7 cycle: 1→1, 7→7, 8→1, 9→2.
        int loginName = (loginDaycount - 1) % 7 + 1;

        for (int i = 1; i <= 7; i++)
        {
            LaunchGiftTemplate t = LaunchGiftTemplate.Tem(i.ToString());

            GameObject go;

            if (i < loginName)
            {
                go = CandyUtils.InstantiatePrefab("Perfabs/day_skiped", daylayerGo); 
            }
            else if (i == loginName)  //解锁当天
            {
                // Day seven uses the final-style prefab under the special container instead of the
                // normal row.
                if (i == 7)
                {
                    go = CandyUtils.InstantiatePrefab("Perfabs/day_now_final", specaildayGo); 
                }
                else
                {
                    go = CandyUtils.InstantiatePrefab("Perfabs/day_now", daylayerGo); 
                }
                
                // Stored for OnGetClick; only today's tile gets a click handler.
                todayLaunchTem = t;
                dayNowGo = go;


                var gotBtn = CandyUtils.FindGameObject(go, "page");
                var gotComponent = gotBtn.GetComponent<Button>();
                gotComponent.onClick.AddListener(OnGetClick);
                gotBtn.AddComponent<ButtonSoundEffect>().sound = "general_click";
            }
            else
            {
                if (i == 7)
                {
                    go = CandyUtils.InstantiatePrefab("Perfabs/day_future_final", specaildayGo); 
                }
                else
                {
                    go = CandyUtils.InstantiatePrefab("Perfabs/day_future", daylayerGo); 
                }
                
            }

            var t_date = CandyUtils.FindGameObject(go, "num");

            var textLabel = t_date.GetComponent<Text>();

            // Localized format string, filled with the day number.
            var str = StringTemplate.Tem("Daily:day").text;

            textLabel.text = string.Format(str, i);

            // Items that are already unlocked skip this branch and are shown as coins in the last
            // branch, which matches how OnGetClick pays them out.
            if (t.type == "item" && GameManager.Instance.GetItemLockState(t.itemKey) != GameManager.LockType.Unlock)
            {
                // itemKey has the form name:number, and the number selects the preview prefab; for
                // example, claw:4 loads Perfabs/Claw/claw4_ui. If parsing fails, itemNo is 0.
                string[] keys = t.itemKey.Split(':');
                var itemName = keys[0];
                int itemNo;
                int.TryParse(keys[1], out itemNo);
                if (t.itemKey.Contains("claw"))
                {
                    var clawGo = CandyUtils.FindGameObject(go, "claw");
                    clawGo.SetActive(true);
                    CandyUtils.InstantiatePrefab(string.Format("Perfabs/Claw/claw{0}_ui", itemNo), clawGo);
                }
                else if (t.itemKey.Contains("bg"))
                {
                    var bgGo = CandyUtils.FindGameObject(go, "bg");
                    bgGo.SetActive(true);
                    CandyUtils.InstantiatePrefab(string.Format("Perfabs/Bg/bg{0}ui", itemNo), bgGo);
                }
                else if (t.itemKey.Contains("target"))
                {
                    var targetGo = CandyUtils.FindGameObject(go, "target");
                    targetGo.SetActive(true);
                    CandyUtils.InstantiatePrefab(string.Format("Perfabs/Target/target{0}_UI", itemNo), targetGo);
                }
            }
            else if (t.type == "hint")
            {
                var hintGo = CandyUtils.FindGameObject(go, "hint");
                hintGo.SetActive(true);
                int hintNum = t.hintNum;
                var hintText = CandyUtils.FindGameObject(hintGo, "num");
                hintText.GetComponent<Text>().text = hintNum.ToString();
            }
            else
            {
                var coinGo = CandyUtils.FindGameObject(go, "coin");
                coinGo.SetActive(true);
                var coinText = CandyUtils.FindGameObject(coinGo, "num");
                int coinNum = t.coinNum;
                coinText.GetComponent<Text>().text = coinNum.ToString();
            }

        }

        var btngo = CandyUtils.FindGameObject(this.gameObject, "get");
        var btn = btngo.GetComponent<Button>();

        // Second claim route; it shares OnGetClick with today's tile.
        btn.onClick.AddListener(OnGetClick);
        btngo.AddComponent<ButtonSoundEffect>().sound = "general_click";


        mTotalCoinNum.text = GameManager.Instance.GetCurrentCoin().ToString();

        var targetPos = CandyUtils.FindGameObject(this.gameObject, "targetGo");
        // Shows the currently selected target in its selected animator state.
        var currenttargetGo = CandyUtils.InstantiatePrefab(string.Format("Perfabs/Target/target{0}_UI", GameManager.Instance.GetCurrentTarget()), targetPos);
        currenttargetGo.GetComponent<Animator>().SetBool("selected", true);
        CandyUtils.AutoSetLabel(this.gameObject);

    }

    private void OnGetClick()
    {
        if (isGot)
        {
            return;
        }
        isGot = true;

        this.gameObject.GetComponent<Animator>().Play("Daily@Out");
        dayNowGo.GetComponent<Animator>().Play("Day_now@Out");
        if (todayLaunchTem.type == "item" && GameManager.Instance.GetItemLockState(todayLaunchTem.itemKey) != GameManager.LockType.Unlock)
        {
            GameManager.Instance.UnlockItem(todayLaunchTem.itemKey, true);
            coinUI.GetComponent<Animator>().Play("CoinUI@Out");
        }
        else if(todayLaunchTem.type == "hint")
        {
            // Opens the hint popup, which also adds the hints to the stored count.
            GetHintUI.GetFreeHint(todayLaunchTem.hintNum);

            // Updates the hint counter on the top canvas, but only if the Tips object and its num
            // child both exist.
            var tipsHintGameObject = CandyUtils.FindGameObject("TopUICanvas", "Tips");
            if (tipsHintGameObject)
            {
                var remaindHintGamObject = CandyUtils.FindGameObject(tipsHintGameObject, "num");
                if (remaindHintGamObject)
                {
                    remaindHintGamObject.GetComponent<Text>().text = GameManager.Instance.GetTipHintCount().ToString();
                }
            }

            coinUI.GetComponent<Animator>().Play("CoinUI@Out");
        }
        else
        {
            GiftCoinFly(todayLaunchTem.coinNum);
        }

        // Marks today's bonus as claimed under a key built from today's date.
        PlayerPrefs.SetInt("dayBouns" + DateUtils.GetDateToday(), 1);
    }

    void GiftCoinFly(int gotCoin)
    {
        SampleSound2D.PlayEffect("finish_coin");
        GameObject startCoinGameObject = CandyUtils.FindGameObject(dayNowGo, "coin");
        GameObject endCoinGameObject = coinGo;
        // Read before the coins are added, so the label can count up from the old total.
        int CurrentCoin = GameManager.Instance.GetCurrentCoin();

        GameManager.Instance.AddCoin(gotCoin, "dailybonus", false);

        int downscaleRate = 20;
        // One sprite per 20 coins, using integer division. For example, 100 gives 5 sprites. 110
        // also gives 5, so the label rises by 100. Under 20, no sprites fly.
        int flyCoinCounts = gotCoin / downscaleRate;

        for (var i = 0; i < flyCoinCounts; i++)
        {
            GameObject newCoin = Instantiate(Resources.Load<GameObject>("Perfabs/coin"));
            newCoin.transform.SetParent(endCoinGameObject.transform.parent);

            // Scatters each sprite by up to ±200/768 (about 0.26) units around the start tile.
            newCoin.transform.position = startCoinGameObject.transform.position + new Vector3(UnityEngine.Random.Range(-200f, 200f) / 768f, UnityEngine.Random.Range(-200f, 200f) / 768f, 0);
            newCoin.transform.localScale = Vector3.one * 0.5f;

            Image newCoinImage = newCoin.GetComponent<Image>();
            newCoinImage.color = new Color(1, 1, 1, 0f);

            var sequence = DOTween.Sequence();
            // Starts are staggered by 0.05 s per coin; each coin then fades in over 0.3–0.6 s and
            // jumps to the coin icon over 1 s.
            sequence.AppendInterval(0.05f * i);
            sequence.Append(DOTween.ToAlpha(() => newCoinImage.color, x => newCoinImage.color = x, 1f, UnityEngine.Random.Range(0.3f, 0.6f)));
            sequence.Append(newCoin.transform.DOJump(endCoinGameObject.transform.position, 0.3f, 1, 1f).SetEase(Ease.InSine));//跳起来
            sequence.OnComplete(() =>
            {
                CurrentCoin += downscaleRate;
                mTotalCoinNum.text = CurrentCoin.ToString();
                newCoin.SetActive(false);
                // Plays the pickup sound at most once per 0.05 s under the key coinget.
                if (CandyUtils.CanClick("coinget", 0.05f))
                {
                    SampleSound2D.PlayEffect("finish_coinget");
                }
            });
        }
        var sequence2 = DOTween.Sequence();
        // The last sprite starts at 0.05·(n−1) s and takes at most 1.6 s, so this 0.05·n+1.6 s
        // delay fires after every sprite has landed. For example, n=5 gives 1.85 s.
        sequence2.AppendInterval(0.05f * flyCoinCounts + 1.6f);
        sequence2.AppendCallback(() =>
        {
            GameManager.Instance.AddCoin(0, "dailybonus", true);
            coinUI.GetComponent<Animator>().Play("CoinUI@Out");
        });
    }
}
