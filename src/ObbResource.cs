/*
 * Empty marker component; CanAccessOBB tests for it on a loaded prefab.
 */
using UnityEngine;

public class ObbResource : MonoBehaviour
{

}
