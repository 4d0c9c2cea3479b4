/*
 * Each frame while its DistanceJoint2D has a connected body, turns the child "box" so its local up
 * points from this node toward that body.
 */
using UnityEngine;

public class JointDis : MonoBehaviour
{
    DistanceJoint2D sJoint;
    Transform Box;

    float dis;

    private void Awake()
    {
        sJoint = gameObject.GetComponent<DistanceJoint2D>();
        Box = CandyUtils.FindComponent<Transform>(this.gameObject, "box");
    }

    /// <summary>
    /// Returns the signed angle in degrees between b-a and c-b. The angle is negative when c-b
    /// leans toward GetVerticalDir(b, a), which is the +x side when a lies directly below b.
    /// Example: a below b and c level with b on its right give -90.
    /// </summary>
    public static float GetAngle(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 ba = b - a;
        Vector3 bc = c - b;

        Vector3 cross = Vector3.Cross(ba, bc);

        float dot = Vector3.Dot(GetVerticalDir(b, a), bc);

        float angle = Vector3.Angle(ba, bc);

        if (dot > 0)
        {
            angle = -angle;
        }

        return angle;
    }


    /// <summary>
    /// Rotates the direction from b to a by -90 degrees about z, so (0,1,0) becomes (1,0,0).
    /// </summary>
    public static Vector3 GetVerticalDir(Vector3 a, Vector3 b)
    {
        Vector3 dir = a - b;
        return Quaternion.Euler(0, 0, -90) * dir.normalized;
    }

    // Update is called once per frame
    void Update()
    {
        if(sJoint.connectedBody!=null)
{
            // The first argument lies straight below this node, so the angle is measured from
            // world up to the connected body.
            var angle = GetAngle(transform.position - Vector3.up, transform.position, sJoint.connectedBody.transform.position);
            Box.eulerAngles = new Vector3(0, 0, angle);
        }

    }


}
