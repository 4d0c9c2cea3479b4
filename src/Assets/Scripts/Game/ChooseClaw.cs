/*
 * Drives a claw picker panel built on a CenterOnChild scroll view. Awake collects the Content
 * children by the names claw1, claw2 and so on, and subscribes to the scroll view's onCenter
 * event. Whenever a claw becomes centered, its clawHandle animator gets isMove true, every other
 * claw gets false, and its 1-based position is stored for the left and right buttons. Start
 * centers the view on the number returned by GetLastPlayLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChooseClaw : MonoBehaviour
{
	public Button leftButton;
	public Button rightButton;
	
    public Button closeButton;
    public GameObject scrollView;

    public List<LockItem> clawItemList;

    private List<GameObject> clawGoList;

    private CenterOnChild centerScript;

    private void Awake()
    {
        closeButton.onClick.AddListener(OnCloseClick);
        centerScript = scrollView.GetComponent<CenterOnChild>();
        centerScript.onCenter += ClawOnCenter;
        clawGoList = new List<GameObject>();
        var content = CandyUtils.FindGameObject(scrollView, "Content");
        var childCount = content.transform.childCount;
        // The loop count comes from Content's child count, but children are looked up by name, so
        // the children must be named claw1 through clawN.
        for (int i = 0; i < childCount; i++)
        {
            clawGoList.Add(CandyUtils.FindGameObject(content, "claw" + (i + 1)));
        }


       leftButton.onClick.AddListener(OnClickLeft);
       rightButton.onClick.AddListener(OnClickRight);
       
       
    }

    private void Start()
    {
        centerScript.GoToItemNo(GameManager.Instance.GetLastPlayLevel());
		
    }

    void OnCloseClick()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Holds the 1-based position of the centered claw, written only by ClawOnCenter.
    /// </summary>
    int centerNo = 1;

    void ClawOnCenter(GameObject centerChild)
    {
        Debug.Log("Center:" + centerChild.name);
        for (int i = 0; i <clawGoList.Count; i++)
        {
            var obj = clawGoList[i];
            var animator = CandyUtils.FindGameObject(obj, "clawHandle").GetComponent<Animator>();
            animator.SetBool("isMove", false);
            if (centerChild==obj)
            {
                animator.SetBool("isMove",true);
                centerNo = i + 1;
            }
            else
            {
                animator.SetBool("isMove",false);
            }
        }
    }
	
	void OnClickLeft()
	{
		if(centerNo>1)
		{
			centerScript.GoToItemNo(centerNo-1);
		}
	}
	
	void OnClickRight()
	{
		// Stepping is limited to positions 1 through 4, whatever clawGoList.Count is.
		if(centerNo<4)
		{
			centerScript.GoToItemNo(centerNo+1);
		}
	}

    /// <summary>
    /// Asks each LockItem in clawItemList to refresh its own display.
    /// </summary>
    public void RefreshStatus()
    {
        foreach (var clawItem in clawItemList)
        {
            clawItem.DoRefresh();
        }
    }
}
