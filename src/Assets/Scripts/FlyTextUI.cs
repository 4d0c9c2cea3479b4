/*
 * Shows a short floating text message and, when its animation raises its event, either destroys or
 * hides the object depending on isDestoryAfterFinish. The text comes from a StringTemplate key or
 * from a raw string. The static helpers spawn a fresh prefab that destroys itself afterwards.
 */
using UnityEngine;

public class FlyTextUI : MonoBehaviour {
    Animator mAniamtor;
    AnimationEventCallback animationCallback;
    public bool isDestoryAfterFinish = false;
    UnityEngine.UI.Text flyText;

    bool isInit = false;
    
	void Awake (){
        Init();
	}

    void Init () {
        // The isInit guard keeps the animation callback from being subscribed twice, since both
        // Awake and the Show methods call Init.
        if (!isInit)
        {
            isInit = true;
            mAniamtor = gameObject.GetComponent<Animator> ();
            animationCallback = gameObject.GetComponent<AnimationEventCallback>();
            animationCallback.onAnimationEventCallback += (()=>{
                if (isDestoryAfterFinish)
                {
                    Destroy(this.gameObject);
                }
                else
                {
                    this.gameObject.SetActive(false);
                }
            });
            flyText = CandyUtils.FindGameObject (gameObject, "FlyTextUI:flyText").GetComponent<UnityEngine.UI.Text>();
        }
        
	}

    public void ShowTip(string key = "tip:noads") {
        if (!gameObject.activeSelf)
        {
            // Init runs here too because Awake has not run on an object that was never active.
            Init();
            gameObject.SetActive(true);
        }
        string str = StringTemplate.Tem(key).text;
        flyText.text = str;
    }

    public static void ShowTips(string key = "tip:noads") {
        var ui = CandyUtils.InstantiatePrefab("Perfabs/FlyTextUI").GetComponent<FlyTextUI>();
        ui.name = "tips_temp";
        ui.isDestoryAfterFinish = true;
        ui.ShowTip(key);
    }

    public void ShowTipWithString(string str) {
        if (!gameObject.activeSelf)
        {
            Init();
            gameObject.SetActive(true);
        }
        flyText.text = str;
    }

    public static void ShowTipWithStrings(string str) {
        var ui = CandyUtils.InstantiatePrefab("Perfabs/FlyTextUI").GetComponent<FlyTextUI>();
        ui.name = "tips_temp";
        ui.isDestoryAfterFinish = true;
        ui.ShowTipWithString(str);
    }
}
