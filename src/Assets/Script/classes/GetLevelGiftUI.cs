/*
 * Shows a popup for a level-count gift (hints, coins or an unlockable claw, target or background)
 * and lets the player open it, equip the item or close it. GetItem creates the prefab under UIRoot
 * and hands the template to ShowUnlockItem, which stores it and turns on the slot and buttons for
 * that gift type. Awake points the canvas at a camera, wires the buttons and binds the animation
 * event that destroys the popup. Each button handler is throttled by CandyUtils.CanClick with a
 * 0.5 second interval, and OnUseClick relies on itemType and itemNo filled by the "item" branch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GetLevelGiftUI : MonoBehaviour{
	/// <summary>
	/// Set only when the gift type is "item"; OnUseClick passes these to GameManager to equip the
	/// item.
	/// </summary>
	private GameManager.ItemType itemType;
	private int itemNo;
	/// <summary>
	/// Becomes true once a close click passes the click throttle.
	/// </summary>
	public bool isClose = false;
	private LevelCountGiftTemplate mGiftTem;
	// Use this for initialization
	void Awake () {
		// The canvas uses the object named "UICamera" if found, otherwise the one named "Main
		// Camera".
		Canvas canvas = this.gameObject.GetComponent<Canvas>();
		GameObject cameraObj = GameObject.Find("UICamera");
		if (!cameraObj){
			cameraObj = GameObject.Find("Main Camera");
		}
		canvas.worldCamera = cameraObj.GetComponent<Camera>();
		Button openBtn = CandyUtils.FindGameObject(this.gameObject,"open").GetComponent<Button>();
		openBtn.onClick.AddListener(OnOpenClick);
		Button useBtn = CandyUtils.FindGameObject(this.gameObject,"select").GetComponent<Button>();
		useBtn.onClick.AddListener(OnUseClick);
		Button closeBtn = CandyUtils.FindGameObject(this.gameObject,"close").GetComponent<Button>();
		closeBtn.onClick.AddListener(OnCloseClick);

		Button closeBtn2 = CandyUtils.FindGameObject(this.gameObject,"closeCenter").GetComponent<Button>();
		closeBtn2.onClick.AddListener(OnCloseClick);

		CandyUtils.AutoSetLabel(this.gameObject);
		///////sound/////////
		useBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		closeBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		closeBtn2.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		openBtn.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		
		// The popup is destroyed only through this animation event, so closing plays the out clip
		// instead of destroying the object directly.
		this.gameObject.GetComponent<AnimationEventCallback>().onAnimationEventCallback += delegate(){
			Destroy(this.gameObject);
		};



	}

	public static void GetItem(LevelCountGiftTemplate giftTem){
		// Awake runs during instantiation, so the buttons are wired before ShowUnlockItem fills in
		// the gift.
		GameObject item = CandyUtils.InstantiatePrefab("Perfabs/Home/GetgiftUI",GameObject.Find("UIRoot"));
		item.name="GetgiftUI";
		item.GetComponent<GetLevelGiftUI>().ShowUnlockItem(giftTem);
	}


	public void ShowUnlockItem(LevelCountGiftTemplate giftTem){
		mGiftTem = giftTem;
		// The type string picks the slot: "hint" and "coin" show the centre close button, "item"
		// shows the close and select buttons, and any other type turns on no slot.
		if (giftTem.type == "hint")
		{
			GameObject itemGo=CandyUtils.FindGameObject(this.gameObject,"hintpos");
			
			Text hintNum = CandyUtils.FindGameObject(itemGo,"num").GetComponent<Text>();
			hintNum.text = giftTem.hintNum.ToString();
			itemGo.SetActive(true);
			CandyUtils.FindGameObject(this.gameObject,"closeCenter").SetActive(true);
		}
		else if (giftTem.type == "coin")
		{
			GameObject itemGo=CandyUtils.FindGameObject(this.gameObject,"coinPos");
			
			Text coinNum = CandyUtils.FindGameObject(itemGo,"num").GetComponent<Text>();
			coinNum.text = giftTem.coinNum.ToString();
			itemGo.SetActive(true);
			CandyUtils.FindGameObject(this.gameObject,"closeCenter").SetActive(true);
		}else if (giftTem.type == "item"){
			CandyUtils.FindGameObject(this.gameObject,"close").SetActive(true);
			CandyUtils.FindGameObject(this.gameObject,"select").SetActive(true);
			ItemTemplate tem = ItemTemplate.Tem(giftTem.itemKey);
			// The key has the form name:number, so "claw:3" gives nameStr "claw" and itemNo 3 and
			// loads "Perfabs/Claw/claw3_ui"; if the number fails to parse, itemNo becomes 0.
			string[] arr = tem.key.Split(':');
			string nameStr = arr[0];
			int.TryParse(arr[1],out itemNo);
			GameObject itemGo = null;
			if (nameStr == "claw")
			{
				itemType = GameManager.ItemType.Claw;
				itemGo = CandyUtils.FindGameObject(this.gameObject,"clawPos");
				CandyUtils.InstantiatePrefab(String.Format("Perfabs/Claw/claw{0}_ui",itemNo),itemGo);
			}
			else if (nameStr == "target")
			{
				itemType = GameManager.ItemType.Target;
				itemGo = CandyUtils.FindGameObject(this.gameObject,"targetPos");
				CandyUtils.InstantiatePrefab(String.Format("Perfabs/Target/target{0}_UI",itemNo),itemGo);
			}
			else if (nameStr == "bg")
			{
				itemType = GameManager.ItemType.Bg;
				itemGo = CandyUtils.FindGameObject(this.gameObject,"bgPos");
				CandyUtils.InstantiatePrefab(String.Format("Perfabs/Bg/bg{0}ui",itemNo),itemGo);
			}
		}
		Text texts = CandyUtils.FindGameObject(this.gameObject,"@Get:getText").GetComponent<Text>();
	}

	void OnCloseClick(){
		// The throttle key "close" is shared with the call from OnUseClick, so that call passes
		// its own check here too.
		if (CandyUtils.CanClick("close",0.5f)){
			isClose = true;
			gameObject.GetComponent<Animator>().Play("Getgift@Out");
		}
	}


	void OnUseClick(){
		if (CandyUtils.CanClick("use",0.5f)){
			// Equips the gift item, then reuses the close path to play the out animation.
			Singleton<GameManager>.Instance.SetCurrentItemNo(itemType, itemNo);
			OnCloseClick();
		}
	}

	void OnOpenClick(){
		if (CandyUtils.CanClick("open",0.5f))
		{
			CandyUtils.FindGameObject(this.gameObject,"btnLayer").SetActive(true);
			gameObject.GetComponent<Animator>().Play("Getgift@OpenIn");
			// mGiftTem is set by ShowUnlockItem, which GetItem calls right after creating the
			// popup.
			if (mGiftTem.type == "coin")
			{
				Singleton<GameManager>.Instance.AddCoin(0,"",true);
			}
		}
		
	}

}
