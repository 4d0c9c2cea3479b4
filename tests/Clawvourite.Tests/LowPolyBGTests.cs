/*
 * Checks the grid mesh that LowPolyBG builds and how its vertices animate. Sizes are set before
 * the first frame, so the mesh is built with them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LowPolyBGTests
{
    static LowPolyBG AddBackground(int xSize, int ySize)
    {
        var bg = new GameObject("LowPolyBG").AddComponent<LowPolyBG>();
        bg.xSize = xSize;
        bg.ySize = ySize;
        return bg;
    }

    [Fact]
    public void LowPolyBGBuildsGridMeshAndKeepsAnimatingAcrossScenes()
    {
        TestGame.Reset();
        var bg = AddBackground(4, 3);
        bg.DontDestroyOnLoad = true;
        TestGame.Frames(1);

        var mesh = bg.GetComponent<MeshFilter>().mesh;
        Assert.Equal("Grid", mesh.name);
        // A 4 x 3 grid has 12 cells of two triangles each, giving 12 * 6 = 72 indices, with one
        // normal per index, so no vertex is shared.
        Assert.Equal(4 * 3 * 6, mesh.triangles.Length);
        Assert.Equal(mesh.triangles.Length, mesh.normals.Length);
        Assert.False(bg.GetComponent<MeshRenderer>().receiveShadows);

        SceneManager.LoadScene("Home");
        var before = (Vector3[])mesh.vertices.Clone();
        TestGame.Frames(5);
        // DontDestroyOnLoad keeps the background alive through the scene load, and it keeps moving
        // its vertices.
        Assert.True(bg != null);
        Assert.NotEqual(before, mesh.vertices);
    }

    [Fact]
    public void MeshHasSixVerticesPerCellAndOnlyInnerVerticesMove()
    {
        TestGame.Reset();
        var bg = AddBackground(3, 2);
        bg.Speed = 4;
        TestGame.Frames(1);
        var mesh = bg.GetComponent<MeshFilter>().mesh;
        var first = (Vector3[])mesh.vertices.Clone();
        Assert.Equal(3 * 2 * 6, first.Length);

        // 2 秒, 跨过一次重新随机权重 (周期 2π / Speed)
        for (var frame = 0; frame < 60; frame++)
        {
            TestGame.Frames(1);
            for (var i = 0; i < first.Length; i++)
            {
                var v = first[i];
                // Border vertices of the 3 x 2 grid lie on x = 0 or 3 and y = 0 or 2. They must
                // stay put in every frame, while every inner vertex differs from where it started.
                var edge = v.x == 0 || v.x == 3 || v.y == 0 || v.y == 2;
                if (edge)
                {
                    Assert.Equal(v, mesh.vertices[i]);
                }
                else
                {
                    Assert.NotEqual(v, mesh.vertices[i]);
                }
            }
        }
    }
}
