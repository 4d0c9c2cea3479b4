/*
 * Shows the retry panel and restarts the chosen level when the attached AnimationEventCallback
 * fires, logging a "levelstart" analytics event and reloading the Game scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class RetryUI : MonoBehaviour
{
    GameObject mRetryBtn;
    bool isInit;
    AnimationEventCallback animationEventCallback;

    void Awake()
    {
        Init();
    }

    private void Init()
    {
        // Awake and Show both call Init, so this flag keeps the handler from being subscribed
        // twice, which would run OnRetryClick twice per event.
        if (!isInit)
        {
            animationEventCallback = gameObject.GetComponent<AnimationEventCallback>();
            animationEventCallback.onAnimationEventCallback += () =>
            {
                OnRetryClick();
            };
            isInit = true;
        }
    }

    public void Show()
    {
        // Only a hidden panel is activated and relabelled, so calling Show again does nothing.
        if (!isActiveAndEnabled)
        {
            gameObject.SetActive(true);

            Init();
            CandyUtils.AutoSetLabel(gameObject);
        }
    }
    
    void OnRetryClick()
    {
        if (!CandyUtils.CanClick("retry", 0.5f))
            return;

        GameManager.Instance.retryCount++;
        // The "fail" type marks this level start as a retry after a loss.
        GameApplication.Instance.UnityAnalyticsCustom("levelstart", new System.Collections.Generic.Dictionary<string, object>() { { "level", GameManager.Instance.ChooseLevelNo }, { "realLevel", GameManager.Instance.GetRealLevel(GameManager.Instance.ChooseLevelNo) }, { "levelType", GameManager.Instance.isLevelTypeA ? "A" : "B" }, { "type", "fail" } });
        Loading.Instance.LoadScene(Loading.Scene.Game, 2);
    }
}
