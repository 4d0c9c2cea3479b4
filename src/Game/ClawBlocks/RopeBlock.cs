/*
 * Builds a physics rope between the child bodies "root" and "end" and cuts it on request. Awake
 * finds the children and gives each LineRenderer its own material copy. Calculate then chooses the
 * node count from the endpoint distance, and Create clones the "joint" template into a chain of
 * Rigidbody2D nodes linked by DistanceJoint2D. LateUpdate copies node positions into the lines and
 * shows the nail markers while the ends stay attached. CutLine splits off a second line and fades
 * both out before hiding the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class RopeBlock : MonoBehaviour
{
    public float Length = 5;
    public bool isTriggerRope=true;
    public float lineWidth=0.1f;
    
    public Rigidbody2D hangBody;


    //节点集合  
    List<GameObject> goList;

    //绳子节点
    List<Transform> mLis_AllTrans;
    /// <summary>
    /// These hold the cut-off part of the rope; CutLine fills them and LateUpdate draws them with
    /// lineRen2.
    /// </summary>
    List<Vector3> mLis_AllNodesB;
    List<Transform> mLis_AllTransB;


    //绳子两端位置
    private Vector2 root_pos;
    private Vector2 linepos;
    private Vector2 endpos;

    private Rigidbody2D root;
    private Rigidbody2D end;

    private Transform Rect_root;
    private Transform Rect_end;

    float mGravity = 1, mMass = 1;
    public float segmentLength = 1;//节点长度  
    /// <summary>
    /// This is the highest node index; Calculate replaces the initial 6 with the node count.
    /// </summary>
    private int index = 6;

    private LineRenderer lineRen;
    private LineRenderer lineRen2;

    private Transform Joint;
    private Transform Nail_0;
    private Transform Nail_1;

    /// <summary>
    /// Set by the first CutLine call.
    /// </summary>
    private bool IsCut;

    DistanceJoint2D endhj;
    DistanceJoint2D starthj;

    /// <summary>
    /// dis and interval are measured in local space; dis3 is the world-space spacing used as each
    /// joint's distance.
    /// </summary>
    float dis;
    float interval;
    float dis3;

    void Awake()
    {
        mLis_AllTrans = new List<Transform>();
        mLis_AllNodesB = new List<Vector3>();
        mLis_AllTransB = new List<Transform>();

        root = CandyUtils.FindComponent<Rigidbody2D>(this.gameObject, "root");
        end = CandyUtils.FindComponent<Rigidbody2D>(this.gameObject, "end");

        Rect_root = CandyUtils.FindComponent<Transform>(this.gameObject, "root");
        Rect_end = CandyUtils.FindComponent<Transform>(this.gameObject, "end");

        lineRen = CandyUtils.FindComponent<LineRenderer>(this.gameObject, "Line");
        // A per-rope copy, so the fade in LineFadeOut changes only this rope's line.
        lineRen.material = new Material(lineRen.material);

        lineRen2 = CandyUtils.FindComponent<LineRenderer>(this.gameObject, "Line2");
        lineRen2.material = new Material(lineRen2.material);

        Joint = CandyUtils.FindComponent<Transform>(this.gameObject, "joint");
        Nail_0 = CandyUtils.FindComponent<Transform>(this.gameObject, "0");
        Nail_1 = CandyUtils.FindComponent<Transform>(this.gameObject, "1");


        // Calculate must run first because Create uses index, interval and dis3.
        Calculate();

        Create();
    }

    // Use this for initialization
    void Start()
    {

    }

    void DestroyChildren()
    {
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Context menu entry that reruns Awake, which already calls Calculate and Create, and then
    /// calls both again.
    /// </summary>
    [ContextMenu("create")]
    void create()
    {

        Awake();
        Calculate();
        Create();
    }

    protected void Calculate()
    {
        //总共要生成的节点数
        dis = Vector2.Distance(Rect_end.localPosition, Rect_root.localPosition);
        // Example: endpoints 5 units apart with segmentLength 1 give count 5, interval 1, and six
        // nodes numbered 0 to 5. A distance shorter than segmentLength gives count 0, which makes
        // interval and dis3 infinite or NaN.
        int count = (int)(dis / segmentLength);

        //子节点之间的距离
        interval = dis / (count);

        float dis2 = Vector2.Distance(Rect_end.transform.position, Rect_root.transform.position);
        dis3 = dis2 / count;

        index = count;
    }

    //generate  
    protected void Create()
    {
        //clear allNodes  
        if (mLis_AllTrans.Count > 0)
        {
            // Destroy is used during play and DestroyImmediate in the editor, where Destroy is not
            // allowed.
            for (int i = 0; i < mLis_AllTrans.Count; i++)
            {
                if (Application.isPlaying)
                {
                    Destroy(mLis_AllTrans[i].gameObject);
                }
                else
                {
                    DestroyImmediate(mLis_AllTrans[i].gameObject);
                }


            }
        }
        mLis_AllTrans.Clear();

        //获取方向
        Vector2 dir3 = (Rect_end.transform.position - Rect_root.transform.position).normalized;
        // This is the direction from end toward root, in radians, and it feeds the node rotation
        // below.
        float angle = Mathf.Atan2(Rect_root.transform.position.y - Rect_end.transform.position.y, Rect_root.transform.position.x - Rect_end.transform.position.x);

        Vector3 dir = (Rect_end.localPosition - Rect_root.localPosition).normalized;




        //生成绳子的节点
        for (int i = 0; i < (index + 1); i++)
        {
            // Each node is a clone of the "joint" template, parented under the Line object.
            Transform ins = Instantiate(Joint, lineRen.transform);
            ins.name = "Node_" + i;
            ins.gameObject.SetActive(true);

            //方向相同，距离不一样
            if (i == 0)
            {
                // (interval + 1) * i is zero when i is 0, so node 0 sits exactly on root.
                ins.localPosition = Rect_root.localPosition + (interval + 1) * i * dir;
            }
            else
            {
                ins.localPosition = Rect_root.localPosition + (interval - 0) * i * dir;
            }
            // Rotating by the angle minus 90 degrees turns each node's local up toward root, so
            // the "box" collider offset along +y covers the segment back toward the previous node.
            ins.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg - 90);



            Rigidbody2D rigidbody2d = ins.GetComponent<Rigidbody2D>();
            rigidbody2d.mass = mMass;
            rigidbody2d.gravityScale = mGravity;

            if (i > 0)
            {
                // Every node after the first gets a segment-sized collider on its "box" child,
                // tagged "rope" so KnifeBlock can cut there.
                var boxCollider = CandyUtils.FindComponent<Transform>(ins.gameObject, "box").gameObject.AddComponent<BoxCollider2D>();
                boxCollider.isTrigger = isTriggerRope;
                boxCollider.size = new Vector2(lineWidth, segmentLength);
                boxCollider.offset = new Vector2(0, segmentLength * 0.5f);
                boxCollider.tag = "rope";
            }
            else
            {
                // Node 0 gets only a tiny collider.
                var boxCollider = ins.gameObject.AddComponent<BoxCollider2D>();
                boxCollider.isTrigger = isTriggerRope;
                boxCollider.size = new Vector2(0.01f, 0.01f);
            }

            DistanceJoint2D hj = ins.GetComponent<DistanceJoint2D>();
            hj.distance = dis3;

            if (i == 0)
            {
                // starthj ties node 0 to root at 0.02; LateUpdate checks this link for the first
                // nail.
                starthj = hj;
                hj.distance = 0.02f;
                hj.connectedBody = root;
            }
            else if (i == index)
            {
                // The last node also gets a second joint that pins it to end at zero distance,
                // besides its link to the previous node.
                var boxCollider = ins.gameObject.AddComponent<BoxCollider2D>();
                boxCollider.isTrigger = isTriggerRope;
                boxCollider.size = new Vector2(lineWidth, lineWidth);

                // At this point the list holds only earlier nodes, so its last entry is the
                // previous node.
                hj.connectedBody = mLis_AllTrans[mLis_AllTrans.Count - 1].GetComponent<Rigidbody2D>();
                endhj = ins.gameObject.AddComponent<DistanceJoint2D>();
                endhj.connectedBody = end;
                endhj.distance = 0;
                endhj.autoConfigureConnectedAnchor = false;
                endhj.anchor = new Vector2(0, 0);
                endhj.connectedAnchor = new Vector2(0, 0);
                hj.distance = dis3;
                hj.maxDistanceOnly = false;
            }
            else
            {
                hj.connectedBody = mLis_AllTrans[mLis_AllTrans.Count - 1].GetComponent<Rigidbody2D>();
                hj.maxDistanceOnly = false;
            }

            mLis_AllTrans.Add(ins);

        }

        // One line point per node.
        lineRen.positionCount = mLis_AllTrans.Count;
    }

    private void LateUpdate()
    {
        // A nail shows only while its end joint is still connected to the matching body.
        Nail_0.gameObject.SetActive(starthj.connectedBody == root);
        Nail_1.gameObject.SetActive(endhj.connectedBody == end);

        for (int i = 0; i < mLis_AllTrans.Count; i++)
        {
            lineRen.SetPosition(i, mLis_AllTrans[i].localPosition);
        }

        // This loop runs only after a cut, once the B lists are filled.
        for (int i = 0; i < mLis_AllTransB.Count; i++)
        {
            mLis_AllNodesB[i] = mLis_AllTransB[i].localPosition;
            lineRen2.SetPosition(i, mLis_AllNodesB[i]);
        }



    }


    


    public void CutLine(string cutName)
    {

        // Only the first cut counts; later calls return at once.
        if (IsCut)
        {
            return;
        }

        IsCut = true;

        lineRen2.gameObject.SetActive(true);

        int cutIndex = -1;
        for (int i = 0; i < mLis_AllTrans.Count; i++)
        {
            //关闭关节的连接
            if (mLis_AllTrans[i].name == cutName)
            {
                // Disabling the matched node's joint detaches it from the node before it. If no
                // node has cutName, cutIndex stays -1 and RemoveRange throws.
                cutIndex = i;
                mLis_AllTrans[i].GetComponent<DistanceJoint2D>().enabled = false;
            }

            //将另一段绳子存储在新对象中
            if (i >= cutIndex && cutIndex >= 0)
            {
                // The matched node and every node after it move to the second line.
                mLis_AllTransB.Add(mLis_AllTrans[i]);
                mLis_AllNodesB.Add(mLis_AllTrans[i].localPosition);
            }
        }

        mLis_AllTrans.RemoveRange(cutIndex, mLis_AllTrans.Count - cutIndex);

        lineRen.positionCount = mLis_AllTrans.Count;
        lineRen2.positionCount = mLis_AllTransB.Count;





        float dis = 0;
        for (int i = 0, j = mLis_AllNodesB.Count - 1; i < j; i++)
        {
            dis += Vector2.Distance(mLis_AllNodesB[i], mLis_AllNodesB[i + 1]);
        }


        LineFadeOut();
    }

    void LineFadeOut()
    {
        //绳子
        Color color = (lineRen.sharedMaterial).color;
        // Each tween fades one line's alpha to 0 over 0.3 seconds. When the second tween finishes,
        // the whole rope object is deactivated.
        Color color2 = (lineRen2.sharedMaterial).color;

        DOTween.To(() => color.a, (a) => { color.a = a; lineRen.sharedMaterial.color = color; }, 0, 0.3f);
        DOTween.To(() => color2.a, (a) => { color2.a = a; lineRen2.sharedMaterial.color = color2; }, 0, 0.3f).OnComplete(() => { gameObject.SetActive(false); });

    }


}
