/*
 * Snaps a ScrollRect to one child of its content, treating the children as evenly spaced across
 * the normalized scroll range. After a drag, the current position is rounded to the nearest child,
 * GoToItemNo scrolls there and onCenter receives that child. Vertical positions are flipped so
 * that item 1 sits at the top, where verticalNormalizedPosition is 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ScrollRect居中到content的某个子节点
/// </summary>
public class CenterOnChild : MonoBehaviour, IEndDragHandler
{
    public delegate void OnCenterHandler(GameObject centerChild);

    public event OnCenterHandler onCenter;

    /// <summary>
    /// 拖动结束后居中到最近的子节点
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        float position = scrollRect.horizontal ? scrollRect.horizontalNormalizedPosition : 1f - scrollRect.verticalNormalizedPosition;
        // Example with 5 children, horizontal, position 0.6: 0.6 × 4 = 2.4 rounds to 2, so item 3
        // is chosen. Vertical position 1 (the top) becomes 0 and picks item 1. Empty content ends
        // in GoToItemNo's early return.
        GoToItemNo(Mathf.RoundToInt(position * (scrollRect.content.childCount - 1)) + 1);
    }

    /// <summary>
    /// 居中到第itemNo个子节点（从1开始，超出范围取两端）
    /// </summary>
    public void GoToItemNo(int itemNo)
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        Transform content = scrollRect.content;
        int childCount = content.childCount;
        if (childCount == 0)
        {
            return;
        }

        if (itemNo < 1)
        {
            itemNo = 1;
        }
        else if (itemNo > childCount)
        {
            itemNo = childCount;
        }

        // With 5 children, item 3 becomes index 2 and position 2 / 4 = 0.5; a single child always
        // gets 0.
        int index = itemNo - 1;
        // 子节点等距排列，第一个和最后一个分别在两端
        float position = childCount > 1 ? (float)index / (childCount - 1) : 0f;
        if (scrollRect.horizontal)
        {
            scrollRect.horizontalNormalizedPosition = position;
        }
        else
        {
            scrollRect.verticalNormalizedPosition = 1f - position;
        }

        // onCenter fires on every call that reaches here, even when the scroll position did not
        // change.
        if (onCenter != null)
        {
            onCenter(content.GetChild(index).gameObject);
        }
    }
}
