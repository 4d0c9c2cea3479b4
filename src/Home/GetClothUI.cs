/*
 * Shows a popup for a newly unlocked cloth item and queues further unlocks in a static list.
 * GetItem shows a popup at once unless an open one exists; in that case the key waits in the queue
 * until a close shows it. Use equips the item, sets s_selectClothHere, notifies an open ClothUI
 * and then closes. OnCloseClick then either reloads the Game scene, opens the next queued item or
 * continues the finish screen's flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetClothUI : MonoBehaviour
{
    /// <summary>
    /// Static, so queued keys live for the whole process, independent of any popup instance.
    /// </summary>
    public static List<string> s_WaitShowUnlockItem = new List<string>();

    /// <summary>
    /// 外部调用弹出新的解锁成就
    /// </summary>
    public static void GetItem(string itemKey)
    {
        // The popup is found by the name assigned below. A popup already marked isClose does not
        // block a new one.
        if (GameObject.Find("GetClothUI") && !GameObject.Find("GetClothUI").GetComponent<GetClothUI>().isClose)
        {
            s_WaitShowUnlockItem.Add(itemKey);
            return;
        }

        var getUIGo = CandyUtils.InstantiatePrefab("Perfabs/Home/GetclothUI");
        getUIGo.name = "GetClothUI";
        var getUI = getUIGo.GetComponent<GetClothUI>();
        getUI.ShowUnlockItem(itemKey);
        // Removes the first matching queued entry; nothing happens if the key was not queued.
        s_WaitShowUnlockItem.Remove(itemKey);

    }

    private string unlockItemKey = "";




    private ClothUI clothUI;

    private GameManager.ItemType itemType;

    private int itemNo;

    /// <summary>
    /// Set by OnUseClick and read, then cleared, in OnCloseClick.
    /// </summary>
    public static bool s_selectClothHere = false;

    private void Awake()
    {
        Canvas canvas = this.gameObject.GetComponent<Canvas>();
        var cameraGo = GameObject.Find("UICamera");
        // Prefers the UI camera and falls back to the main camera for the canvas.
        if (!cameraGo)
        {
            cameraGo = GameObject.Find("Main Camera");
        }
        canvas.worldCamera = cameraGo.GetComponent<Camera>();
        var selectButtonGo = CandyUtils.FindGameObject(this.gameObject, "select");
        var selectButton = selectButtonGo.GetComponent<Button>();
        selectButton.onClick.AddListener(OnUseClick);

        var closeButtonGo = CandyUtils.FindGameObject(this.gameObject, "close");
        var closeButton = closeButtonGo.GetComponent<Button>();
        closeButton.onClick.AddListener(OnCloseClick);
        CandyUtils.AutoSetLabel(this.gameObject);
        selectButtonGo.AddComponent<ButtonSoundEffect>().sound = "general_click";
        closeButtonGo.AddComponent<ButtonSoundEffect>().sound = "general_click";

        // Null when no ChangeclothUI object is in the scene; OnUseClick checks for this.
        clothUI = GameObject.Find("ChangeclothUI")?.GetComponent<ClothUI>();
    }

    public void ShowUnlockItem(string itemKey)
    {
        unlockItemKey = itemKey;

        // The template key is split on ':'; for example, target:2 loads target2_UI under
        // targetPos. An unknown name leaves itemGo null and itemType unchanged.
        string[] keys = ItemTemplate.Tem(unlockItemKey).key.Split(':');
        var itemName = keys[0];
        int.TryParse(keys[1], out itemNo);


        GameObject posGo;
        GameObject itemGo = null;
        if (itemName == "claw")
        {
            itemType = GameManager.ItemType.Claw;
            posGo = CandyUtils.FindGameObject(this.gameObject, "clawPos");
            itemGo = CandyUtils.InstantiatePrefab(string.Format("Perfabs/Claw/claw{0}_ui", itemNo), posGo);
        }
        else if (itemName == "target")
        {
            itemType = GameManager.ItemType.Target;
            posGo = CandyUtils.FindGameObject(this.gameObject, "targetPos");
            itemGo = CandyUtils.InstantiatePrefab(string.Format("Perfabs/Target/target{0}_UI", itemNo), posGo);
        }
        else if (itemName == "bg")
        {
            itemType = GameManager.ItemType.Bg;
            posGo = CandyUtils.FindGameObject(this.gameObject, "bgPos");
            itemGo = CandyUtils.InstantiatePrefab(string.Format("Perfabs/Bg/bg{0}ui", itemNo), posGo);
        }
        if (itemGo != null) itemGo.GetComponent<Animator>().SetBool("selected", true);

        Text getText = CandyUtils.FindGameObject(this.gameObject, "@Get:getText").GetComponent<Text>();
        // Launch-gift unlocks replace the caption with the daily text.
        if (ItemTemplate.Tem(unlockItemKey).LockType == (int)GameManager.LockType.LaunchGift)
        {
            getText.text = StringTemplate.Tem("@Get:Daily").text;
        }
    }

    void Start()
    {
    }


    void OnCloseClick()
    {

        isClose = true;
        // over stays true only if an item was equipped here, nothing is queued, and HomeUI exists
        // without ChangeclothUI.
        bool over = true;
        if (!s_selectClothHere)
        {
            over = false;
        }

        if (s_WaitShowUnlockItem.Count > 0)
        {
            over = false;
        }

        GameObject homeUI = GameObject.Find("HomeUI");
        GameObject changeClothUI = GameObject.Find("ChangeclothUI");

        GameObject finishUI = GameObject.Find("FinishUI");
        if (!finishUI)
        {
            finishUI = GameObject.Find("FinishUI_B");
        }

        if (homeUI && changeClothUI)
        {
            s_selectClothHere = false;
            over = false;
        }
        else if (!homeUI)
        {
            s_selectClothHere = false;
            over = false;
        }

        if (over)
        {
            s_selectClothHere = false;
            Loading.Instance.LoadScene(Loading.Scene.Game);
            return;
        }
        else
        {
            // This popup is already marked closed, so GetItem opens a fresh popup for the first
            // queued key.
            if (s_WaitShowUnlockItem.Count > 0)
            {
                GetItem(s_WaitShowUnlockItem[0]);
            }
            else if (finishUI)
            {
                finishUI.GetComponent<Finish>().RealNextMethod();
            }
        }
        // Not reached when the scene reloads, because that path returns early.
        this.gameObject.GetComponent<Animator>().Play("getcloth@out");
    }


    void OnUseClick()
    {
        GameManager.Instance.SetCurrentItemNo(itemType, itemNo);
        s_selectClothHere = true;
        if (clothUI)
        {
            clothUI.ItemChange();
            clothUI.RefreshUI();
        }
        OnCloseClick();
    }

    public bool isClose = false;

    void Update()
    {
    }
}
