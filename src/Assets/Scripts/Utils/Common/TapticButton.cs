/*
 * Requests a light haptic impact from GameApplication.Instance as soon as a pointer goes down,
 * without waiting for release or a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 按下时轻微震动
/// </summary>
public class TapticButton : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData pointerEventData)
    {
        GameApplication.Instance.TapticImpact(MTApplication.TapticImpactType.Light);
    }
}
