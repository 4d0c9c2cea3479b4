/*
 * Holds three integer star values for a level, each defaulting to 1.
 */
using UnityEngine;

public class LevelConfig : MonoBehaviour
{
	public int star3 = 1;
	public int star2 = 1;
	public int star1 = 1;
}
