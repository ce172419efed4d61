/*
 * Turns grids of control nodes into dense polylines and answers position, rotation and distance
 * queries along them. The constructor samples Bezier parts between nodes and stores, for each mesh
 * entry and each row, the points, the cumulative arc length at each point and the total length.
 * Every query finds the segment that holds a distance by binary search through getIdx, steps back
 * one index to the segment start and interpolates inside it. getRotation also keeps the last valid
 * forward directions as state, so its result can depend on earlier calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplineInfo
{
	/// <summary>
	/// Indexed by mesh entry and then row; progresses and lengths use the same layout.
	/// </summary>
	public List<List<Vector3[]>> interpolatedPoints = new List<List<Vector3[]>>();
	public List<List<float[]>> progresses = new List<List<float[]>> ();
	public List<List<float>> lengths = new List<List<float>>();
	public List<Vector3[,]> splineNodes;
	/// <summary>
	/// Samples taken per Bezier part before its end point is added, so each part adds 33 points.
	/// </summary>
	private const int resolution = 32;
	public int Pieces;


    public List<Vector3[]> worldOrientation = new List<Vector3[]>(); 

	/// <summary>
	/// Fallback forward directions, reused when a segment direction vanishes after VectorCut.
	/// </summary>
	Vector3 lastForward1 = Vector3.forward;
	Vector3 lastForward2 = Vector3.forward;
	Quaternion prevRot = Quaternion.identity;

	public SplineInfo(List<Vector3[,]> splines, int pieces)
	{
		splineNodes = splines;
		foreach(Vector3[,] splineArray in splineNodes)
		{
			List<float[]> progressesTemp = new List<float[]>();
			List<float> lengthsTemp = new List<float>();
			List<Vector3[]> interpolatedPointsTemp = new List<Vector3[]>();
		    for (int i = 0; i < splineArray.GetLength(0); i += 1)
		    {
		        List<Vector3> interpolationPointsTemp = new List<Vector3>();
		        // Row i is one spline. Its nodes are split into pieces chunks of n =
		        // columns/pieces nodes, so pieces must be between 1 and the column count, or the
		        // step becomes zero.
		        for (int k = 0; k < splineArray.GetLength(1); k += splineArray.GetLength(1)/pieces)
		        {
		            interpolationPointsTemp.Add(splineArray[i, k]);
		            // A part starts at every second node. With n = 6 and k = 0, j takes 1 and 3:
		            // the first part uses nodes 0 to 3 and the second uses nodes 2 to 5.
		            for (int j = k + 1; j < k + splineArray.GetLength(1)/pieces - 2; j += 2)
		            {
		                Bezier part = new Bezier(splineArray[i, j],
		                    splineArray[i, j] - splineArray[i, j - 1],
		                    splineArray[i, j + 1] - splineArray[i, j + 2],
		                    splineArray[i, j + 2]);
		                for (int l = 0; l < resolution; l++)
		                {
		                    interpolationPointsTemp.Add(part.GetPointAtTime(1.0f/resolution*l));
		                }
		                interpolationPointsTemp.Add(part.GetPointAtTime(1.0f));
		            }
		        }
		        interpolationPointsTemp.Add(splineArray[i, splineArray.GetLength(1) - 1]);
		        interpolatedPointsTemp.Add(interpolationPointsTemp.ToArray());
		        float lengthF = 0;
		        List<float> progressesF = new List<float>();
		        progressesF.Add(0);
		        // Each entry is the arc length from the first point. Points (0,0,0), (3,4,0) and
		        // (3,4,12) give 0, 5 and 17, and a total length of 17.
		        for (int o = 1; o < interpolationPointsTemp.Count; o++)
		        {
		            lengthF += (interpolationPointsTemp[o] - interpolationPointsTemp[o - 1]).magnitude;
		            progressesF.Add(lengthF);
		        }
		        lengthsTemp.Add(lengthF);
		        progressesTemp.Add(progressesF.ToArray());
		    }
			progresses.Add(progressesTemp);
			interpolatedPoints.Add(interpolatedPointsTemp);
			lengths.Add(lengthsTemp);
		}
	}
	
	public Quaternion getRotation(int splineMeshNum, int spline, float distance, Transform localWorld)
	{
		float[] progress = progresses[splineMeshNum][spline];
		Vector3[] interpolation = interpolatedPoints[splineMeshNum][spline];
		// getIdx returns the first point whose arc length reaches distance; stepping back one
		// gives the start of the segment that contains it.
		int index = getIdx(0, progress.Length-1, distance, progress);
		if (index > 0) index--;
		Quaternion result = Quaternion.identity;
		Vector3 newUp;
		int size = progress.Length / Pieces;
		Vector3 right = localWorld.right;
        Vector3 up = localWorld.up;
		// Near either end only one segment direction is used; in between, the rotation is slerped
		// from the current segment's orientation toward the next one's.
		if (index < 1)
		{
			Vector3 first = (interpolatedPoints[splineMeshNum][spline][1] - interpolatedPoints[splineMeshNum][spline][0]).normalized;
			first = VectorCut(first);
		    first = first.normalized;
			if (first == Vector3.zero)
			{
				first = lastForward1;
			}
			lastForward1 = first;
			// Crossing up with forward gives a sideways axis, and crossing again gives an up
			// perpendicular to forward. If forward is parallel to up, the cross product is zero
			// and localWorld.right is used instead.
			newUp = Vector3.Cross(up, first);
			newUp.Normalize();
			if (newUp == Vector3.zero)
			{
				newUp = right;
			}
			up = Vector3.Cross(first, newUp).normalized;
			result = Quaternion.LookRotation(first, up);
        }
        else if (index >= interpolatedPoints[splineMeshNum][spline].GetLength(0) - 2)
		{
            Vector3 last = (interpolatedPoints[splineMeshNum][spline][interpolatedPoints[splineMeshNum][spline].GetLength(0) - 1]
                - interpolatedPoints[splineMeshNum][spline][interpolatedPoints[splineMeshNum][spline].GetLength(0) - 2]).normalized;
			last = VectorCut(last);
		    last = last.normalized;
			if (last == Vector3.zero)
			{
                last = lastForward1;
			}
			lastForward1 = last;
			newUp = Vector3.Cross(up,last);
			newUp.Normalize();
			if (newUp == Vector3.zero)
			{
				newUp = right;
			}
			up = Vector3.Cross(last, newUp).normalized;

			result = Quaternion.LookRotation(last, up);
		}
		else
		{
			float segmentLength = (interpolation[index + 1] - interpolation[index]).magnitude;
			float distanceInSegment = distance - progress[index];
			float slerpRatio = 0;
			// A zero-length segment keeps the ratio at 0 rather than dividing by zero. For
			// example, distance 21 in a segment of length 4 that starts at 20 gives 0.25.
			if (segmentLength != 0)
			{
				slerpRatio = distanceInSegment / segmentLength;
			}
            Vector3 first = (interpolatedPoints[splineMeshNum][spline][index + 1] - interpolatedPoints[splineMeshNum][spline][index]).normalized;
			first = VectorCut(first);
		    first = first.normalized;
			if (first == Vector3.zero)
			{
				first = lastForward1;
			}
			lastForward1 = first;
			newUp = Vector3.Cross(up, first);
			newUp.Normalize();
			if (newUp == Vector3.zero)
			{
				newUp = right;
			}
            Vector3 newUp1 = Vector3.Cross(first, newUp).normalized;
			Quaternion result1 = Quaternion.LookRotation(first, newUp1);
			Vector3 second = (interpolatedPoints[splineMeshNum][spline][index + 2] - interpolatedPoints[splineMeshNum][spline][index + 1]).normalized;
			second = VectorCut(second);
		    second = second.normalized;
			if (second == Vector3.zero)
			{
				second = lastForward2;
			}
			lastForward2 = second;
			newUp = Vector3.Cross(up, second);
			newUp.Normalize();
			if (newUp == Vector3.zero)
			{
				newUp = right;
			}
			Vector3 newUp2 = Vector3.Cross(second, newUp).normalized;
			if (distanceInSegment / segmentLength > 1)
			{
				Debug.Log("Ratio: " + distanceInSegment / segmentLength);
			}
			result = Quaternion.Slerp(result1,
				Quaternion.LookRotation(second, newUp2), 
				slerpRatio);
		}
		prevRot = result;
		return result;
	}

	/// <summary>
	/// Zeroes components below 0.01 in magnitude, so (0.005, 0.6, 0.8) becomes (0, 0.6, 0.8);
	/// callers renormalize and fall back if all three vanish.
	/// </summary>
	Vector3 VectorCut(Vector3 vector)
	{
	    vector.x = Mathf.Abs(vector.x) < 0.01f ? 0 : vector.x;
        vector.y = Mathf.Abs(vector.y) < 0.01f ? 0 : vector.y;
        vector.z = Mathf.Abs(vector.z) < 0.01f ? 0 : vector.z;
	    return vector;
	}

	/// <summary>
	/// Lower-bound search over non-decreasing progress. For 0, 5, 17 and value 7 it narrows to
	/// index 2; a value above every entry returns end.
	/// </summary>
	int getIdx(int start, int end, float value, float[] progress)
	{	
		if (end == start) return end;
		if (value <= progress[(start+end) / 2]) return getIdx(start, (start+end)/2, value, progress);
		return getIdx((start+end) / 2 + 1, end, value, progress);
	}
	/// <summary>
	/// The ratio is a fraction of the total length, so 0.5 on a length of 17 gives 8.5.
	/// </summary>
	public float GetDistance(int splineMeshNum, int spline, float ratio)
	{
		float length = lengths[splineMeshNum][spline];
		return length * ratio;
	}

	public float GetRatio(int splineMeshNum, int spline, float distance)
	{
		float length = lengths[splineMeshNum][spline];
		var pointsCount = interpolatedPoints[splineMeshNum][spline].Length - 1;
		float[] progress = progresses[splineMeshNum][spline];
		Vector3[] interpolation = interpolatedPoints[splineMeshNum][spline];
		int index = getIdx(0, progress.Length - 1, distance, progress);
		if (index > 0) index--;
		if (distance > length) return 1;
		float distanceInSegment = distance - progress[index];
		float segmentLength = (interpolation[index + 1]
			- interpolation[index])
			.magnitude;
		var ratioDistance = distanceInSegment/segmentLength;

		// Measured in points rather than arc length: with 5 points, halfway into segment 2 gives
		// (2 + 0.5)/4 = 0.625. Distances beyond the length return 1.
		var ratio = (float)index/pointsCount + ratioDistance / pointsCount;
		
		return ratio;
	}

	/// <summary>
	/// Maps a distance to the same point index and in-segment fraction on nextSpline, so both rows
	/// need the same point count. For example, 11 between 10 and 14 maps to 22 between 20 and 28.
	/// </summary>
	public float GetRelativeDistance(int splineMeshNum, int spline, float distance, int nextSpline)
	{
		float length = lengths[splineMeshNum][spline];
		float[] progress = progresses[splineMeshNum][spline];
		float[] nextProgres = progresses[splineMeshNum][nextSpline];
		int index = getIdx(0, progress.Length - 1, distance, progress);
		if (index > 0) index--;
		if (distance > length) return 1;
		var progressDistance = progress[index + 1] - progress[index];
		var scaleFactor = (distance - progress[index])/progressDistance;
		return nextProgres[index] + scaleFactor*(nextProgres[index + 1] - nextProgres[index]);
	}
	public Vector3 GetNormalizedPosition(int splineMeshNum, int spline, float ratio)
	{
		var length = lengths[splineMeshNum][spline];
		var distance = length * ratio;
		bool success;
		// The success flag is dropped, so a ratio above 1 yields Vector3.zero.
		return getPos(splineMeshNum, spline, distance, out success);
	}
	#region getters
	/// <summary>
	/// Returns Vector3.zero with success false when distance is past the total length; otherwise
	/// lerps between the two points that bound distance.
	/// </summary>
	public Vector3 getPos(int splineMeshNum, int spline, float distance, out bool success)
	{
	    success = false;
		float length = lengths[splineMeshNum][spline];
		float[] progress = progresses[splineMeshNum][spline];
		Vector3[] interpolation = interpolatedPoints[splineMeshNum][spline];
		int index = getIdx(0, progress.Length - 1, distance, progress);
		if (index > 0) index--;
		if (distance > length) return Vector3.zero;
		float distanceInSegment = distance - progress[index];
		float segmentLength = (interpolation[index + 1]
			- interpolation[index])
			.magnitude;
		success = true;
		return Vector3.Lerp(interpolation[index], interpolation[index + 1], distanceInSegment / segmentLength);
	}
	#endregion
}
