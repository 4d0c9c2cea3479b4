/*
 * A MoveBlock that stays still after Start until StartMove is called.
 */
using UnityEngine;

public class Move : MoveBlock
{

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        // Cleared after base.Start, so FixedUpdate returns early until StartMove sets it again.
        isStartMove = false;
    }

    public void StartMove()
    {
        isStartMove = true;
    }
}
