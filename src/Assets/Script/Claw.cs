/*
 * Drives one round of a physics claw machine as a chain of DOTween tweens, where each tween starts
 * the next one from its completion callback. A drag begun while Idle with coins left switches to
 * FreeMove. Ending the drag lowers the line target, tweens both claw springs, raises the line,
 * carries it back to stationPos.x and tweens the springs again before returning to Idle and
 * spending a coin. Every tween runs on the fixed update, so the joints it edits move in step with
 * physics, and each hand-off is skipped once clawContrl.isFinishShow is set. ClawBreak throws away
 * the current claw rig and rebuilds it from a template.
 */
using UnityEngine;
using DG.Tweening;
using MTApplication;

public class Claw : MonoBehaviour {
    /// <summary>
    /// Stages of one grab, stored in clawStatus and checked by the drag handlers to decide what a
    /// touch may do.
    /// </summary>
    public enum ClawStatus
    {
        Idle = 0,
        FreeMove = 1,
        ClawDown = 2,
        ClawCatch = 3,
        ClawUp = 4,
        ClawBack = 5,
        ClawRelease = 6,
    }

    private ClawControl clawContrl;

    /// <summary>
    /// 爪子移动速度
    /// </summary>
    public float horizontalSpeed = 4f;
    /// <summary>
    /// 爪子深入速度
    /// </summary>
    private float verticalSpeed = 4f;


    /// <summary>
    /// 底部位置y
    /// </summary>
    private float bottomPosY = 3f;
    /// <summary>
    /// 顶部位置y
    /// </summary>
    public float topPosY = 6.603f;

    private Vector2 leftPos;
    private Vector2 rightPos;
    //爪子默认位置
    public Vector2 stationPos;

    public ClawStatus clawStatus;

    //限制抓取关节范围
    private JointAngleLimits2D angerlimitMin;
    private JointAngleLimits2D angerlimitMax;


    private GameObject moveGo;
    private Animator moveAnimator;

    /// <summary>
    /// 绳子
    /// </summary>
    private TargetJoint2D mLineTarget;
    /// <summary>
    /// 左夹
    /// </summary>
    private GameObject mLeftClawGo;
    /// <summary>
    /// 右夹
    /// </summary>
    private GameObject mRightClawGo;
    /// <summary>
    /// 体
    /// </summary>
    private GameObject mBodyGo;
    /// <summary>
    /// 左夹弹簧
    /// </summary>
    private SpringJoint2D mLeftClawSpring;
    /// <summary>
    /// 右夹弹簧
    /// </summary>
    private SpringJoint2D mRightClawSpring;

    /// <summary>
    /// Margin kept between the drag limits and the screen edges; see Start.
    /// </summary>
    public float clawOffsetX = 1.46f;

    [HideInInspector]
    public GameObject dragGo;
    private DragTarget dragTarget;

    /// <summary>
    /// When the safe area is shorter than the screen, moves clawstation by half the world-space
    /// height of 56 screen pixels measured at the top edge. The offset is subtracted, so with an
    /// unrotated camera the station sits lower by that amount.
    /// </summary>
    void Awake ()
    {
        var clawStation = gameObject.FindGameObject("clawstation");
        if ((Screen.height - Screen.safeArea.height) / 2f > 0f)
        {
            var offset = (Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0))
                - Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height - 56, 0))) / 2f;
            clawStation.transform.position = clawStation.transform.position - offset;
        }
    }

	// Use this for initialization
	void Start () {
        clawContrl = GameObject.Find("ClawControl").GetComponent<ClawControl>();
        clawStatus = ClawStatus.Idle;

        clawContrl.ShowUsingClawUI();

        dragGo =  gameObject.FindGameObject("drag");

        moveGo = gameObject.FindGameObject("moveGo");
        // Fires when the rig's entry animation raises its event. It hands the rig from the
        // Animator to physics by disabling the Animator and simulating every child Rigidbody2D,
        // then resets the three claw parts to unit scale. Claw_onBeginDrag refuses drags until
        // this has disabled the Animator.
        moveGo.GetComponent<AnimationEventCallback>().onAnimationEventCallback += delegate
        {
            moveAnimator.enabled = false;

            foreach( var rg in moveGo.GetComponentsInChildren<Rigidbody2D>())
            {
                rg.simulated = true;
            }

            mLeftClawGo.transform.localScale = Vector3.one;
            mRightClawGo.transform.localScale = Vector3.one;
            mBodyGo.transform.localScale = Vector3.one;
            Debug.Log("move finish");

        };

        // Assigning this after the subscription is fine because the delegate reads the field only
        // when the event fires.
        moveAnimator = moveGo.GetComponent<Animator>();


        mLineTarget = gameObject.FindGameObject("line").GetComponent<TargetJoint2D>();
        mLeftClawGo = gameObject.FindGameObject("left");
        mRightClawGo = gameObject.FindGameObject("right");
        mBodyGo = gameObject.FindGameObject("body");
        mLeftClawSpring = mLeftClawGo.GetComponent<SpringJoint2D>();
        mRightClawSpring = mRightClawGo.GetComponent<SpringJoint2D>();

        dragTarget = dragGo.GetComponent<DragTarget>();
        dragTarget.onEndDrag += Claw_onClick;
        dragTarget.onBeginDrag += Claw_onBeginDrag;

        // Drag limits come from the left and right edges of the viewport. If those edges are at x
        // -5 and 5, the limits are -5 + 1.46 - 1 = -4.54 and 5 - 1.46 = 3.54.
        var minPos = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        var maxPos = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 0));
        dragTarget.SetDragLimit(minPos.x + clawOffsetX -1f, maxPos.x - clawOffsetX);

        angerlimitMin.min = 0;
        angerlimitMin.max = 0;
        angerlimitMax.min = -10;
        angerlimitMax.max = 10;
    }

    public float SpringTightDistance = 2.227337f;

    public float SpringReleaseDistance = 2.8f;

    /// <summary>
    /// Bound to the end of a drag; only a FreeMove claw starts its descent. The tween length is
    /// distance over verticalSpeed, so going from topPosY 6.603 to bottomPosY 3 at speed 4 takes
    /// about 0.9 seconds. Only the line target's y is tweened, and reaching the bottom calls
    /// StartCatch.
    /// </summary>
    void Claw_onClick ()
    {
        if( clawStatus != ClawStatus.FreeMove )
        {
            return;
        }
        GameApplication.Instance.TapticImpact(TapticImpactType.Light);
        clawStatus = ClawStatus.ClawDown;
        
        Vector2 begin = mLineTarget.target;
        Vector2 end = begin;
        end.y = bottomPosY;
        float speed = (begin.y - bottomPosY) / verticalSpeed;
        // Tells the drag target that the claw is descending; StartCatch clears this flag.
        dragTarget.IsDowning = true;
        DOTween.To(() =>
        {
            return mLineTarget.target;
        }, (x) =>
        {
            mLineTarget.target = x;
        }, end, speed).SetEase(Ease.Linear).OnComplete(() =>
        {
            StartCatch();
        }).SetOptions(AxisConstraint.Y, false).SetUpdate(UpdateType.Fixed).SetId("ClawDownTween");


        SampleSound2D.PlayEffect("claw_down", true, 0, 1);

        //随着变化限制关节范围
        mBodyGo.GetComponent<HingeJoint2D>().limits = angerlimitMin;
    }

    void Claw_onBeginDrag ()
    {
        //  爪子向下的时候不显示拖动
        if (moveAnimator.enabled || !CheckHaveCoin())
        { 
            dragTarget.CancelTouch();
            return;
        }
        // While in FreeMove, later drags only move the claw. Only the first drag from Idle hides
        // the hints, changes state and plays the station's out animation.
        if (clawStatus == ClawStatus.Idle) {

            clawContrl.HideTipEffect();
            clawContrl.HideTutorial();

            clawStatus = ClawStatus.FreeMove;
            gameObject.FindGameObject("clawstation").GetComponent<Animator>().Play("out");

            SampleSound2D.PlayEffect("claw_touch");

            GameApplication.Instance.TapticImpact(TapticImpactType.Medium);
        }
    }

    /// <summary>
    /// A coin is needed to begin a grab, so a count of zero or below blocks it.
    /// </summary>
    bool CheckHaveCoin()
    {
        if (clawContrl.leftCoin <= 0)
            return false;
        return true;
    }

    /// <summary>
    /// 开始抓取
    /// </summary>
    public void StartCatch()
    {
        // Does nothing while this object is inactive.
        if (!gameObject.activeSelf) {
            return;
        }
        
        // Ends the touch and hides the drag object so the claw can no longer be moved once it has
        // reached the bottom.
        dragTarget.IsDowning = false;
        dragTarget.CancelTouch();
        //爪子下落后不需要移动，禁用拖动脚本
        dragGo.SetActive(false);

        Debug.Log("StartCatch");

        clawStatus = ClawStatus.ClawCatch;

        // Stops the descent in case the catch begins before the descent tween reaches the bottom,
        // so the line target stays where it is.
        DOTween.Kill("ClawDownTween");
        // Both springs are tweened to SpringReleaseDistance over one second under the shared id
        // StartCatchTween. Only the right spring's completion continues the round to ClawUp.
        DOTween.To(() =>
        {
            return mLeftClawSpring.distance;
        }, (x) =>
        {
            mLeftClawSpring.distance = x;
        }, 
        SpringReleaseDistance, 1).SetEase(Ease.OutSine).OnComplete(() =>
        {
        }).SetUpdate(UpdateType.Fixed).SetId("StartCatchTween");

        DOTween.To(() =>
        {
            return mRightClawSpring.distance;
        }, (x) =>
        {
            mRightClawSpring.distance = x;
        }, 
        SpringReleaseDistance, 1).SetEase(Ease.OutSine).OnComplete(() =>
        {
            if (!clawContrl.isFinishShow)
            {
                ClawUp();
            }

        }).SetUpdate(UpdateType.Fixed).SetId("StartCatchTween");

        SampleSound2D.StopEffect("claw_down");
        SampleSound2D.PlayEffect("claw_catch");

        //随着变化限制关节范围
        mBodyGo.GetComponent<HingeJoint2D>().limits = angerlimitMax;
    }

    /// <summary>
    /// 往上拉
    /// </summary>
    private void ClawUp()
    {
        // Lifts the line target straight up to topPosY. The duration is the remaining height over
        // verticalSpeed, so starting from y 3 it takes about 0.9 s.
        clawStatus = ClawStatus.ClawUp;
        Vector2 begin = mLineTarget.target;
        Vector2 end = begin;
        end.y = topPosY;
        float speed = (topPosY - begin.y) / verticalSpeed;
        DOTween.To(() =>
        {
            return mLineTarget.target;
        }, (x) =>
        {
            mLineTarget.target = x;
        }, end, speed).OnComplete(() =>
        {
            
            if (!clawContrl.isFinishShow)
            {
                ClawBack();
            }

        }).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).SetId("ClawUpTween");


        SampleSound2D.PlayEffect("claw_down", true, 0, 1);
    }


    /// <summary>
    /// 爪子回来
    /// </summary>
    private void ClawBack()
    {
        // Moves the line horizontally to stationPos.x at horizontalSpeed while keeping y. Going
        // from x 2 to a station at -1 takes 3 / 4 = 0.75 s, and Abs keeps the duration positive
        // when the claw is on either side of the station.
        clawStatus = ClawStatus.ClawBack;
        Vector2 begin = mLineTarget.target;
        Vector2 end = begin;
        end.x = stationPos.x;
        float speed = Mathf.Abs(stationPos.x - begin.x) / horizontalSpeed;
        DOTween.To(() =>
        {
            return mLineTarget.target;
        }, (x) =>
        {
            mLineTarget.target = x;
        }, end, speed).OnComplete(() =>
        {
            if (!clawContrl.isFinishShow)
            {
                ClawRelease();
            }
        }).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed).SetId("ClawBackTween");
        
    }

    /// <summary>
    /// 松开爪子
    /// </summary>
    private void ClawRelease()
    {
        // Tweens both springs to SpringTightDistance over half a second; the right spring's
        // completion finishes the round.
        DOTween.To(() =>
        {
            return mLeftClawSpring.distance;
        }, (x) =>
        {
            mLeftClawSpring.distance = x;
        }, 
        SpringTightDistance, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
        {
        }).SetUpdate(UpdateType.Fixed).SetId("ClawReleaseTween");

        DOTween.To(() =>
        {
            return mRightClawSpring.distance;
        }, (x) =>
        {
            mRightClawSpring.distance = x;
        }, 
        SpringTightDistance, 0.5f).SetEase(Ease.InSine).OnComplete(() =>
        {
            // Unless the finish show has begun, this returns to Idle, spends one coin, refreshes
            // the controller's UI and checks, re-enables dragging and plays the station's in
            // animation. The claw_down sound is stopped in either case.
            if (!clawContrl.isFinishShow)
            {
                clawStatus = ClawStatus.Idle;

                clawContrl.UseClawCoin();

                clawContrl.ShowUsingClawUI();
                clawContrl.ShowTutorial(false);

                dragGo.SetActive(true);
                clawContrl.CheckFinish(); //检查是否已经完成抓取。
                clawContrl.CheckRetry();
                clawContrl.ShowTipsHint();

                gameObject.FindGameObject("clawstation").GetComponent<Animator>().Play("in");
            }
            SampleSound2D.StopEffect("claw_down");

        }).SetUpdate(UpdateType.Fixed).SetId("ClawReleaseTween");


        SampleSound2D.StopEffect("claw_down");
        SampleSound2D.PlayEffect("claw_touch");
    }

    void ShowClaw()
    {

    }
    
    /// <summary>
    /// 关闭爪子,同时回归到完好状态
    /// </summary>
    public void ClawBreak()
    {
        // Order matters here. HideBreakClaw kills the running tweens and schedules the old rig's
        // destruction before ResetClaw replaces moveGo and the cached joint references with a
        // fresh copy.
        HideBreakClaw();
        ResetClaw();

        clawStatus = ClawStatus.Idle;

        SampleSound2D.StopEffect("claw_down");
        SampleSound2D.StopEffect("claw_catch");
        SampleSound2D.StopEffect("claw_touch");
    }

    /// <summary>
    /// 隐藏爪子
    /// </summary>
    private void HideBreakClaw()
    {
        DOTween.Kill("StartCatchTween");
        DOTween.Kill("ClawDownTween");
        DOTween.Kill("ClawUpTween");
        DOTween.Kill("ClawBackTween");
        DOTween.Kill("ClawReleaseTween");
        // Kept in a local so the delayed Destroy removes this rig, even though ResetClaw reassigns
        // moveGo right after this returns.
        var theTempMoveGo = moveGo;

        // 抓爪变成触发器 开始下落动画
        foreach (var col in theTempMoveGo.GetComponentsInChildren<Collider2D>())
        {
            col.isTrigger = true;
        }

        foreach (var joint in theTempMoveGo.GetComponentsInChildren<Joint2D>())
        {
            joint.enabled = false;
        }

        foreach (var renderer in theTempMoveGo.GetComponentsInChildren<SpriteRenderer>())
        {
            renderer.DOFade(0, 1);
        }

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(1);
        seq.AppendCallback(() => {
            Destroy(theTempMoveGo);
        });

    }
    /// <summary>
    /// 重置抓爪
    /// </summary>
    private void ResetClaw()
    {
        // Clones the tempMoveGo template under this object as the new rig and activates it. Its
        // entry animation event re-enables dragging and physics in the same way as Start's
        // handler.
        var tempMoveGo = gameObject.FindGameObject("tempMoveGo");
        moveGo = Instantiate(tempMoveGo, gameObject.transform);
        moveGo.name = "moveGo";
        moveAnimator = moveGo.GetComponent<Animator>();
        moveGo.SetActive(true);

        moveGo.GetComponent<AnimationEventCallback>().onAnimationEventCallback += delegate
        {
            dragGo.SetActive(true);
            moveAnimator.enabled = false;

            foreach (var rg in moveGo.GetComponentsInChildren<Rigidbody2D>())
            {
                rg.simulated = true;
            }
            Debug.Log("move finish");

        };

        // Every cached part, plus the drag target's joint and guide line, must point into the new
        // rig because the old one is being destroyed.
        mLineTarget = moveGo.FindGameObject("line").GetComponent<TargetJoint2D>();
        mLeftClawGo = moveGo.FindGameObject("left");
        mRightClawGo = moveGo.FindGameObject("right");
        mBodyGo = moveGo.FindGameObject("body");
        mLeftClawSpring = mLeftClawGo.GetComponent<SpringJoint2D>();
        mRightClawSpring = mRightClawGo.GetComponent<SpringJoint2D>();
        dragTarget.m_TargetJoint = mLineTarget;
        dragTarget.clawGuideLine = moveGo.FindGameObject("guideLine").GetComponent<ClawGuideLine>();
        dragTarget.CancelTouch();
    }

    /// <summary>
    /// 解决关卡退出后DoTween 自动复活的Bug 导致下一关爪子异常
    /// </summary>
    private void OnDestroy()
    {
        // KillAll stops every DOTween tween, not only this claw's, so chains still queued cannot
        // resume after the scene is left.
        DOTween.KillAll(false);

        SampleSound2D.StopEffect("claw_down");
    }
}
