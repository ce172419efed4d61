// Stand-in for the Unify wiki Bezier helper script: a cubic Bezier curve whose handles are offsets from its end points.
using UnityEngine;

public class Bezier
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 h0;
	public Vector3 h1;

	/// <summary>
	/// The curve runs from p0 to p1; its control points are p0 + h0 and p1 + h1.
	/// </summary>
	public Bezier(Vector3 p0, Vector3 h0, Vector3 h1, Vector3 p1)
	{
		this.p0 = p0;
		this.h0 = h0;
		this.h1 = h1;
		this.p1 = p1;
	}

	public Vector3 GetPointAtTime(float t)
	{
		Vector3 c0 = p0 + h0;
		Vector3 c1 = p1 + h1;
		float u = 1f - t;
		return p0 * (u * u * u) + c0 * (3f * u * u * t) + c1 * (3f * u * t * t) + p1 * (t * t * t);
	}
}
