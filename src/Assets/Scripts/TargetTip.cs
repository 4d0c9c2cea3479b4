/*
 * Shows a talk bubble that follows the level's target object at followOffset, with its text taken
 * once from TargetTalk when the object wakes.
 */
using TMPro;
using UnityEngine;

public class TargetTip : MonoBehaviour
{
    GameObject targetGo;
    Transform targetTrans;

    public Vector3 followOffset;

    bool isShow = false;
    Animator mAnimator;
    AnimationEventCallback animationEventCallback;

    TextMeshPro text;


    void Awake() 
    {
        mAnimator = gameObject.GetComponent<Animator>();
        gameObject.GetComponent<AnimationEventCallback>().onAnimationEventCallback += AnimationEventFinish;
        text = CandyUtils.FindGameObject(gameObject, "text").GetComponent<TextMeshPro>();
        text.text = TargetTalk.GetTheTalk();
    }
    // Use this for initialization
    void Start()
    {

    }

    public void ShowTip()
    {
        isShow = true;
        // Calling Update directly snaps the bubble onto the target before it becomes visible.
        Update();
        gameObject.SetActive(true);
    }
    public void HideTip()
    {
        isShow = false;

        if (gameObject.activeInHierarchy) {
            // The out animation's event then deactivates the object through AnimationEventFinish;
            // an inactive object just has isShow cleared.
            mAnimator.Play("catchhint@out");
        }
        
    }
    void AnimationEventFinish() {
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isShow)
        {
            return;
        }
        if (!targetGo)
        {
            // The target is looked up lazily under Level, and again after it is destroyed.
            targetGo = CandyUtils.FindGameObject("Level", "target");
            if (!targetGo)
            {
                return;
            }
        }
        transform.position = targetGo.transform.position + followOffset;
    }
}
