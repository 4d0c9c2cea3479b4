using UnityEngine;

public class Follow : MonoBehaviour {
	public bool followX;
	public bool followY;

	//Target to look at
	public Transform followTarget;

	/// <summary>
	/// z is always kept from this object, so only the flagged axes track followTarget. With both
	/// flags off it stays still.
	/// </summary>
	Vector3 toPos = Vector2.zero;
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if (followX || followY) {
			if (followX) {
				toPos.x = followTarget.transform.position.x;
			} else {
				toPos.x = this.transform.position.x;
			}
			if (followY) {
				toPos.y = followTarget.transform.position.y;
			} else {
				toPos.y = this.transform.position.y;
			}
			toPos.z = this.transform.position.z;
			transform.position = toPos;
		}
	}
}
