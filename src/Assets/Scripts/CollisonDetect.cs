/*
 * Forwards the claw's physics contacts to the Claw found by the name claw. A strong enough contact
 * while the claw is lowering switches it to catching, and a broken joint calls ClawBreak. New
 * contacts with objects other than the claw parts also trigger a light haptic pulse.
 */
using UnityEngine;

public class CollisonDetect : MonoBehaviour {
    Claw clawScript;
    void Awake()
    {
        
    }
    void Start()
    {
        clawScript = GameObject.Find("claw").GetComponent<Claw>();
    }
    /// <summary>
    /// GetContacts fills at most these 10 slots and returns how many it wrote, so extra contacts
    /// are ignored.
    /// </summary>
    ContactPoint2D[] pointList = new ContactPoint2D[10];
	void OnCollisionEnter2D(Collision2D collision) {
        int count = collision.GetContacts(pointList);
        for (int i = 0; i < count; i++)
        {
            var item = pointList[i];
            if (item.collider != null) {
                if (item.normalImpulse > 0.7f || Mathf.Abs(item.tangentImpulse) > 0.7f) {
                    if (clawScript.clawStatus == Claw.ClawStatus.ClawDown) {
                        // Status changes before StartCatch, so later contacts in the same loop no
                        // longer match ClawDown and the catch starts once.
                        clawScript.clawStatus = Claw.ClawStatus.ClawCatch;
                        clawScript.StartCatch();
                    } 
                }
            }  
        }
        

        string name = collision.gameObject.name;
        if (name != "left" && name != "right" && name != "line" && name != "body")
        {
            // The haptic pulse for each object fires only when CandyUtils.CanClick allows the key
            // made from its hash code with 3f.
            int instanceId = collision.gameObject.GetHashCode();
            if (CandyUtils.CanClick(instanceId.ToString(), 3f))
            {
                GameApplication.Instance.TapticImpact (MTApplication.TapticImpactType.Light);
            }
        }
    }

    void OnCollisionStay2D(Collision2D collision) {
        int count = collision.GetContacts(pointList);
        for (int i = 0; i < count; i++)
        {
            var item = pointList[i];
            if (item.collider != null) {
                if (item.normalImpulse > 0.7f || Mathf.Abs(item.tangentImpulse) > 0.7f) {
                    if (clawScript.clawStatus == Claw.ClawStatus.ClawDown) {
                        clawScript.clawStatus = Claw.ClawStatus.ClawCatch;
                        clawScript.StartCatch();
                    } 
                }
            }  
        }
    } 

    void OnJointBreak2D(Joint2D joint) {
        clawScript.ClawBreak();
    }
}
