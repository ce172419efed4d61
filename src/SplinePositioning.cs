/*
 * Stores a node, spline, geometry selection and position; also runs in edit mode.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SplinePositioning : MonoBehaviour {
	public MapNode node;
	public int  		currentSpline;
	public int selectedGeometry;
	public float position;
}
