using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
public class ImportSpline : MonoBehaviour
{	
	public int StartPoint = 0;
	public int NumberOfWaypoints = 0;
	public float YAxisOffset = 0;
	public bool DoubleSpline;
	
	bool bCalculatedW = false;

	void Start()
	{
		bCalculatedW = false;
	}
	
	/// <summary>
	/// Splits the mesh vertices into num equal rows; throws if the mesh is absent.
	/// </summary>
	public Vector3[,] GetWaypoints(int num)
	{
		var mMesh = GetComponent<MeshFilter> ().sharedMesh;
		if (mMesh == null)
			throw new System.Exception("Missing spline mesh");
		return GetWaypoints (mMesh, num, transform, Vector3.zero);
	}

	//returns a coordinates table of "every vertice from 3d model generating a spline" without any filtering
	public static Vector3[,] GetWaypoints(Mesh mMesh, int num, Transform transform, Vector3 posmod)
	{
		Vector3[,] wayPoints;

		//Need an array of all 3D points in the spline
		var points = GetPoints (mMesh, transform, posmod);
		
		// Every row must have the same length, e.g. 12 vertices split into 3 rows of 4.
		if (points.Length % num != 0)
			throw new System.Exception("Waypoints do not divide by num param");
		
		int amount = points.Length / num;
		
		//create n sets of waypoints [wayPoints] with amount points [points]
		wayPoints = new Vector3[num, amount];
		
		for (int i = 0; i < points.Length; i++)
		{
			// Vertices are filled row by row in mesh order: index 5 with rows of 4 goes to row 1,
			// column 1.
			wayPoints[i/amount, i%amount] = points[i];
		}

		return (Vector3[,])wayPoints.Clone();
	}
	
	
	
	public float getDistance(int spnum, int num)
	{
		var waypoints = this.GetWaypoints (num);
		float distance = 0f;
		// Adds only the pairs 0-1, 2-3 and so on, not the gaps between pairs.
		for (int i = 0; i < waypoints.GetLength (1) - 1; i += 2)
		{
			distance += (waypoints[spnum,i + 1] - waypoints[spnum,i]).magnitude;
		}
		return distance;
	}

	//returns every vertice from 3d model generating a spline
	private static Vector3[] GetPoints(Mesh mMesh, Transform transform, Vector3 posmod)
	{
		
		//Apply mods for offsets at the bottom, from the inspector of the object's ImportSpline
		ImportSpline spline = transform.GetComponent<ImportSpline>();
		float yAxisOffset = spline != null ? spline.YAxisOffset : 0;
		int startPoint = spline != null ? spline.StartPoint : 0;
		
		//Instantiate new array to be touched up
		Vector3[] points = (Vector3[])mMesh.vertices.Clone();
		
		//Offset each point to occupy area relative to [MeshFilter] object
		for (int i = 0; i < points.Length; i++)
		{
			points[i].x *= transform.localScale.x;
			points[i].y *= transform.localScale.y;
			points[i].z *= transform.localScale.z;
			//Apply rotation offsets
			points[i] = transform.rotation * points[i];
			//Apply position of [MeshFilter] parent object
			points[i] = points[i] + transform.position + posmod;
			//Change y axis coord with offset from inspector
			points[i].y += yAxisOffset;
		}
		
		//Check to see if start point valid
		if (startPoint < 0 || startPoint >= points.Length)
		{
			int temp = startPoint;
			startPoint = 0;
			Debug.Log (mMesh.name + " " + points.Length);
			throw new System.Exception("There is no Waypoint number " + temp);
		}
		
		
		//Re-arrange Waypoints
		if (startPoint != 0)
		{
			Vector3[] temp = (Vector3[])points.Clone();
			int tempLength = points.Length;
			
			//try copying the elements on startPoint index to the index - startPoint ("new" zero index)
			for (int i = startPoint; i < tempLength; i++)
			{
				points[i-startPoint] = temp[i];
			}
			
			//copy the rest of the elements "before" the startPoint index to the positions left empty behind the former
			for (int i = 0; i < startPoint; i++)
			{
				points[tempLength - startPoint + i] = temp[i];
			}
			
		}
		
		return points;
	}
}
