/*
 * An empty MonoBehaviour with no fields and no callbacks.
 */
using UnityEngine;

public class BlockBase : MonoBehaviour
{
}
