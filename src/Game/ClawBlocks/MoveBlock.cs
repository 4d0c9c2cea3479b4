/*
 * Moves a Rigidbody2D along one axis relative to where Start found it, using MovePosition in
 * FixedUpdate. offsetPos travels between minPos and maxPos at moveSpeed units per second.
 * startDelay holds back the first move, loopDelay pauses at the ends, and loopType decides what
 * happens past maxPos: stop, turn back, or jump to minPos. isStartMove gates all movement, and
 * subclasses can clear it. OnDrawGizmos draws the travel range.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class MoveBlock : MonoBehaviour {

    public enum MoveType
    {
        Vertical,
        Horizontal,
    }

    public enum LoopType
    {
        No,
        Pingpong,
        Reset,
    }

    public enum LoopDelayType
    {
        Half,
        One,
    }

    public float startDelay = 0;
    public float loopDelay = 0;
    float currentLoopDelay = 0;
    public LoopDelayType loopDelayType;
    /// <summary>
    /// Counts end hits. With LoopDelayType.One a pause happens only on every second hit, and the
    /// count then resets.
    /// </summary>
    int currentMoveTime = 0;

    bool isForward = true;
    protected bool isStartMove = true;

    public float moveSpeed = 0;

    public float minPos = 0;
    public float maxPos = 0;
    public LoopType loopType = LoopType.Pingpong;


    private Vector2 startPos;
    private Rigidbody2D rigidbody2d;
    float offsetPos;

    public MoveType moveType;


    // Use this for initialization
    protected virtual void Start()
    {
        rigidbody2d = this.gameObject.GetComponent<Rigidbody2D>();
        startPos = rigidbody2d.position;

        // When maxPos is 0 the block starts by moving backward toward minPos.
        if (maxPos == 0)
        {
            isForward = false;
        }
    }

    void FixedUpdate()
    {
        if (!isStartMove)
        {
            return;
        }

        if (startDelay > 0)
        {
            startDelay -= Time.fixedDeltaTime;
            return;
        }

        if (currentLoopDelay > 0)
        {
            currentLoopDelay -= Time.fixedDeltaTime;
            return;
        }
        
        if (isForward)
        {
            offsetPos += moveSpeed * Time.fixedDeltaTime;
            // Crossing maxPos counts as an end hit. With loopType No, movement stops and offsetPos
            // is left slightly past maxPos for this final step.
            if (offsetPos > maxPos)
            {
                currentMoveTime++;
                if (loopType == LoopType.No)
                {
                    isStartMove = false;
                }
                else if (loopType == LoopType.Pingpong)
                {
                    offsetPos = maxPos;
                    isForward = !isForward;
                    if (loopDelayType == LoopDelayType.Half)
                    {
                        currentLoopDelay = loopDelay;
                    }
                    else
                    {
                        // Example with One: the first end hit makes the count 1 with no pause; the
                        // second makes it 2, which starts the pause and resets the count to 0.
                        if (currentMoveTime > 1)
                        {
                            currentMoveTime = 0;
                            currentLoopDelay = loopDelay;
                        }
                    }
                }
                else if (loopType == LoopType.Reset)
                {
                    // Reset jumps straight back to minPos and keeps moving forward, with no loop
                    // delay.
                    offsetPos = minPos;
                }
            }
        }
        else
        {
            offsetPos -= moveSpeed * Time.fixedDeltaTime;
            // At minPos every loop type clamps and turns around. The delay rules below apply
            // whatever the loop type is, and No also stops further movement.
            if (offsetPos < minPos)
            {
                offsetPos = minPos;
                isForward = !isForward;
                currentMoveTime++;
                 
                if (loopType == LoopType.No)
                {
                    isStartMove = false;
                }
                if (loopDelayType == LoopDelayType.Half)
                {
                    currentLoopDelay = loopDelay;
                }
                else
                { 
                    if (currentMoveTime > 1)
                    {
                        currentMoveTime = 0;
                        currentLoopDelay = loopDelay;
                    }
                }
            }
        }
        // The position is always startPos plus the offset on a single axis.
        switch (moveType)
        {
            case MoveBlock.MoveType.Vertical:
                rigidbody2d.MovePosition(startPos + new Vector2(0, offsetPos));
                break;
            case MoveBlock.MoveType.Horizontal:
                rigidbody2d.MovePosition(startPos + new Vector2(offsetPos, 0));
                break;
        }
    }

    void OnDrawGizmos()
    {
        Vector3 startPos = gameObject.transform.position;
        // While playing, the line is drawn from the recorded start, so it stays fixed while the
        // block moves.
        if (Application.isPlaying)
        {
            startPos = this.startPos;
        }
        Gizmos.color = Color.green;
        switch (moveType)
        {
            case MoveBlock.MoveType.Vertical:
                
                Gizmos.DrawLine(startPos + new Vector3(0, minPos),startPos + new Vector3(0, maxPos));
                break;
            case MoveBlock.MoveType.Horizontal:
                Gizmos.DrawLine(startPos + new Vector3(minPos, 0), startPos + new Vector3(maxPos, 0));
                break;
        }
    }
}
