/*
 * Generates a flat grid mesh of xSize by ySize unit cells and animates it in Update. Each triangle
 * has its own vertices, which gives flat-shaded faces. Each interior grid point drifts toward a
 * target set by a random weight between -1 and 1. When a cycle ends, the reached positions become
 * the new start and fresh weights are drawn. Border points never move. Transform rebuilds the
 * triangle vertices and face normals from the grid points every frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class LowPolyBG : MonoBehaviour
{
    public float Speed = 0.5f;
    public int xSize;
    public int ySize;

    public bool DontDestroyOnLoad;

    float timer;

    float[] weights;

    private Vector3[] lastVertices;

    private Vector2[] uv;
    private Vector3[] vertices;

    private Vector3[] originvertices;

    Vector3[] normals;

    Mesh mesh;


    void Start()
    {
        GetComponent<MeshFilter>().mesh = mesh = Generate();
        GetComponent<MeshRenderer>().receiveShadows = false;
        // The first cycle eases out from the flat grid.
        lastVertices = originvertices;
        RandomWeight();

        if (DontDestroyOnLoad)
        {
            // Keeps this background alive across scene loads.
            Object.DontDestroyOnLoad(this);
        }
    }

    void Update()
    {
        Vector3[] newvertices = new Vector3[(xSize + 1) * (ySize + 1)];
        
        timer += Time.deltaTime * Speed;
        // This evaluates as (2π / Speed) * Speed, which is 2π. Since timer grows by Speed each
        // second, a cycle lasts 2π/Speed seconds, about 12.6 s at Speed 0.5.
        var endTimer = (2 * Mathf.PI) / Speed * Speed;
        int index = 0;

        for (int i = 0; i <= ySize; i++)
        {
            for (int j = 0; j <= xSize; j++)
            {
                // Edge rows and columns copy their original positions, so the grid outline stays
                // fixed.
                if (i.Equals(ySize) || j.Equals(xSize) || i.Equals(0) || j.Equals(0))
                {
                    newvertices[index] = originvertices[index];
                }
                else
                {
                    //将顶点的坐标逐渐变化到目标
                    var destx = originvertices[index].x + Mathf.Cos(timer) / 3 * weights[index];
                    // Together with destx, the target circles the original point with radius
                    // weight/3 as timer advances, and is pushed weight units along z.
                    var desty = originvertices[index].y + Mathf.Sin(timer) / 3 * weights[index];
                    var destz = originvertices[index].z + 1 * weights[index];
                    
                    // Blending from the last cycle's end by timer/endTimer reaches the target when
                    // the cycle ends. For example, with weight 0.6 the point ends at its origin
                    // plus (0.2, 0, 0.6).
                    var x = Mathf.Lerp(lastVertices[index].x, destx, timer / endTimer);
                    var y = Mathf.Lerp(lastVertices[index].y, desty, timer / endTimer);
                    var z = Mathf.Lerp(lastVertices[index].z, destz, timer / endTimer);
                    newvertices[index] = new Vector3(x, y, z);
                }

                index++;
            }
        }

        if (timer >= endTimer)
        {
            // This frame's positions become the start of the next cycle, so the motion continues
            // without a jump.
            lastVertices = newvertices;
            RandomWeight();
            timer = 0;
        }

        Transform(newvertices);
    }

    void RandomWeight()
    {
        // One weight per grid point, including border points that never use theirs.
        weights = new float[originvertices.Length];
        //每个点的向前的力量
        for (int i = 0; i < weights.Length; i++)
        {
            var weight = Random.Range(-1f, 1f);
            weights[i] = weight;
        }
    }

    Mesh Generate()
    {
        mesh = new Mesh();
        mesh.name = "Grid";

        // (xSize+1)*(ySize+1) points laid out row by row; point (x, y) is at index y*(xSize+1)+x.
        originvertices = new Vector3[(xSize + 1) * (ySize + 1)];
        Vector2[] tempUv = new Vector2[originvertices.Length];

        //计算点的位置
        for (int i = 0, y = 0; y <= ySize; y++)
        {
            for (int x = 0; x <= xSize; x++, i++)
            {

                originvertices[i] = new Vector3(x, y);
                // UVs span 0 to 1 across the grid; an xSize or ySize of 0 makes these divisions by
                // zero.
                tempUv[i] = new Vector2((float)x / xSize, (float)y / ySize);

            }
        }

        // Each cell needs six indices for its two triangles. No vertices are shared, so every
        // triangle gets its own normal.
        int[] triangle = new int[xSize * ySize * 6];
        vertices = new Vector3[triangle.Length];
        uv = new Vector2[triangle.Length];
        normals = new Vector3[triangle.Length];


        for (int ti = 0, vi = 0; ti < triangle.Length; vi++)
        {
            // Skips the last point of each row, which has no cell to its right; with xSize 2, vi
            // 2, 5 and 8 are skipped.
            if ((vi + 1) % (xSize + 1) != 0)
            {
                // The two triangles are (vi, point above, vi+1) and (vi+1, point above, point
                // above+1).
                vertices[ti] = originvertices[vi];
                vertices[ti + 1] = vertices[ti + 4] = originvertices[vi + xSize + 1];
                vertices[ti + 2] = vertices[ti + 3] = originvertices[vi + 1];
                vertices[ti + 5] = originvertices[vi + xSize + 2];

                for (int j = 0; j < 6; j++)
                {
                    triangle[ti + j] = ti + j;
                }

                uv[ti] = tempUv[vi];
                uv[ti + 1] = uv[ti + 4] = tempUv[vi + xSize + 1];
                uv[ti + 2] = uv[ti + 3] = tempUv[vi + 1];
                uv[ti + 5] = tempUv[vi + xSize + 2];


                //计算法线方向
                Vector3 v1 = vertices[ti + 1] - vertices[ti];
                // For the flat grid v1 is (0,1,0) and v2 is (1,0,0), so the cross product gives
                // normals facing -z.
                Vector3 v2 = vertices[ti + 2] - vertices[ti];
                Vector3 normal = Vector3.Cross(v1, v2).normalized;
                normals[ti] = normal;
                normals[ti + 1] = normal;
                normals[ti + 2] = normal;


                Vector3 v3 = vertices[ti + 4] - vertices[ti + 3];
                Vector3 v4 = vertices[ti + 5] - vertices[ti + 3];
                Vector3 normal2 = Vector3.Cross(v3, v4).normalized;
                normals[ti + 3] = normal2;
                normals[ti + 4] = normal2;
                normals[ti + 5] = normal2;

                ti += 6;
            }
        }

        mesh.vertices = vertices;
        mesh.triangles = triangle;
        mesh.uv = uv;
        mesh.normals = normals;
        return mesh;
    }

    void Transform(Vector3[] transvertices)
    {
        // This uses the same cell walk as Generate but with the moved grid points; triangle
        // indices and UVs stay as Generate set them.
        for (int ti = 0, vi = 0; ti < mesh.vertices.Length; vi++)
        {
            if ((vi + 1) % (xSize + 1) != 0)
            {
                vertices[ti] = transvertices[vi];
                vertices[ti + 1] = vertices[ti + 4] = transvertices[vi + xSize + 1];
                vertices[ti + 2] = vertices[ti + 3] = transvertices[vi + 1];
                vertices[ti + 5] = transvertices[vi + xSize + 2];


                Vector3 v1 = vertices[ti + 1] - vertices[ti];
                Vector3 v2 = vertices[ti + 2] - vertices[ti];
                Vector3 normal = Vector3.Cross(v1, v2).normalized;
                normals[ti] = normal;
                normals[ti + 1] = normal;
                normals[ti + 2] = normal;

                Vector3 v3 = vertices[ti + 4] - vertices[ti + 3];
                Vector3 v4 = vertices[ti + 5] - vertices[ti + 3];
                Vector3 normal2 = Vector3.Cross(v3, v4).normalized;
                normals[ti + 3] = normal2;
                normals[ti + 4] = normal2;
                normals[ti + 5] = normal2;

                ti += 6;
            }
        }

        // Assigning the arrays back is what applies the changes to the mesh.
        mesh.vertices = vertices;
        mesh.normals = normals;
    }


}
