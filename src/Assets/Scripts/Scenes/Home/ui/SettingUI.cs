/*
 * Builds and runs a pop-out settings menu. Awake creates one Image and Button child for each entry
 * in m_buttonNameList, keeps the created images in mImageList, and wires up the gear button and a
 * mask. Clicking the gear switches between Show and Hide. Show tweens the images down into a
 * column and fades the mask in; Hide slides them back to zero and fades the mask out. The tweens
 * are tagged with DOTween ids "Show" and "Hide" so each method can kill the other's running
 * tweens. The toggle handlers flip the music, sound or vibration state, swap the sprite and log an
 * analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
public class SettingUI : MonoBehaviour {
	//按钮资源路径
	public string btnSpritePath = "GameTexture/home/setting/";
	//按钮间间距
	public float offset = 90f;
	/// <summary>
	/// Duration in seconds of each button's slide in Show and Hide; the mask fade and the gear
	/// rotation use a fixed 0.2 instead.
	/// </summary>
	public float openTime = 0.2f;
	/// <summary>
	/// Buttons to create, in list order; the order decides each button's place in the column.
	/// </summary>
	public List<SettingBtnEnum> m_buttonNameList = new List<SettingBtnEnum>();
	/// <summary>
	/// Images of the buttons that were kept, in creation order; Show, Hide and RemoveBtn compute
	/// positions from the index here, so button i ends at Y = -(i+1)*offset, for example -90, -180
	/// and -270 with offset 90.
	/// </summary>
	private List<Image> mImageList = new List<Image>();

    private GameObject mSettingGo;
	private GameObject mSettingMaskGo;
	private Image mSettingMaskImage;

	/// <summary>
	/// Set true at the start of Show and false only when the Hide mask fade completes, so a gear
	/// click during that fade still calls Hide.
	/// </summary>
	private bool isSettingShow = false;
	//Mask的不透明度
	public float maskAlpha = 10f/255;
	public enum SettingBtnEnum{
		Rate,
		Music,
		Sound,
		Share,
		Restore,
		NoAds,
        Vibrate,
        GameCenter,
    }
	/// <summary>
	/// Buttons are created before the mask is made first sibling, so the mask ends up behind every
	/// button.
	/// </summary>
	void Awake () {
       
        for (int i =0;i< m_buttonNameList.Count; i++)
        {
            SettingBtnEnum btntype = m_buttonNameList[i];
            AddButton(btntype);
        }
        //设置按钮
        mSettingGo = CandyUtils.FindGameObject(gameObject, "settingBtn");
        mSettingGo.GetComponent<Button>().onClick.AddListener(OnSettingClick);
        mSettingMaskGo = CandyUtils.FindGameObject(gameObject, "settingMask");
		// The mask stays inactive until Show turns it on.
		mSettingMaskGo.SetActive (false);
        mSettingMaskGo.GetComponent<Button>().onClick.AddListener(OnMaskClick);
		mSettingMaskImage = mSettingMaskGo.GetComponent<Image> ();
		mSettingMaskImage.rectTransform.SetAsFirstSibling ();
        mSettingGo.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

    }
    void AddButton(SettingBtnEnum settingBtn){
		// The object is named after the enum value so the click handlers and RemoveBtn can find it
		// again by name through CandyUtils.FindGameObject.
		GameObject btnGo = new GameObject (settingBtn.ToString ());
		Image image = btnGo.AddComponent<Image> ();
		Button button = btnGo.AddComponent<Button> ();
		btnGo.transform.SetParent (gameObject.transform);
		btnGo.transform.localPosition = Vector3.zero;
		btnGo.transform.localScale = Vector3.one;
		switch(settingBtn) {
		case SettingBtnEnum.Rate:
			image.sprite = Resources.Load<Sprite> (btnSpritePath + "rate");
			button.onClick.AddListener (OnRateClick);
			break;
		case SettingBtnEnum.Music:
			// The first sprite reflects the current mute state, so the icon matches the setting
			// already in force.
			if (SampleSound2D.IsBackgroundMute) {
				image.sprite = Resources.Load<Sprite> (btnSpritePath + "music_off");
			} else {
				image.sprite = Resources.Load<Sprite> (btnSpritePath + "music_on");
			}
			button.onClick.AddListener (OnMusicClick);
			break;
		case SettingBtnEnum.Sound:
			if (SampleSound2D.IsSoundEffectMute) {
				image.sprite = Resources.Load<Sprite> (btnSpritePath + "sound_off");
			} else {
				image.sprite = Resources.Load<Sprite> (btnSpritePath + "sound_on");
			}
			button.onClick.AddListener (OnSoundClick);
			break;
		case SettingBtnEnum.Share:
			image.sprite = Resources.Load<Sprite> (btnSpritePath + "share");
			button.onClick.AddListener (OnShareClick);
			break;
            case SettingBtnEnum.Restore:
                image.sprite = Resources.Load<Sprite>(btnSpritePath + "restore");
                button.onClick.AddListener(OnRestoreClick);
                break;
            case SettingBtnEnum.NoAds:
                image.sprite = Resources.Load<Sprite>(btnSpritePath + "noads");
                button.onClick.AddListener(OnNoadsClick);
                break;
            case SettingBtnEnum.Vibrate:
                // Vibration counts as on when the key has never been stored, since the default is
                // 1.
                if (PlayerPrefs.GetInt("is_vibrate_on", 1) == 1)
                {
                    image.sprite = Resources.Load<Sprite>(btnSpritePath + "vibrate_on");
                }
                else
                {
                    image.sprite = Resources.Load<Sprite>(btnSpritePath + "vibrate_off");
                }
                button.onClick.AddListener(OnVibrateClick);
                break;
            case SettingBtnEnum.GameCenter:
                // Without leaderboard support the object is destroyed and the method returns
                // before adding it to mImageList, so the column is packed without a gap.
                if (!GameApplication.Instance.leaderboardSupported)
                {
                    Destroy(btnGo);
                    return;
                }
                image.sprite = Resources.Load<Sprite>(btnSpritePath + "gamecenter");
                button.onClick.AddListener(OnGameCenterClick);
                break;
            default:
                return;
        }
		// Each button starts inactive at the parent's origin; Show activates it and slides it out.
		btnGo.SetActive (false);
		// Each new button is moved behind the earlier siblings.
		image.rectTransform.SetAsFirstSibling ();
		image.SetNativeSize();
		mImageList.Add (image);

		button.gameObject.AddComponent<ButtonSoundEffect> ().sound = "general_click";
	}

    /// <summary>
    /// Destroys the named button and removes its image from mImageList. If the menu is open, the
    /// remaining buttons snap through zero-duration tweens to the repacked positions; removing the
    /// second of three moves the third from -270 to -180.
    /// </summary>
    void RemoveBtn(SettingBtnEnum btnType)
    {
        GameObject btnGo = CandyUtils.FindGameObject(gameObject, btnType.ToString());
        if (btnGo)
        {
            Image image = btnGo.GetComponent<Image>();
            if (image)
            {
                mImageList.Remove(image);
            }
            Destroy(btnGo);
        }
        if (isSettingShow)
        {
            float endValue = 0;
            for (int i = 0; i < mImageList.Count; i++)
            {
                endValue -= offset;
                mImageList[i].gameObject.SetActive(true);
                mImageList[i].rectTransform.DOAnchorPosY(endValue, 0f);
            }
        }
    }
	void OnSettingClick() {
		if (isSettingShow) {
			Hide ();
		} else {
			Show ();
		}
	}
	void OnMaskClick() {
		Hide ();
	}
	void Show() {
		// Killing the hide tweens stops a pending Hide completion from deactivating the buttons or
		// the mask, or clearing isSettingShow, after Show has begun.
		DOTween.Kill ("Hide");
		isSettingShow = true;
		float endValue = 0;
		for (int i = 0;i<mImageList.Count;i++) {
			endValue -= offset;
			mImageList [i].gameObject.SetActive (true);
			mImageList [i].rectTransform.DOAnchorPosY (endValue, openTime).SetEase (Ease.OutBack).SetId("Show");
		}
		mSettingMaskGo.SetActive (true);
		// The alpha is reset to 0 so the fade always starts from transparent.
		mSettingMaskImage.color = new Color (0, 0, 0, 0);
		DOTween.ToAlpha (() => mSettingMaskImage.color, x => mSettingMaskImage.color = x, maskAlpha, 0.2f).SetId("Show");
		// The gear turns to -90 degrees while the menu is open; Hide rotates it back to 0.
		mSettingGo.transform.DOLocalRotate(new Vector3(0,0,-90), 0.2f).SetEase(Ease.OutBack).SetId("Show");
	}
	void Hide() {
		DOTween.Kill ("Show");
		for (int i = 0;i<mImageList.Count;i++) {
			GameObject go = mImageList [i].gameObject;
			go.SetActive (true);
			// Each callback captures its own go, so every button deactivates when its own slide
			// ends.
			mImageList [i].rectTransform.DOAnchorPosY (0, openTime).OnComplete (delegate {
				go.SetActive (false);
			}).SetId("Hide");
		}
		mSettingGo.transform.DOLocalRotate(new Vector3(0,0,0), 0.2f).SetId("Hide");
		// isSettingShow becomes false only when this fade finishes; if Show kills it first, the
		// flag stays true.
		DOTween.ToAlpha (() => mSettingMaskImage.color, x => mSettingMaskImage.color = x, 0, 0.2f).OnComplete (delegate {
			mSettingMaskGo.SetActive (false);
			isSettingShow = false;
		}).SetId("Hide");
	}

	void OnRateClick(){
		// Returns early when CandyUtils.CanClick rejects the "rate" key with a 0.5 interval.
		if (!CandyUtils.CanClick ("rate", 0.5f)) {
			return;
		}
		GameApplication.Instance.RateByUrl ();
		GameApplication.Instance.UnityAnalyticsCustom ("rate", new Dictionary<string, object> (){{ "from", UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name }});
	}

	void OnShareClick(){
		if (!CandyUtils.CanClick ("share", 0.5f)) {
			return;
		}
		// The snapshot is taken first because Share then passes CandyUtils.s_lastCSTexture.
		CandyUtils.DoSnapshot ();
		GameApplication.Instance.Share (StringTemplate.Tem ("Share:Text1").text, CandyUtils.s_lastCSTexture);
		GameApplication.Instance.UnityAnalyticsCustom ("share", new Dictionary<string, object> (){{ "from", UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name }});
	}

	void OnMusicClick(){
        // Finds the button by its enum name on each click instead of keeping a reference.
        Image image = CandyUtils.FindGameObject(gameObject, SettingBtnEnum.Music.ToString()).GetComponent<Image>();
        // The mute flag is flipped first, and the sprite and the analytics "isopen" value follow
        // the new state; "isopen" is true when music is audible.
        SampleSound2D.IsBackgroundMute = !SampleSound2D.IsBackgroundMute;
        if (SampleSound2D.IsBackgroundMute)
        {
            image.sprite = Resources.Load<Sprite>(btnSpritePath + "music_off");
			GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
				{ "type", SettingBtnEnum.Music.ToString()},
				{ "isopen", false }});
        }
        else
        {
            image.sprite = Resources.Load<Sprite>(btnSpritePath + "music_on");
			GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
				{ "type", SettingBtnEnum.Music.ToString()},
				{ "isopen", true }});
        }
	}


    void OnSoundClick()
    {
        Image image = CandyUtils.FindGameObject(gameObject, SettingBtnEnum.Sound.ToString()).GetComponent<Image>();
        // Same toggle pattern as music, applied to the sound-effect mute flag.
        SampleSound2D.IsSoundEffectMute = !SampleSound2D.IsSoundEffectMute;
        if (SampleSound2D.IsSoundEffectMute)
        {
            image.sprite = Resources.Load<Sprite>(btnSpritePath + "sound_off");
			GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
				{ "type", SettingBtnEnum.Sound.ToString()},
				{ "isopen", false }});
        }
        else
        {
            image.sprite = Resources.Load<Sprite>(btnSpritePath + "sound_on");
			GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
				{ "type", SettingBtnEnum.Sound.ToString()},
				{ "isopen", true }});
        }
    }

	void OnNoadsClick(){
	}
	void OnRestoreClick(){
	}

	void OnVibrateClick(){
		Image image = CandyUtils.FindGameObject(gameObject, SettingBtnEnum.Vibrate.ToString()).GetComponent<Image>();
		// Reads the stored flag and writes its opposite, then sets the sprite and analytics to
		// match the new value.
		if (PlayerPrefs.GetInt("is_vibrate_on", 1)==1) {
			PlayerPrefs.SetInt ("is_vibrate_on", 0);
			image.sprite = Resources.Load<Sprite> (btnSpritePath + "vibrate_off");
			GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
				{ "type", SettingBtnEnum.Vibrate.ToString()},
				{ "isopen", false }});
		} else {
			PlayerPrefs.SetInt ("is_vibrate_on", 1);
			image.sprite = Resources.Load<Sprite> (btnSpritePath + "vibrate_on");
			GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
				{ "type", SettingBtnEnum.Vibrate.ToString()},
				{ "isopen", true }});
		}
	}
    void OnGameCenterClick()
    {
        // This analytics event carries only the type, with no "isopen" entry.
        GameApplication.Instance.ShowAchievements();
		GameApplication.Instance.UnityAnalyticsCustom ("setting", new Dictionary<string, object> (){
			{ "type", SettingBtnEnum.GameCenter.ToString()}});
    }
}
