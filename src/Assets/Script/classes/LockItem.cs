/*
 * Drives one row of the clothing list for a claw, target or background item, showing its preview,
 * its name and whichever control fits: using, select, buy with a purchase, buy with coins or
 * gift-source text. LoadItem must be the first call: it runs Init to cache child objects, wire the
 * buttons and subscribe DoRefresh to clothUI.onUIRefresh, then builds the preview and refreshes.
 * Selecting or buying changes state in GameManager and then asks clothUI to refresh, so the rows
 * are redrawn through their DoRefresh subscriptions. clothUI must be assigned before LoadItem, and
 * OnDestroy removes the subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LockItem : MonoBehaviour {
	private string itemKey="";
	private GameManager.LockType lockState;
	private Button iapButton;
	private Button coinButton;
	private GameObject usingGo;
	private Button selectButton;

	private Text giftText;
	private Text btnText;

	private GameObject newIconGo;
	private int itemNo;
	private GameObject itemGo;
	private GameManager.ItemType itemType;
	private Text itemName;
	private ItemTemplate itemTemplate;

	/// <summary>
	/// Init subscribes to this object's onUIRefresh and OnDestroy unsubscribes, so it must be set
	/// before LoadItem.
	/// </summary>
	public ClothUI clothUI;
    private Animator itemUIAnimator;


    void Awake(){
		
		
	}

	/// <summary>
	/// Called from LoadItem, not Awake; every call adds button listeners and a subscription, so
	/// calling LoadItem once per row keeps one of each.
	/// </summary>
	void Init(){
		itemGo = CandyUtils.FindGameObject(this.gameObject,"item");
		itemName = CandyUtils.FindGameObject(this.gameObject,"name").GetComponent<Text>();

		iapButton = CandyUtils.FindGameObject(this.gameObject,"buy_iap").GetComponent<Button>();
		coinButton = CandyUtils.FindGameObject(this.gameObject,"buy_coin").GetComponent<Button>();
		usingGo = CandyUtils.FindGameObject(this.gameObject,"using");
		selectButton = CandyUtils.FindGameObject(this.gameObject,"select").GetComponent<Button>();

		giftText = CandyUtils.FindGameObject(this.gameObject,"gift").GetComponent<Text>();

		iapButton.onClick.AddListener(OnIapBtnClick);
		coinButton.onClick.AddListener(OnCoinBtnClick);
		selectButton.onClick.AddListener(OnSelectBtnClick);
		///////sound/////////
		iapButton.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		coinButton.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		selectButton.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";
		
		clothUI.onUIRefresh += this.DoRefresh;
	}

	void OnDestroy(){
		clothUI.onUIRefresh -= this.DoRefresh;
	}

	public void LoadItem(string itemKeyStr){
		Init();
		itemTemplate = ItemTemplate.Tem(itemKeyStr);
		itemName.text = itemTemplate.name;
		// A key such as "bg:2" gives nameStr "bg" and itemNo 2 and loads "Perfabs/Bg/bg2ui" under
		// the item slot.
		string[] arr = itemTemplate.key.Split(':');
		string nameStr = arr[0];
		int.TryParse(arr[1],out itemNo);
		GameObject itemCell = null;
		if (nameStr == "claw")
		{
			itemType = GameManager.ItemType.Claw;
            itemCell = CandyUtils.InstantiatePrefab(String.Format("Perfabs/Claw/claw{0}_ui",itemNo),itemGo);
		}
		else if (nameStr == "target")
		{
			itemType = GameManager.ItemType.Target;
            itemCell = CandyUtils.InstantiatePrefab(String.Format("Perfabs/Target/target{0}_UI",itemNo),itemGo);
		}
		else if (nameStr == "bg")
		{
			itemType = GameManager.ItemType.Bg;
            itemCell = CandyUtils.InstantiatePrefab(String.Format("Perfabs/Bg/bg{0}ui",itemNo),itemGo);
        }
        // The preview's Animator receives the "selected" flag in DoRefresh.
        if (itemCell) itemUIAnimator = itemCell.GetComponent<Animator>();
        this.itemKey = itemKeyStr;
		
		lockState = Singleton<GameManager>.Instance.GetItemLockState(itemKeyStr);
		
		// A template LockType of 0 marks an item that needs no purchase. It is unlocked in
		// GameManager on load, so later lock-state lookups report Unlock.
		if (itemTemplate.LockType == 0 && lockState != GameManager.LockType.Unlock){
			Singleton<GameManager>.Instance.UnlockItem(itemKeyStr,false);
			lockState = GameManager.LockType.Unlock;
		}
		DoRefresh();
	}
	void Start () {

	}

	private void OnSelectBtnClick()
	{
		// Equips this item, tells clothUI the selection changed, then refreshes so the old and new
		// rows swap their using and select controls.
		Singleton<GameManager>.Instance.SetCurrentItemNo(itemType,itemNo);
		clothUI.ItemChange();
		CallRefresh();
	}

	void OnIapBtnClick(){
		// The item is unlocked only when the purchase callback reports success; on failure the row
		// stays as it was.
		GameApplication.Instance.IapBuy(itemTemplate.purchaseKey,delegate(bool result,string productIdentifier, string receipt){
			if (result)
			{
				Singleton<GameManager>.Instance.UnlockItem(itemKey, true);
				CallRefresh();
			}
		});
	}

	void OnCoinBtnClick(){
		// Coins are spent and the item unlocked only when the balance covers the template price;
		// otherwise a no-coin tip is shown.
		if (Singleton<GameManager>.Instance.GetCurrentCoin() >= itemTemplate.coin)
		{
			Singleton<GameManager>.Instance.UseCoin(itemTemplate.coin,itemKey);
            Singleton<GameManager>.Instance.UnlockItem(itemKey, true);
            CallRefresh();
		}
		else
		{
			FlyTextUI.ShowTips("tip:nocoin");
		}
	}

	public void DoRefresh(){
		// Any stored state other than Unlock is replaced by the template's LockType, so the
		// template decides which purchase or gift controls a locked item shows.
		lockState = Singleton<GameManager>.Instance.GetItemLockState(itemKey);
		
		if (lockState != GameManager.LockType.Unlock){
			lockState = (GameManager.LockType)(itemTemplate.LockType);
		}

		// Every control is hidden first so each case below only turns on what it needs.
		usingGo.SetActive(false);
		selectButton.gameObject.SetActive(false);
		iapButton.gameObject.SetActive(false);
		coinButton.gameObject.SetActive(false);
		giftText.gameObject.SetActive(false);

		switch(lockState){
			case GameManager.LockType.Unlock:
				// The row shows "using" when this item's number is the one currently equipped for
				// its type, and "select" otherwise.
				if (Singleton<GameManager>.Instance.GetCurrentItemNo(itemType) == itemNo){
					usingGo.SetActive(true);
					itemUIAnimator.SetBool("selected", true);
				}else{
					selectButton.gameObject.SetActive(true);
                    itemUIAnimator.SetBool("selected", false);
                }
				break;
			case GameManager.LockType.IapLock:
				iapButton.gameObject.SetActive(true);
				
				MTApplication.IapProduct product;
				// The store price from the loaded product map is preferred; the template's cost
				// text is shown when the product is not in the map.
				if (GameApplication.Instance.IapProdcutsMap.TryGetValue(itemTemplate.purchaseKey,out product)){
					CandyUtils.FindGameObject(iapButton.gameObject,"num").GetComponent<Text>().text = product.price;
				}else{
					CandyUtils.FindGameObject(iapButton.gameObject,"num").GetComponent<Text>().text = itemTemplate.cost;
				}
			break;
			case GameManager.LockType.CoinLock:
				coinButton.gameObject.SetActive(true);
				CandyUtils.FindGameObject(coinButton.gameObject,"num").GetComponent<Text>().text = itemTemplate.coin.ToString();
				break;
			case GameManager.LockType.CoinAndIapLock:
				iapButton.gameObject.SetActive(true);
				coinButton.gameObject.SetActive(true);
				CandyUtils.FindGameObject(coinButton.gameObject,"num").GetComponent<Text>().text = itemTemplate.coin.ToString();
				MTApplication.IapProduct product2;
				if (GameApplication.Instance.IapProdcutsMap.TryGetValue(itemTemplate.purchaseKey,out product2)){
					CandyUtils.FindGameObject(iapButton.gameObject,"num").GetComponent<Text>().text = product2.price;
				}else{
					CandyUtils.FindGameObject(iapButton.gameObject,"num").GetComponent<Text>().text = itemTemplate.cost;
				}
				break;
			// Gift-only items have no buy buttons and show where the item comes from instead.
			case GameManager.LockType.LevelGift:
			case GameManager.LockType.LaunchGift:
			case GameManager.LockType.Spin:
				iapButton.gameObject.SetActive(false);
				coinButton.gameObject.SetActive(false);
				giftText.gameObject.SetActive(true);
				giftText.text =itemTemplate.giftFrom;
				break;
		}
	}
	
	/// <summary>
	/// Routes the refresh through clothUI so every subscribed row runs its DoRefresh, not just this
	/// one.
	/// </summary>
	void CallRefresh(){
		clothUI.RefreshUI();
	}
}
