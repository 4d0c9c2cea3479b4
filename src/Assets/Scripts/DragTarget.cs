using UnityEngine;
using DG.Tweening;

/// <summary>
/// Drags target.
/// usage: Drag this script to MainCamera, then insert it to EventSystem
/// and specify the target joint. And play!
/// </summary>
[RequireComponent(typeof(UnityEngine.EventSystems.EventSystem))]
public class DragTarget : MonoBehaviour
{
    public delegate void OnClick();
    public event OnClick onClick;

    public delegate void OnBeginDrag();
    public event OnBeginDrag onBeginDrag;

    public delegate void OnEndDrag();
    public event OnEndDrag onEndDrag;

    public bool m_DrawDragLine = true;
    public Color m_Color = Color.cyan;

    public LayerMask m_DragLayers;

    public TargetJoint2D m_TargetJoint;

    /// <summary>
    /// Screen-pixel distance from the press point before a press becomes a drag. A release before
    /// that counts as a click.
    /// </summary>
    public float dragThreshold = 2.0f; //Define it in Inspector

    private Vector3 offset;          //Check if the touched position has an offset to the middle of the sprite when dragging

    Vector3 touchBeginPosition = Vector3.zero;

    Vector3 touchToPosition = Vector3.zero;

    Vector3 touchOffsetPosition = Vector3.zero;

    Vector3 lastTouchPosition = Vector3.zero;

    Vector3 realPos = Vector3.zero;

    Vector3 lastRealPos = Vector3.zero;

    private bool isTouch = false;       //Check when the mouse is Down

    private bool isDrag = false;        //Check when it is Dragging

    private bool isClick = false;       //Check when it is Cliking

    public bool IsLimitDrag = false;    //Is limit the offset x of the drag

    public bool IsDowning = false;      //Is clawing down

    private Vector2 dragLimitX = Vector2.zero;  //The limit x of the drag offset
    [HideInInspector]
    public ClawGuideLine clawGuideLine;
    void Awake()
    {
        // m_TargetJoint must be assigned before Awake and must have a "guideLine" child with
        // ClawGuideLine.
        clawGuideLine = CandyUtils.FindGameObject(m_TargetJoint.gameObject, "guideLine").GetComponent<ClawGuideLine>();
    }
    /// <summary>
    /// World x bounds. leftX is checked first, so with leftX &gt; rightX every target ends at
    /// leftX.
    /// </summary>
    public void SetDragLimit(float leftX, float rightX)
    {
        IsLimitDrag = true;
        dragLimitX.x = leftX;
        dragLimitX.y = rightX;
    }

    /// <summary>
    /// Rasies the click target event.
    /// </summary>
    void OnClickTarget()
    {
        if (onClick != null)
        {
            onClick();
        }
    }

    /// <summary>
    /// Rasies the drag target event.
    /// </summary>
    /// <param name="currentPos">Current position.</param>
    void OnDragTarget(Vector3 currentPos)
    {
        Vector3 newPos = Camera.main.ScreenToWorldPoint(currentPos);
        Vector3 tergetPosition = m_TargetJoint.transform.position;
        // y is pinned to the joint's current target, so dragging only moves it sideways.
        newPos.y = m_TargetJoint.target.y;
        if (m_TargetJoint && isDrag)
        {
            Vector3 afterPos = offset + newPos;
            
            float targetDistance = 0.1f;
            // While going down, the target may sit at most 0.1 world units from the body's x.
            if (IsDowning) {
                if (afterPos.x < tergetPosition.x - targetDistance) {
                    afterPos.x = tergetPosition.x - targetDistance;
                } else if (afterPos.x > tergetPosition.x + targetDistance) {
                    afterPos.x = tergetPosition.x + targetDistance;
                }
            }
            
            // Applied after the going-down clamp, so the drag limit wins if the two conflict.
            if (IsLimitDrag && afterPos.x < dragLimitX.x)
            {
                afterPos.x = dragLimitX.x;
            }
            else if (IsLimitDrag && afterPos.x > dragLimitX.y)
            {
                afterPos.x = dragLimitX.y;
            }
            m_TargetJoint.target = afterPos;
            // realPos is stored back as the clamped point in screen space, so the next delta
            // builds from where the target actually went rather than beyond a limit.
            realPos = Camera.main.WorldToScreenPoint(afterPos - offset);
            if (m_DrawDragLine)
            {
                Debug.DrawLine(m_TargetJoint.transform.TransformPoint(m_TargetJoint.anchor), newPos, m_Color);
            }
        }
    }

    /// <summary>
    /// Rasies the drag start event.
    /// </summary>
    /// <param name="currentPos">Current position.</param>
    void OnDragStart(Vector3 currentPos)
    {
        Vector3 newPos = Camera.main.ScreenToWorldPoint(currentPos);
        Vector2 tragtPos = m_TargetJoint.target;
        newPos.y = tragtPos.y;
        // Keeps the grab offset (target x minus pointer x), so starting a drag does not jump the
        // target to the pointer.
        offset = new Vector3(tragtPos.x, tragtPos.y, 0) - newPos;
        if (onBeginDrag != null)
        {
            onBeginDrag();
        }
    }

    /// <summary>
    /// Raises the drag end event.
    /// </summary>
    void OnDragEnd()
    {
        if (onEndDrag != null)
        {
            onEndDrag();
        }
        
        clawGuideLine.HideGuideLine();
    }

    /// <summary>
    /// Cancels the touch.
    /// </summary>
    public void CancelTouch()
    {
        isTouch = false;
        isDrag = false;
        isClick = false;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 mousePositionInWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Presses over UI are ignored. Touch passes the first finger's id and mouse passes -1.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
            {
                return;
            }
            isTouch = true;
            isClick = false;
            isDrag = false;
            touchBeginPosition = Input.mousePosition;
            touchToPosition = touchBeginPosition;
            realPos = touchToPosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (isTouch)
            {
                if (!isDrag)
                {
                    OnClickTarget();
                }
                else
                {
                    OnDragEnd();
                }
                isTouch = false;
                isDrag = false;
                isClick = false;
            }
            else
            {
                // A release with no tracked press ends the frame here.
                return;
            }
        }

        if (isTouch)
        {
            // No movement is applied until the threshold is crossed. The frame that crosses it
            // only records the offset.
            if (!isDrag && !isClick)
            {
                Vector3 currentTouchPos = Input.mousePosition;
                if (Vector3.Distance(currentTouchPos, touchBeginPosition) >= dragThreshold)
                {
                    isDrag = true;

                    OnDragStart(currentTouchPos);
                }
                return;
            }

            lastTouchPosition = touchToPosition;
            touchToPosition =  Input.mousePosition;
            //Calculate the Drag Offset of the current position
            touchOffsetPosition =  touchToPosition - lastTouchPosition;

            lastRealPos = realPos;
            // Pointer motion is amplified 1.5x, so a 20-pixel move shifts realPos 30 pixels.
            realPos = touchOffsetPosition * 1.5f + lastRealPos;
            OnDragTarget(realPos);
            // The guide shows only while the joint's sideways reaction force is under 100 and the
            // claw is not going down.
            if (Mathf.Abs (m_TargetJoint.reactionForce.x) < 100f && !IsDowning) {
                clawGuideLine.ShowGuideLine();
            }
            else
            {
                clawGuideLine.HideGuideLine();
            }    
        }
    }
}
