/*
 * Collider choice: none, box or mesh, implicitly numbered 0 to 2.
 */
using UnityEngine;

public enum EColliders
{
	NONE,
	BOX_C,
	MESH_C
}
