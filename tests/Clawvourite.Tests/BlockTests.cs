/*
 * Checks the moving-block scripts by putting them on bare objects and advancing time with
 * TestGame.Frames. The tests cover four behaviours: a MoveBlock waits out its start delay and then
 * moves at its speed; a ping-pong block stays between its start plus maxPos and its start plus
 * minPos and turns at each bound; a Move stays still until StartMove; and SwitchBlock.SwitchOn
 * enables its listed blocks. Each test calls TestGame.Reset before it builds anything.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BlockTests
{
    // 场景里的方块: 刚体 + 碰撞体 + 移动脚本
    static T AddBlock<T>(Vector3 position, MoveBlock.MoveType moveType, float maxPos) where T : MoveBlock
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>();
        var block = go.AddComponent<T>();
        block.moveType = moveType;
        // Each block starts with speed 1, so distance equals seconds of movement. The ping-pong
        // test raises the speed to 5 afterwards.
        block.moveSpeed = 1;
        block.maxPos = maxPos;
        return block;
    }

    [Fact]
    public void MoveBlockMovesItsBodyAtItsSpeedAfterStartDelay()
    {
        TestGame.Reset();
        var block = AddBlock<MoveBlock>(new Vector3(1, 2, 0), MoveBlock.MoveType.Vertical, 5);
        block.startDelay = 0.5f;

        // 20 frames of 0.02 s give 0.4 s, which is still inside the 0.5 s delay, so the block must
        // not have moved at all.
        TestGame.Frames(20, 0.02f);
        Assert.Equal(new Vector3(1, 2, 0), block.transform.position);

        // The total is now 76 frames, or 1.52 s, which leaves about 1.02 s of movement at speed 1.
        // That moves y from 2 to about 3.02. The range 2.95 to 3.05 allows about a frame either
        // way.
        TestGame.Frames(56, 0.02f);
        Assert.Equal(1f, block.transform.position.x);
        Assert.InRange(block.transform.position.y, 2.95f, 3.05f);
    }

    [Fact]
    public void PingpongMoveBlockStaysWithinBoundsAndTurnsAtThem()
    {
        TestGame.Reset();
        // The bounds work as offsets from the start x of 2: maxPos 1 gives 3, and minPos -1 (set
        // below) gives 1. At speed 5, the first leg of 1 unit takes 10 frames and each full 2-unit
        // leg takes 20, so 100 frames cover several turns.
        var block = AddBlock<MoveBlock>(new Vector3(2, 0, 0), MoveBlock.MoveType.Horizontal, 1);
        block.minPos = -1;
        block.moveSpeed = 5;

        var xs = new List<float>();
        for (var i = 0; i < 100; i++)
        {
            TestGame.Frames(1, 0.02f);
            xs.Add(block.transform.position.x);
        }

        Assert.All(xs, x => Assert.InRange(x, 1f, 3f));
        // IndexOf returns -1 when a value never appears. So these checks also require the block to
        // land exactly on 3 and on 1, and to reach 3 before 1. The last check requires it to come
        // back to 3 after touching 1.
        var firstMax = xs.IndexOf(3f);
        var firstMin = xs.IndexOf(1f);
        Assert.InRange(firstMax, 0, firstMin - 1);
        Assert.True(xs.LastIndexOf(3f) > firstMin);
        Assert.Equal(0f, block.transform.position.y);
    }

    [Fact]
    public void MoveWaitsForStartMove()
    {
        TestGame.Reset();
        var move = AddBlock<Move>(Vector3.zero, MoveBlock.MoveType.Vertical, 5);

        // 30 frames (0.6 s) pass without StartMove, and the position stays at the origin.
        TestGame.Frames(30, 0.02f);
        Assert.Equal(Vector3.zero, move.transform.position);

        move.StartMove();
        // After StartMove, 30 frames of 0.02 s give 0.6 s at speed 1, so y is about 0.6.
        TestGame.Frames(30, 0.02f);
        Assert.InRange(move.transform.position.y, 0.55f, 0.65f);
    }

    [Fact]
    public void SwitchOnEnablesItsBlocks()
    {
        TestGame.Reset();
        var up = AddBlock<MoveBlock>(Vector3.zero, MoveBlock.MoveType.Vertical, 5);
        var right = AddBlock<MoveBlock>(Vector3.zero, MoveBlock.MoveType.Horizontal, 5);
        up.enabled = false;
        right.enabled = false;
        var switchBlock = new GameObject("switchBlock").AddComponent<SwitchBlock>();
        // The null in the middle of the list means SwitchOn must pass over empty entries and still
        // enable the blocks on both sides.
        switchBlock.moveScriptList = new List<MoveBlock> { up, null, right };

        TestGame.Frames(30, 0.02f);
        Assert.Equal(Vector3.zero, up.transform.position);

        switchBlock.SwitchOn();
        // This is checked before any frame runs, so SwitchOn enables the blocks at once rather
        // than on a later update.
        Assert.True(up.enabled && right.enabled);
        TestGame.Frames(30, 0.02f);
        Assert.True(up.transform.position.y > 0.5f);
        Assert.True(right.transform.position.x > 0.5f);
    }
}
