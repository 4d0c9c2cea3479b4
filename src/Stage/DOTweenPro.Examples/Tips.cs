/*
 * Shows the walkthrough page for the chosen level. Awake wires the skip and two close buttons, and
 * from level SMALL_LEVEL_COUNT on it shows only the single close button. Start loads that level's
 * tips prefab and makes it the Scroll View's content. ShowTips activates the page and resets the
 * scroll once layout has run. Closing plays tips@out, whose animation event deactivates the page.
 * Skipping unlocks the current level, moves ChooseLevelNo to the next one, logs a levelstart event
 * and reloads the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// 攻略页
/// </summary>
public class Tips : MonoBehaviour
{

    GameObject levelGo;
    RectTransform levelRectTrans;
    ScrollRect scrollView;

    Animator mAnimator;
    AnimationEventCallback animationCallback;
    GameObject skipGo;
    GameObject closeGo;
    GameObject close_singleGo;

    void Awake()
    {
        mAnimator = gameObject.GetComponent<Animator>();
		animationCallback = gameObject.GetComponent<AnimationEventCallback>();
		animationCallback.onAnimationEventCallback += delegate()
        {
			gameObject.SetActive(false);
		};

		CandyUtils.AutoSetLabel(gameObject);

        skipGo = CandyUtils.FindGameObject(gameObject, "skip");
		closeGo = CandyUtils.FindGameObject(gameObject, "understand");
		// The lookup name, including its space, has to match the child's name in the prefab
		// exactly.
		close_singleGo = CandyUtils.FindGameObject(gameObject, "understand _single");

		skipGo.GetComponent<Button>().onClick.AddListener(OnSkipClick);
		closeGo.GetComponent<Button>().onClick.AddListener(OnCloseClick);
		close_singleGo.GetComponent<Button>().onClick.AddListener(OnCloseClick);

        skipGo.AddComponent<ButtonSoundEffect>().sound = "general_click";
        closeGo.AddComponent<ButtonSoundEffect>().sound = "general_click";
        close_singleGo.AddComponent<ButtonSoundEffect>().sound = "general_click";

        if (GameManager.Instance.ChooseLevelNo >= GameManager.SMALL_LEVEL_COUNT)
        {
            // 第100关起只显示单个关闭按钮
            skipGo.SetActive(false);
            closeGo.SetActive(false);
            close_singleGo.SetActive(true);
        }

    }

    // Start is called before the first frame update
    void Start()
    {

		CandyUtils.AutoSetLabel(gameObject);

		int levelno = GameManager.Instance.ChooseLevelNo;

		CandyUtils.FindGameObject(gameObject, "levelnum").GetComponent<Text>().text = levelno.ToString();

        GameObject Viewport = CandyUtils.FindGameObject(gameObject, "Viewport");

		// A prefab named "level" plus the level number must exist under GameTexture/Tips/Prefab
		// for every level that can open this page.
		levelGo = CandyUtils.InstantiatePrefab("GameTexture/Tips/Prefab/level" + levelno);

        levelRectTrans = levelGo.GetComponent<RectTransform>();
        // SetParent keeps the world transform by default, so the scale is reset to one right
        // after.
        levelRectTrans.SetParent(Viewport.transform);

		levelRectTrans.localScale = Vector3.one;

		scrollView = CandyUtils.FindGameObject(gameObject, "Scroll View").GetComponent<ScrollRect>();
		scrollView.content = levelGo.GetComponent<RectTransform>();


    }

    /// <summary>
    /// The coroutine waits one frame end and then until Start has set scrollView. It waits another
    /// frame end so the new content is laid out. Only then does it scroll to the left edge and
    /// clear the content's z offset.
    /// </summary>
    IEnumerator DelaySetPos()
    {

		yield return new WaitForEndOfFrame();
        yield return new WaitUntil(() =>
        {
            return scrollView != null;
        });

		yield return new WaitForEndOfFrame();

        scrollView.horizontalNormalizedPosition = 0;
        var pos = levelRectTrans.anchoredPosition3D;
        pos.z = 0;
        levelRectTrans.anchoredPosition3D = pos;

        yield return null;
    }



    public void ShowTips()
    {
        gameObject.SetActive(true);

		// StartCoroutine needs an active object, so the page has to be activated first.
		StartCoroutine(DelaySetPos());

        SampleSound2D.PlayEffect("general_popin");
    }
    
    void HideTips()
    {
		mAnimator.Play("tips@out");
        SampleSound2D.PlayEffect("general_popout");
    }

    void OnSkipClick()
    {
		// 记录当前关卡为已解锁
		GameManager.Instance.UnlockLevel(GameManager.Instance.ChooseLevelNo, 0);
		// 选关加1
		GameManager.Instance.ChooseLevelNo = GameManager.Instance.ChooseLevelNo + 1;

		// 统计
		GameApplication.Instance.UnityAnalyticsCustom("levelstart", new Dictionary<string, object>() {
            {"level",GameManager.Instance.GetCurrentLevel()},
			{"realLevel",GameManager.Instance.GetRealLevel(GameManager.Instance.GetCurrentLevel())},
			{"levelType",GameManager.Instance.isLevelTypeA?"A":"B"},
			{"type","skip"}
		});

        // 新关卡战败数重置
		GameManager.Instance.playcountBeforeEnterbackground++;
		// Both play counters count the skip as a play, and ResetRetryInfo runs before the game
		// scene is reloaded with argument 2.
		GameManager.Instance.playCountBeforeFinishAd++;

		GameManager.Instance.ResetRetryInfo();
		Loading.Instance.LoadScene(Loading.Scene.Game, 2);
    }

    void OnCloseClick()
    {
        HideTips();
    }



}
