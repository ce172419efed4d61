/*
 * A lazily created singleton that builds and caches one SplineInfo per map node identifier. On the
 * first request for a node, the indexer reads waypoint grids from every child tagged SplineMesh.
 * It joins them column-wise into one grid and wraps it, using the mesh count as pieces. Later
 * requests return the cached object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplineManager
{
	private static SplineManager mgr;
	
	private static int splinesPerMesh = 3;

	private Dictionary<Guid, SplineInfo> segments = new Dictionary<Guid, SplineInfo>();

	private SplineManager()
	{ }

	public SplineInfo this[MapNode m]
	{
		get
		{
			if (segments.ContainsKey(m.nodeIdentifier))
			{
				return segments[m.nodeIdentifier];
			}
			List<Vector3[,]> points = new List<Vector3[,]>();
			Transform[] transforms = m.RelatedNode.GetComponentsInChildren <Transform>();
			int count = 0;
		    List<Vector3[]> worldOrientation = new List<Vector3[]>(); 
			foreach (Transform tr in transforms)
			{
				if (tr.tag == "SplineMesh")
				{
					count ++;
				    Vector3 offset = -m.RelatedNode.transform.position;
					points.Add(ImportSpline.GetWaypoints(tr.gameObject.GetComponent<MeshFilter>().mesh, splinesPerMesh, tr, offset));
				    // Taken from the node's transform, not the mesh's, so every entry holds the
				    // same three axes.
				    worldOrientation.Add(new[] {m.RelatedNode.transform.right, m.RelatedNode.transform.up, m.RelatedNode.transform.forward});
				}
			}
			//Bind splines into one
			Vector3[,] firstSpline = points.First();
			// The row count comes from the first grid: 3x10 and 3x8 grids join into 3x18, with the
			// second grid in columns 10 to 17. With no tagged child, First throws
			// InvalidOperationException.
			foreach (Vector3[,] nextSpline in points.Skip(1))
			{
				Vector3[,] pointsTemp = new Vector3[firstSpline.GetLength(0), firstSpline.GetLength(1) + nextSpline.GetLength(1)];
				for (int i = 0; i < pointsTemp.GetLength(0); i++)
				{
					for (int j = 0; j < firstSpline.GetLength(1); j++)
					{
						pointsTemp[i, j] = firstSpline[i, j];
					}
					for (int j = firstSpline.GetLength(1); j < pointsTemp.GetLength(1); j++)
					{
						pointsTemp[i, j] = nextSpline[i, j - firstSpline.GetLength(1)];
					}
				}
				firstSpline = pointsTemp;
			}
			points.Clear();
			points.Add(firstSpline);
			if (count > 0)
			{
				SplineInfo s = new SplineInfo(points, count);
				s.Pieces = count;
			    s.worldOrientation = worldOrientation;
				segments.Add(m.nodeIdentifier, s);
			}
			return segments[m.nodeIdentifier];
		}
	}
	public static SplineManager I
	{
		get
		{
			if (mgr == null)
			{
				mgr = new SplineManager();
			}
			return mgr;
		}
	}
}
