/*
 * Trigger for a SwitchBlock. The first touch by an object tagged "Claw" or "Element" sets
 * isSwitchOn and calls SwitchOn on the parent's SwitchBlock. A trigger contact plays the
 * "stwitch@press" animation. A solid collision instead slides the switch 0.3 units along its up
 * axis, backwards, over 0.3 seconds using DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class Switch : MonoBehaviour
{
    public SwitchBlock switchBlock;
    Vector3 ToPos;
    bool isSwitchOn;

    private void Awake()
    {
        // Any inspector value is replaced by the parent's SwitchBlock.
        switchBlock = transform.parent.gameObject.GetComponent<SwitchBlock>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isSwitchOn)
        {
            return;
        }
        if (collision.tag.CompareTo("Claw") == 0 || collision.tag.CompareTo("Element") == 0)
        {
            // Set before SwitchOn, so the trigger and collision paths together fire at most once.
            isSwitchOn = true;
            transform.GetComponent<Animator>().Play("stwitch@press");
            switchBlock.SwitchOn();
        }
 
    }

    //开关只能有主角，或者是元素道具触发  
    void OnCollisionEnter2D(Collision2D collision)
    {
        // This check is shared with the trigger path, so a switch pressed by a trigger ignores
        // later collisions.
        if (isSwitchOn)
        {
            return;
        }

        if (collision.gameObject.tag.CompareTo("Claw") == 0 || collision.gameObject.tag.CompareTo("Element") == 0)
        {
            isSwitchOn = true;
            ToPos = transform.localPosition - transform.up * 0.3f;
            transform.DOLocalMove(ToPos, 0.3f);
            switchBlock.SwitchOn();
        }
    }
}
