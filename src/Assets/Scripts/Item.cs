/*
 * Drives one object in the level; for the Target kind it spawns the chosen target prefab as a
 * child and watches it fall. Passing y -3 triggers the camera zoom and hides the tutorial. Passing
 * y -4.5 plays splash effects, reports the item to ClawControl, restores normal time scale and
 * destroys the object. Collision callbacks track which touching objects count as claw grips, and
 * that drives the animator's catch flag.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class Item : MonoBehaviour
{
    
    private ClawControl clawControl;
    private Transform itemTrans;
    public ItemType itemType = ItemType.Target;
    private Animator mAnimator;

    /// <summary>
    /// Objects counted as grips: those named left, right or body, or carrying a SpringBlock.
    /// </summary>
    HashSet<GameObject> mCollisionGoName;

    /// <summary>
    /// Every object currently touching the target, grips included.
    /// </summary>
    HashSet<GameObject> mAllCollisionGo;

    GameObject catchParticle;
    float timeScaleStartTime;
    public enum ItemType
    {
        Target,
        Obstacle
    }

    void Awake()
    {
        itemTrans = gameObject.transform;
        clawControl = GameObject.Find("ClawControl").GetComponent<ClawControl>();
        if (itemType == ItemType.Target)
        {

            GameObject itemGo = Object.Instantiate(Resources.Load<GameObject>("Perfabs/Target/target" + Singleton<GameManager>.Instance.GetCurrentTarget()));
            itemGo.transform.SetParent(gameObject.transform);
            itemGo.transform.localPosition = Vector3.zero;
            itemGo.transform.localScale = Vector3.one;
            itemGo.name = "target";
            mAnimator = itemGo.GetComponent<Animator>();
            mCollisionGoName = new HashSet<GameObject>();
            mAllCollisionGo = new HashSet<GameObject>();
            catchParticle = CandyUtils.FindGameObject(gameObject, "catchparticle");

        }
    }
    void Update()
    {
        if (gameObject && itemType == ItemType.Target)
        {
            if (itemTrans.position.y < -3)
            {
                // CanClick on a shared key limits the zoom to once per its 2f window. The start
                // time is saved for the time scale restore below.
                if (CandyUtils.CanClick("ZoomInCam", 2f)) {
                    mAnimator.Play("happy");
                    clawControl.ZoomInCam();
                    timeScaleStartTime = Time.realtimeSinceStartup;
                    clawControl.HideTutorial();
                }
                
            }
            if (itemTrans.position.y < -4.5f)
            {
                int instanceId = gameObject.GetHashCode();
                // The instance-specific key lets the finish steps run once for this object while
                // it waits out its short destroy delay.
                if (!CandyUtils.CanClick ("finish" + instanceId, 5f)) {
                    return;
                }
                var particle = AutoDestructParticleSystem.Generate (GameObject.Find ("Level"), "Particle/FlashParticle", false);
                Vector3 tempPos = gameObject.transform.position;
                tempPos.y = -4.6f;
                particle.transform.position = tempPos;
                particle.transform.rotation = Quaternion.Euler (-90, 0f, 0f);
                particle.GetComponent<ParticleSystem> ().Play ();
                SampleSound2D.PlayEffect ("target_water");                       
                GameApplication.Instance.TapticImpact (MTApplication.TapticImpactType.Heavy);
              

                clawControl.GetItem();
                
                // Time scale returns to 1 no sooner than one real second after the zoom: 0.4 s
                // elapsed schedules the reset 0.6 s later. If the zoom block never ran, the start
                // time is 0 and the reset is immediate.
                float delayRealTime = Time.realtimeSinceStartup - timeScaleStartTime;
                if (delayRealTime > 1f ) {
                    Time.timeScale = 1f;
                } else {
                    Sequence seq = DOTween.Sequence();
                    seq.AppendInterval(1f - delayRealTime);
                    seq.AppendCallback(()=>{
                        Time.timeScale = 1f;
                    });
                    // SetUpdate(true) makes the wait use unscaled time, so a slowed time scale
                    // does not stretch it.
                    seq.SetUpdate(true);
                }
                
			    Object.Destroy(gameObject, 0.05f);
            }


        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        string partName = collision.gameObject.name;
        if (itemType == ItemType.Target)
        {
            
            mAllCollisionGo.Add(collision.gameObject);
            if (partName == "left" || partName == "right" || partName == "body" || collision.gameObject.GetComponent<SpringBlock>() != null)
            {
                // Only the first grip contact sets catch; later grips just join the set.
                if (mCollisionGoName.Count == 0)
                {
                    mAnimator.SetBool("catch", true);
                }
                mCollisionGoName.Add(collision.gameObject);
                
                return;
            }
            // A non-grip contact while no grip is held clears catch.
            if (mCollisionGoName.Count == 0 && mAllCollisionGo.Count > 0)
            {
                mAnimator.SetBool("catch", false);
            }
        }

    }
    void OnCollisionExit2D(Collision2D collision)
    {
        if (itemType == ItemType.Target)
        {
            mAllCollisionGo.Remove(collision.gameObject);
            string partName = collision.gameObject.name;
            if (partName == "left" || partName == "right" || partName == "body" || collision.gameObject.GetComponent<SpringBlock>() != null)
            {
                mCollisionGoName.Remove(collision.gameObject);
                // Catch clears only when the last grip leaves while some other contact remains;
                // with no contacts at all, the flag keeps its value.
                if (mCollisionGoName.Count == 0 && mAllCollisionGo.Count > 0)
                {
                    mAnimator.SetBool("catch", false);

                    Debug.Log("no catch");
                }
            }

        }
    }

}
