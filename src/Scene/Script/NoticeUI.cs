/*
 * Shows a one-time prompt asking for notification permission. ShowNotice checks a PlayerPrefs flag
 * and only instantiates the prompt under UIRoot while the flag is still 0. Awake wires the ok and
 * close buttons. Both buttons play the out clip, and ok also registers local notifications. The
 * animation event at the end of the out clip is the only place the panel is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeUI : MonoBehaviour {

    AnimationEventCallback animationEventCallback;

    GameObject okGo;
    GameObject closeGo;

    Animator animator;

    public static void ShowNotice()
    {

        if (PlayerPrefs.GetInt("isShowNotice", 0) == 0)
        {
            // The flag is set before the prompt is created, so the prompt counts as shown even if
            // the player just closes it or the app quits.
            PlayerPrefs.SetInt("isShowNotice", 1);
            GameObject canvasGo = GameObject.Find("UIRoot");
            CandyUtils.InstantiatePrefab("Perfabs/NoticeUI", canvasGo);
        }



    }

    void Awake(){

		CandyUtils.AutoSetLabel(gameObject);
        okGo = CandyUtils.FindGameObject(gameObject, "ok");
        okGo.GetComponent<Button>().onClick.AddListener(OnOkClick);
        okGo.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";


        closeGo = CandyUtils.FindGameObject(gameObject, "close");
        closeGo.GetComponent<Button>().onClick.AddListener(OnCloseClick);
		closeGo.gameObject.AddComponent<ButtonSoundEffect>().sound = "general_click";

        animationEventCallback = gameObject.GetComponent<AnimationEventCallback>();

        // Destroying the panel here, rather than in the click handlers, lets the NoticeUI@Out clip
        // finish before the object goes away.
        animationEventCallback.onAnimationEventCallback += delegate ()
        {
			GameObject.Destroy(gameObject);
		};

        animator = gameObject.GetComponent<Animator>();

    }


    /// <summary>
    /// 申请通知权限
    /// </summary>
    void OnOkClick()
    {

        // Both buttons pass the same "Notice" key and 2f to CanClick, so the two buttons are gated
        // together rather than separately.
        if (CandyUtils.CanClick("Notice",2f)){
            GameApplication.Instance.RegisterLocalNotification();
            animator.Play("NoticeUI@Out");
		}

    }

    void OnCloseClick()
    {
        if (CandyUtils.CanClick("Notice", 2f))
        {
			
            animator.Play("NoticeUI@Out");
        }
    }

    
}
