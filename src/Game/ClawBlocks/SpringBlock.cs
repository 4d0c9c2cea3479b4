/*
 * Plays the Animator's "bounce" state when something whose name contains "target", "item" or
 * "obstacle" collides with this object.
 */
using UnityEngine;

public class SpringBlock : MonoBehaviour {

    Animator mAnimator;

    private void Awake()
    {
        mAnimator = gameObject.GetComponent<Animator>();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.name.Contains("target")|| collision.gameObject.name.Contains("item") ||
            collision.gameObject.name.Contains("obstacle"))
        {
        
            mAnimator.Play("bounce");
        }
    }

}
