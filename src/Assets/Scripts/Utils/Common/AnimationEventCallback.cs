/*
 * Passes animation events on to whichever delegate is held in onAnimationEventCallback; when none
 * is assigned, the event is ignored.
 */
using UnityEngine;

/// <summary>
/// 动画事件回调，动画里的事件调用OnAnimationEvent
/// </summary>
public class AnimationEventCallback : MonoBehaviour
{
    public delegate void OnAnimationEventCallback();

    public OnAnimationEventCallback onAnimationEventCallback;

    public void OnAnimationEvent()
    {
        if (onAnimationEventCallback != null)
        {
            onAnimationEventCallback();
        }
    }
}
