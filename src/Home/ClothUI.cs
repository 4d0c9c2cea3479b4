/*
 * Shows a wardrobe panel with three tabs for claws, targets and backgrounds. Show records where
 * the panel was opened from and activates it, which runs OnEnable: that refreshes the coin label
 * and selects the whale tab. Selecting a tab restores the previous tab's look, clears the scroll
 * content, creates one element prefab per item of the chosen type and then scrolls back to the
 * start. Each element's LockItem gets a reference back to this panel, and ItemChange sets a flag
 * that OnBackClick reads. Leaving from Home after a change reloads the Game scene; otherwise the
 * out animation plays and the animation event callback hides the panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class ClothUI : MonoBehaviour
{
    public delegate void OnClothChange();

    public OnClothChange onClothChange;

    //UI刷新时
    public delegate void OnUIRefresh();

    /// <summary>
    /// Called only through RefreshUI, which skips the call when no handler is attached.
    /// </summary>
    public OnUIRefresh onUIRefresh;

    private Animator mAnimator;
    private GameObject backGo;
    private Text mTotalCoinNum;

    private AnimationEventCallback eventCallback;

    private Button btnClaw;
    private Button btnWhale;
    private Button btnBg;

    private GameObject lineBg;
    private GameObject lineWhale;
    private GameObject lineClaw;

    /// <summary>
    /// The tab currently selected. TabReset reads it to restore that tab's look, so TabSelect must
    /// assign it only after the reset has run.
    /// </summary>
    private GameManager.ItemType tabType;

    //记录当前打开的地方
    public enum ShowPlace
    {
        Home,       //主页面
        Finish,     //过关
        ChooseLevel //选择关卡
    }

    /// <summary>
    /// Set by Show before activation and read only by OnBackClick to choose how the panel is left.
    /// </summary>
    private ShowPlace currentShowPlace;

    // Use this for initialization
    void Awake()
    {
        mAnimator = gameObject.GetComponent<Animator>();

        backGo = CandyUtils.FindGameObject(gameObject, "Back");
        backGo.GetComponent<Button>().onClick.AddListener(OnBackClick);
        backGo.AddComponent <ButtonSoundEffect>().sound = "general_click";

        mTotalCoinNum = CandyUtils.FindGameObject(gameObject, "totalCoinNum").GetComponent<Text>();

        var maskBtn = CandyUtils.FindGameObject(gameObject, "mask");
        maskBtn.GetComponent<Button>().onClick.AddListener(OnBackClick);
        maskBtn.AddComponent<ButtonSoundEffect>().sound = "general_click";

        eventCallback = gameObject.GetComponent<AnimationEventCallback>();
        // Hides the panel whenever the Animator raises its event, so the out animation started by
        // OnBackClick ends with the panel inactive, and a later Show passes its active check
        // again.
        eventCallback.onAnimationEventCallback += () =>
        {
            gameObject.SetActive(false);
        };
        // Keeps the coin label current while the panel exists; the handler is removed in
        // OnDestroy.
        GameManager.Instance.onCoinChangeEvent += RefreshCoin;

        InitTab();
        CandyUtils.AutoSetLabel(gameObject);
    }

    private void OnDestroy()
    {
        // GameManager.Instance is not touched while the application is quitting, so the handler is
        // left attached in that case.
        if (!GameManager.applicationIsQuitting)
        {
            GameManager.Instance.onCoinChangeEvent -= RefreshCoin;
        }
    }

    public void Show(ShowPlace showPlace)
    {
        // A second Show while the panel is open is ignored, so currentShowPlace keeps the first
        // value.
        if (gameObject.activeInHierarchy)
        {
            return;
        }
        currentShowPlace = showPlace;
        // Activation runs OnEnable, which loads the whale tab, so the place must be recorded
        // before this line.
        gameObject.SetActive(true);
    }


    private void RefreshCoin()
    { 
        mTotalCoinNum.text = GameManager.Instance.GetCurrentCoin().ToString();
    }

    private void LoadElement(GameManager.ItemType itemType)
    {
        // Element names are the lowercased enum name plus a 1-based index. For example, Claw with
        // 3 items gives claw:1, claw:2 and claw:3; LockItem.LoadItem receives the same key.
        var itemName = itemType.ToString().ToLower();
        GameObject clawLayerGo = CandyUtils.FindGameObject(gameObject, "clawLayer");
        GameObject Content = CandyUtils.FindGameObject(clawLayerGo,"Content");

        HorizontalLayoutGroup contentTranformLayout = Content.GetComponent<HorizontalLayoutGroup>();
        Transform contentTranform = Content.transform;

        // The count is looked up by the enum's integer value, so ItemCountByType must follow the
        // enum's order.
        int itemCount = GameManager.ItemCountByType[(int)itemType];
       
        for (int index = 1; index <= itemCount; index++)
        {
            GameObject newItemGo = null;
            if (itemType == GameManager.ItemType.Claw)
            {
                newItemGo = CandyUtils.InstantiatePrefab("Perfabs/Home/element_claw");
            }
            else if (itemType == GameManager.ItemType.Target)
            {
                // The Target type uses the whale element prefab, matching the whale tab.
                newItemGo = CandyUtils.InstantiatePrefab("Perfabs/Home/element_whale");
            }
            else if (itemType == GameManager.ItemType.Bg)
            {
                newItemGo = CandyUtils.InstantiatePrefab("Perfabs/Home/element_bg");
            }
            else
            {
                // Any other item type creates no elements.
                continue;
            }
            newItemGo.name = itemName + ":" + index;
            newItemGo.transform.SetParent(contentTranform);
            newItemGo.transform.localScale = Vector3.one;
            // Tweens the local Z to 0 over 0.02 s after reparenting.
            newItemGo.transform.DOLocalMoveZ(0, 0.02f);

            LockItem lockItem = newItemGo.GetComponent<LockItem>();
            lockItem.clothUI = this;
            lockItem.LoadItem(itemName + ":" + index);

            CandyUtils.AutoSetLabel(newItemGo);

        }
        StartCoroutine(MoveContent());
    }

    IEnumerator MoveContent()
    {
        // Waits 0.1 s, then moves the horizontal scroll to its leftmost position (0).
        yield return new WaitForSeconds(0.1f);
        GameObject clawLayerGo = CandyUtils.FindGameObject(this.gameObject, "clawLayer");
        GameObject scrollView = CandyUtils.FindGameObject(clawLayerGo, "Scroll View");
        ScrollRect scrollRect = scrollView.GetComponent<ScrollRect>();
        scrollRect.horizontalNormalizedPosition = 0f;
    }

    private void OnEnable()
    {

        mTotalCoinNum.text = GameManager.Instance.GetCurrentCoin().ToString();
        // Every activation starts on the whale tab and rebuilds its list.
        OnWhaleTabClick();
    }

    private void OnBackClick()
    {
        switch (currentShowPlace)
        {
            case ShowPlace.Home:
                // The flag stays set for the lifetime of this panel, so every later back press
                // from Home reloads the Game scene.
                if (isItemChange)
                {
                    Loading.Instance.LoadScene(Loading.Scene.Game);
                }
                else
                {
                    mAnimator.Play("ChangeclothUI@Out");
                }
                break;
            case ShowPlace.Finish:
                mAnimator.Play("ChangeclothUI@Out");
                break;
            case ShowPlace.ChooseLevel:
                mAnimator.Play("ChangeclothUI@Out");
                break;
        }
    }
    public void RefreshUI()
    {
        if (onUIRefresh != null)
        {
            onUIRefresh();
        }
    }

    private bool isItemChange = false;
    public void ItemChange()
    {
        // Set from outside, for example by GetClothUI after an item is equipped.
        isItemChange = true;
    }

    #region tab选择

    private void TabReset()
    {
        // Restores the tab recorded in tabType to its unselected animation, makes it clickable
        // again and hides its underline.
        switch (tabType)
        {
            case GameManager.ItemType.Claw:
                btnClaw.GetComponent<Animator>().Play("changecloth@tabdown");
                btnClaw.interactable = true;
                lineClaw.SetActive(false);
                break;
            case GameManager.ItemType.Target:
                btnWhale.GetComponent<Animator>().Play("changecloth@tabdown");
                btnWhale.interactable = true;
                lineWhale.SetActive(false);
                break;
            case GameManager.ItemType.Bg:
                btnBg.GetComponent<Animator>().Play("changecloth@tabdown");
                btnBg.interactable = true;
                lineBg.SetActive(false);
                break;
        }
        // Finds Content by name from the panel root and destroys every element in it. Unity
        // carries out Destroy at the end of the frame.
        var contentGameObject = CandyUtils.FindGameObject(gameObject, "Content");
        foreach (Transform child in contentGameObject.transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void TabSelect(Button clickTab)
    {
        TabReset();
        // The active tab is made non-interactable, so it cannot be clicked again until another tab
        // is chosen.
        clickTab.interactable = false;
        clickTab.GetComponent<Animator>().Play("changecloth@tabup");
        if (clickTab == btnClaw)
        {
            tabType = GameManager.ItemType.Claw;
            lineClaw.SetActive(true);
        }
        else if (clickTab == btnWhale)
        {
            tabType = GameManager.ItemType.Target;
            lineWhale.SetActive(true);
        }
        else if (clickTab == btnBg)
        {
            tabType = GameManager.ItemType.Bg;
            lineBg.SetActive(true);
        }
        LoadElement(tabType);
    }

    private void InitTab()
    {
        // The buttons and underline objects are looked up once here; TabReset and TabSelect depend
        // on these references.
        var btn1go = CandyUtils.FindGameObject(gameObject, "button_claw");
        var btn2go = CandyUtils.FindGameObject(gameObject, "button_whale");
        var btn3go = CandyUtils.FindGameObject(gameObject, "button_bg");
        btnClaw = btn1go.GetComponent<Button>();
        btnWhale = btn2go.GetComponent<Button>();
        btnBg = btn3go.GetComponent<Button>();
        btnClaw.onClick.AddListener(OnClawTabClick);
        btnWhale.onClick.AddListener(OnWhaleTabClick);
        btnBg.onClick.AddListener(OnBgTabClick);

        btnClaw.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
        btnWhale.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
        btnBg.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

        lineBg = CandyUtils.FindGameObject(gameObject, "line_bg");
        lineWhale = CandyUtils.FindGameObject(gameObject, "line_whale");
        lineClaw = CandyUtils.FindGameObject(gameObject, "line_claw");

    }

    private void OnClawTabClick()
    {

        TabReset();
        TabSelect(btnClaw);
    }

    private void OnWhaleTabClick()
    {
        TabReset();
        TabSelect(btnWhale);
    }

    private void OnBgTabClick()
    {
        TabReset();
        TabSelect(btnBg);
    }


    #endregion
}
