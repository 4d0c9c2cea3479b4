/*
 * Holds the MoveBlocks that a Switch turns on. SwitchOn enables every non-null entry in
 * moveScriptList. LightupSwitchLine sets each child of switchline that has a SpriteRenderer to
 * opaque white.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwitchBlock : MonoBehaviour
{
    public List<MoveBlock> moveScriptList;
    public Switch switchScript;
    public Transform switchline;

	// Use this for initialization
	void Awake() {
       
    }

    public void SwitchOn()
    {
        foreach (var moveScript in moveScriptList)
        {
            if (moveScript != null)
            {
                // Enabling matters because a disabled MonoBehaviour receives no FixedUpdate calls.
                moveScript.enabled = true;
            }
        }
    }

    void LightupSwitchLine()
    {  
        foreach (Transform lineItem in switchline)
        {
            if (lineItem.GetComponent<SpriteRenderer>() != null)
            {
                lineItem.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
            }
        }
    }
}
