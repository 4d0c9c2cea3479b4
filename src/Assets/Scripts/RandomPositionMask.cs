/*
 * On Start, moves the child named mask to a random local x and y, each between Min and Max.
 */
using UnityEngine;

public class RandomPositionMask : MonoBehaviour
{
	public float Min = -1.5f;
    public float Max = 1.5f;
	void Start () {
		RandomPosition();
	}
	
	void RandomPosition() {
		transform.Find("mask").localPosition = new Vector3 (UnityEngine.Random.Range (Min, Max), UnityEngine.Random.Range (Min, Max));
	}
}
