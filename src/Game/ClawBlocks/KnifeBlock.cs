/*
 * Cuts the assigned RopeBlock when a collider tagged "rope" touches this object, by trigger or by
 * collision. When the touching object is a rope node's child named "box", the parent node's name
 * is passed instead, because CutLine matches node names.
 */
using UnityEngine;

public class KnifeBlock : MonoBehaviour
{
    public RopeBlock ropeBlock;

    private void OnTriggerEnter2D(Collider2D collision)
    {
         Debug.Log("OnTriggerEnter2D"+collision.name);
        if (collision.tag == "rope")
        {
            var name = collision.name;
            if (collision.name=="box")
            {
                name = collision.transform.parent.name;
            }
            ropeBlock.CutLine(name);

        }
    }


    private void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log("OnCollisionEnter2D" + collision.gameObject.name);
        if (collision.gameObject.tag == "rope")
        {
            var name = collision.gameObject.name;
            if (name == "box")
            {
                name = collision.transform.parent.name;
            }
            ropeBlock.CutLine(name);
        }
    }
}
