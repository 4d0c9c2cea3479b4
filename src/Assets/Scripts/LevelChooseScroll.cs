/*
 * Drives the paged small-level list. Each frame without a drag, Update eases the ScrollRect's
 * horizontal position toward targethorizontal, which is taken from the pages array. OnBeginDrag
 * and OnEndDrag time each drag with a coroutine: a quick swipe flips one page in its direction,
 * and a slower drag snaps to the nearest page. The page-change methods update currentPageIndex and
 * targethorizontal and play a shake animation on that page's buttons. SetToChooseLevelPos sets the
 * vertical position for a given level directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelChooseScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

    private int levelPerPage = 6;               // 每页的关卡数
    public ScrollRect scrollrect;
    public float smooting = 4f;                 // 滚动速度
    [HideInInspector]
    public float[] pages;                       // 页数
    [HideInInspector]
    public int currentPageIndex;

    private float targethorizontal;            // 横向目标位置
    private bool isDrag = false;                // 是否拖拽

    private Vector2 pressPoint = Vector3.zero; // 记录起点

    private bool isTiming = false;  // 是否开始计时
    private float startime = 0F;    // 开始计时

    void Start() {
        FitScrollSize();
    }

    void Update() {
        if (!isDrag && pages.Length > 0) {
            // The position moves by Time.deltaTime * smooting of the remaining distance each
            // frame; with smooting 4 at 60 fps, that is about 6.7% per frame.
            scrollrect.horizontalNormalizedPosition = Mathf.Lerp(scrollrect.horizontalNormalizedPosition, targethorizontal, Time.deltaTime * smooting);
        }
    }

    public void FitScrollSize() {
    }

    public void OnBeginDrag(PointerEventData eventData) {
        isDrag = true;
        pressPoint = eventData.position;
        StartCoroutine(StartTiming());
    }

    public void OnEndDrag(PointerEventData eventData) {
        isDrag = false;
        float deltaTime = EndTiming();
        
        float currentposition = scrollrect.horizontalNormalizedPosition;

        int targetIndex = 0;
        // A drag longer than 0.25 s snaps to the closest page position; a faster one counts as a
        // swipe.
        if (deltaTime > 0.25F) {
            float minDistance = Mathf.Abs(pages[0] - currentposition);
            for (int i = 0; i < pages.Length; i++) {
                float distance = Mathf.Abs(pages[i] - currentposition);
                if (distance < minDistance) {
                    targetIndex = i;
                    minDistance = distance;
                }
            }
        } else {
            // If the pointer ended to the right of where it was pressed, the list steps back one
            // page; otherwise it steps forward. Both directions stop at the first and last page.
            if (pressPoint.x - eventData.position.x < 0) { //left
                if (currentPageIndex == 0) {
                    targetIndex = currentPageIndex;
                } else {
                    targetIndex = currentPageIndex - 1;
                }
            } else {
                if (currentPageIndex == pages.Length - 1) {
                    targetIndex = currentPageIndex;
                } else {
                    targetIndex = currentPageIndex + 1;
                }
            }
        }
        // The shake and the page sound play only when the page really changes: animation 2 for a
        // forward move, 1 for a backward move.
        if (targetIndex != currentPageIndex) {
            if (targetIndex > currentPageIndex) {
                ShowLevelShake(targetIndex, 2);
            } else {
                ShowLevelShake(targetIndex, 1);
            }
            currentPageIndex = targetIndex;
            SampleSound2D.PlayEffect("chooselevel_page");
        }
        targethorizontal = pages[targetIndex];
        HidePageArrow();
    }

    public void ChangePageLeft() {
        int targetIndex = 0;
        // The index is clamped at the first page, but the sound and shake still play when already
        // there.
        if (currentPageIndex == 0) {
            targetIndex = currentPageIndex;
        } else {
            targetIndex = currentPageIndex - 1;
        }
        if (targetIndex != currentPageIndex) {
            currentPageIndex = targetIndex;
        }
        targethorizontal = pages[targetIndex];
        HidePageArrow();
        ShowLevelShake(currentPageIndex, 1);
        SampleSound2D.PlayEffect("chooselevel_page");
    }

    public void ChangePageRight() {
        int targetIndex = 0;
        if (currentPageIndex == pages.Length - 1) {
            targetIndex = currentPageIndex;
        } else {
            targetIndex = currentPageIndex + 1;
        }
        if (targetIndex != currentPageIndex) {
            currentPageIndex = targetIndex;
        }
        targethorizontal = pages[targetIndex];
        HidePageArrow();
        ShowLevelShake(currentPageIndex, 2);
        SampleSound2D.PlayEffect("chooselevel_page");
    }

    void HidePageArrow() {
    }

    private void SetToCurrentLevelPage() {
        int currentLevel = Singleton<GameManager>.Instance.GetLastPlayLevel();
        // A value of -1 from GetLastPlayLevel means no level has been played, so the current level
        // is used instead.
        if (currentLevel == -1) currentLevel = Singleton<GameManager>.Instance.GetCurrentLevel();

        // Pages are numbered from 0 here; for example, level 13 with 6 per page lands on page 2.
        int currentPage = (currentLevel - 1) / levelPerPage;
        currentPageIndex = currentPage;
        targethorizontal = pages[currentPage];
        // Setting horizontalNormalizedPosition along with the target makes the list jump at once
        // instead of easing over.
        scrollrect.horizontalNormalizedPosition = targethorizontal;
        HidePageArrow();
        ShowLevelShake(currentPage, 2);
    }

    public void SetToChooseLevelPage(int chooseLevel) {
        int currentPage = (chooseLevel - 1) / levelPerPage;
        currentPageIndex = currentPage;
        targethorizontal = pages[currentPage];
        scrollrect.horizontalNormalizedPosition = targethorizontal;
        HidePageArrow();
        ShowLevelShake(currentPage, 2);
    }

    public void SetToChooseLevelPos(int chooseLevel) {
        LevelTemplate tem = LevelTemplate.Tem(Singleton<GameManager>.Instance.GetBigLevelByLevelNo(chooseLevel));
        int index = chooseLevel - tem.startLevel;
        // Worked example: startLevel 1, levelCount 20, chooseLevel 5 give index 4, then 1.5 / 10 =
        // 0.15, so the position is 0.85. tem.levelCount / 2 is integer division.
        scrollrect.verticalNormalizedPosition = 1 - ((index - 1) * 1.0f / 2) / (tem.levelCount / 2);
    }

    IEnumerator StartTiming() {
        // The timer is reset on each drag and keeps adding frame time until EndTiming clears
        // isTiming; the loop then exits on the next frame.
        startime = 0F;
        isTiming = true;
        while (isTiming) {
            startime += Time.deltaTime;
            yield return null;
        }
    }

    float EndTiming() {
        isTiming = false;
        return startime;
    }

    void ShowLevelShake(int page, int leftorright) { //left=1,right=2
        // Loops over the direct children of the page-th child of the content, each of which needs
        // an Animator. Value 1 plays "level@left"; any other value plays "level@right".
        foreach (Transform go in scrollrect.content.GetChild(page)) {
            if (leftorright == 1) {
                go.GetComponent<Animator>().Play("level@left");
            } else {
                go.GetComponent<Animator>().Play("level@right");
            }
        }
    }
}
