/*
 * Draws a dotted guide line straight down from this object to the first collider on the element
 * layer, using a fixed pool of child dots. ShowGuideLine waits a short delay before turning isShow
 * on. While isShow is on, Update raycasts each frame; when the dot count changes, it queues newly
 * needed dots and hides surplus ones. A repeating ShowDot call fades in one queued dot per tick,
 * so the line grows from the top. HideGuideLine cancels a pending show and, if the line is shown,
 * empties the queue and fades out every active dot.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ClawGuideLine : MonoBehaviour
{
    private float dotSpaceY = 0.3f;
    private float scaleMin = 0.5f;
    private float delayShow = 0.1f;
    private float showDotInterval = 0.04f;
    private bool isShow = false;
    private int lastDotCount = 0;
    private List<GameObject> mDotGoList;
    private List<GameObject> showSequence;
    private bool isShowGuideCountDown = false;
    void Awake()
    {
        mDotGoList = new List<GameObject>();
        showSequence = new List<GameObject>();
        GameObject temp;
        // Dots dot1 to dot44 are laid out downward at dotSpaceY steps and shrunk by 0.03 per step,
        // so dot44 starts at scale 1 - 43 * 0.03 = 0.71; UpdateDotScale later retweens them.
        for (int i = 1; i <= 44; i++)
        {
            temp = CandyUtils.FindGameObject(this.gameObject, "dot"+i);
            temp.transform.localPosition = new Vector3(0, -(i -1) * dotSpaceY, 0);
            temp.transform.localScale = new Vector3(1- (i-1) * 0.03f, 1- (i-1) * 0.03f, 1f);
            mDotGoList.Add(temp);
        }
    }

    void Start()
    {
        // One queued dot is revealed every showDotInterval seconds, so ten queued dots appear over
        // roughly 0.4 s.
        InvokeRepeating("ShowDot", 0f, showDotInterval);
    }

    public void ShowGuideLine()
    {
        if (!isShow && !isShowGuideCountDown)
        {
            isShowGuideCountDown = true;
            DG.Tweening.Sequence seq = DOTween.Sequence();
            seq.AppendInterval(delayShow);
            seq.AppendCallback (()=>
			{
                // Completing the hide tweens runs their OnComplete, which deactivates those dots
                // so Update can queue them again from scratch.
                DOTween.Kill("HideGuideLine", complete: true);
				isShow = true;
                isShowGuideCountDown = false;
			});
			seq.SetId("ShowGuideLine");
        }
    }

    public void HideGuideLine()
    {
        // Killing without completing drops the pending delayed callback, so isShow stays false.
        DOTween.Kill("ShowGuideLine", complete: false);
        isShowGuideCountDown = false;
        if (isShow)
        {
            showSequence.Clear();
            // Resetting to zero makes the next shown frame see a changed count and rebuild the
            // queue.
            lastDotCount = 0;
            isShow = false;
            for (int i = 0; i < mDotGoList.Count; i++)
            {
                if (mDotGoList[i].activeSelf)
                {
                    var spriteRender = mDotGoList[i].GetComponent<SpriteRenderer>();
                    DOTween.ToAlpha(() => spriteRender.color, x => spriteRender.color = x, 0, 0.3f)
                                 .OnComplete(() => {spriteRender.gameObject.SetActive(false);})
                                 .SetId("HideGuideLine");
                }
            }
        }

    }

    private int CaculateDotCount()
    {
        int dotCount;
        float length = 12;
        var raycast = Physics2D.Raycast(transform.position, -Vector2.up,  Mathf.Infinity , LayerMask.GetMask("element"));
        if (raycast.collider != null)
        {
            length = Mathf.Abs(raycast.point.y - transform.position.y);
        }
        
        // With no hit the length stays 12; a hit 3.1 units below gives 3.1 / 0.3 = 10.3, truncated
        // to 10, plus 1 = 11 dots. The result can exceed the 44 dots in the pool.
        dotCount = (int)(length / dotSpaceY) + 1;
        return dotCount;
    }

    private void ShowDot()
    {
        if (showSequence.Count > 0)
        {
            var item = showSequence[0];
            var spriteRender = item.GetComponent<SpriteRenderer>();
            var c = spriteRender.color;
            // Alpha is zeroed before activation so the dot fades in from invisible instead of
            // flashing at full opacity.
            c.a = 0;
            spriteRender.color = c;
            item.SetActive(true); 
            DOTween.ToAlpha(() => spriteRender.color, x => spriteRender.color = x, 1, 0.3f);
            showSequence.RemoveAt(0);
        }
    }

    private void UpdateDotScale(int dotCount)
    {
        // Scales fall linearly from 1 toward scaleMin: for 10 dots the step is 0.05, so dot 9 ends
        // at 0.55.
        float single = (1 - scaleMin) / dotCount;
        float toScale = 1;
        DOTween.Kill("dotScale", complete: false);
        for (int i = 0; i < mDotGoList.Count; i++)
        {
            if (i < dotCount)
            {
                toScale = 1 - single * i;
                mDotGoList[i].transform.DOScale(new Vector3(toScale, toScale, 1), 0.1f).SetId("dotScale");
            }
        }
    }



    int tempDotCount;
    void Update()
    {
        if (isShow)
        {
            tempDotCount  = CaculateDotCount();
            if (lastDotCount != tempDotCount)
            {
                lastDotCount = tempDotCount;
                for (int i = 0; i < mDotGoList.Count; i++)
                {
                    if (i < lastDotCount)
                    {
                        // The Exists check keeps a dot from being queued twice while it waits to
                        // fade in.
                        if (!mDotGoList[i].activeSelf && ! showSequence.Exists(go => go == mDotGoList[i]))
                        {
                            showSequence.Add(mDotGoList[i]);
                        }
                    }
                    else
                    {
                        mDotGoList[i].SetActive(false);
                        showSequence.Remove(mDotGoList[i]);
                    }
                }

                UpdateDotScale(tempDotCount);
            }
            
        }
    }

    void OnDestroy() {
        DOTween.Kill("HideGuideLine", false);
        DOTween.Kill("ShowGuideLine", false);
        DOTween.Kill("dotScale", false);
    }
}
