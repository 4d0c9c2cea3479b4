/*
 * Teleport endpoint. When an object with an Item component enters its trigger and
 * CandyUtils.CanClick("transport", 0.1f) returns true, it asks the TransBlock in its parents to
 * transport that object, passing itself as the entry.
 */
using UnityEngine;

public class Trans : MonoBehaviour
{
    TransBlock transBlock;


    private void Awake()
    {
        transBlock = this.gameObject.GetComponentInParent<TransBlock>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var item = collision.gameObject.GetComponent<Item>();
        Debug.Log("trans "+collision.name);
        if (item && CandyUtils.CanClick("transport", 0.1f))
        {
            transBlock.Transport(item.gameObject, this);
        }

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("trans " + collision.gameObject.name);
    }
}
