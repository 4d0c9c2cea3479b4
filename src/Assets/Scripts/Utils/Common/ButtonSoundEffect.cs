/*
 * On pointer press, passes the sound string to SampleSound2D.PlayEffect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSoundEffect : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData pointerEventData)
    {
        SampleSound2D.PlayEffect(sound);
    }
    public string sound;
}
