/*
 * Makes the target's two eyes look toward the claw body by offsetting each eye from its layer's
 * position toward that body. The offset grows while the claw is active and not caught. It shrinks
 * back to zero while the claw is Idle or the animator's catch flag is set.
 */
using UnityEngine;

public class TargetEyeControl : MonoBehaviour {
    Transform leftEyeLayerTrans;
    Transform rightEyeLayerTrans;

    Transform leftEyeTrans;
    Transform rightEyeTrans;


    Transform clawBodyTrans;

    float maxEyeOffset = 0.055f;

    Claw clawScript;

    Animator mAnimator;

    float speed = 0.01f;
    float backSpeed = 0.005f;
    float currentOffset;
	// Use this for initialization
	void Start () {
        leftEyeLayerTrans = CandyUtils.FindGameObject(gameObject, "eye1layer").transform;
        rightEyeLayerTrans = CandyUtils.FindGameObject(gameObject, "eye2layer").transform;
        leftEyeTrans = CandyUtils.FindGameObject(leftEyeLayerTrans.gameObject, "eye").transform;
        rightEyeTrans = CandyUtils.FindGameObject(rightEyeLayerTrans.gameObject, "eye").transform;
        clawBodyTrans = CandyUtils.FindGameObject("claw", "body").transform;
        clawScript = GameObject.Find("claw").GetComponent<Claw>();
        mAnimator = gameObject.GetComponent<Animator>();

    }
	
	// Update is called once per frame
	void Update () {
        // The claw body reference is looked up again whenever it has been destroyed.
        if (!clawBodyTrans) {
            clawBodyTrans = CandyUtils.FindGameObject("claw", "body").transform;
        }

        if (clawScript.clawStatus == Claw.ClawStatus.Idle || mAnimator.GetBool("catch")) {
            
            // MoveTowards always starts from the layer position, so the offset is absolute;
            // returning from 0.055 at 0.005 per frame takes 11 frames.
            currentOffset = Mathf.Max(currentOffset - backSpeed, 0);
            leftEyeTrans.position = Vector3.MoveTowards(leftEyeLayerTrans.position, clawBodyTrans.position, currentOffset);
            rightEyeTrans.position = Vector3.MoveTowards(rightEyeLayerTrans.position, clawBodyTrans.position, currentOffset);
        }
        else {
            // Growing at 0.01 per frame, the offset reaches its 0.055 cap on the sixth frame.
            currentOffset = Mathf.Min(currentOffset + speed, maxEyeOffset);
            leftEyeTrans.position = Vector3.MoveTowards(leftEyeLayerTrans.position, clawBodyTrans.position, currentOffset);
            rightEyeTrans.position = Vector3.MoveTowards(rightEyeLayerTrans.position, clawBodyTrans.position, currentOffset);
        }

    }
}
