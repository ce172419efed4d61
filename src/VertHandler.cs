/*
 * Edit-mode helper. While enabled it creates one empty child per mesh vertex at that vertex's
 * world position, and deletes all children when disabled. GetCurrentData samples a spline
 * position, wrapping it on looping splines.
 */
using UnityEngine;
[ExecuteInEditMode]
public class VertHandler : MonoBehaviour {

	Mesh mesh;
	Vector3 [] verts;
	Vector3 vertPos;
	Transform [] handles;
	public bool enable = false;

	int currentSpline = 0;
	int selectedGeometry = 0;
	float position = 0.0f;
	bool isLoop = false;
	float startOffset = 0.0f;

	public MapNode node;
	public bool Recreate;

	
	void Awake()
	{
		// In play mode the component switches itself off.
		if (Application.isPlaying && enabled)
		{
			enabled = false;
		}
		node = new MapNode();
		// Requires a parent transform.
		node.RelatedNode = transform.parent.gameObject;
	}

	void Start () {
	
	}

	void OnEnable()
	{
		mesh = GetComponent<MeshFilter>().sharedMesh;
		verts = mesh.vertices;
		 int i=0;
		foreach(Vector3 v in verts){
			vertPos = transform.TransformPoint(v);
			// Indices below 10 get a leading zero, e.g. handle07 and handle12.
			var s = (i<10) ? "0"+ i.ToString():i.ToString();
			var empty = new GameObject("handle"+s);
			empty.transform.position = vertPos;
			empty.transform.parent = transform;
			// The "handle" tag must be defined in the project, or Unity throws.
			empty.tag = "handle";
			i++;
		}
	}

    void OnDisable()
	{
		// Removes every child, including ones not made by OnEnable.
		while(transform.childCount>0){
			DestroyImmediate(transform.GetChild(0).gameObject);//DestroyImmediate Only for that program
		}

		handles = new Transform [0];
	}

    /// <summary>
    /// When sampling fails on a loop, subtracts the spline length and retries, e.g. length 10 and
    /// position 23 go to 13, then 3. Off a loop it returns the failed sample.
    /// </summary>
    Vector3 GetCurrentData(ref SplineInfo data, ref MapNode mn)
    {
        bool ok = true;
        Vector3 pos = new Vector3(0, 0, 0);
        do
        {
            data = SplineManager.I[mn];
            pos = data.getPos(selectedGeometry, currentSpline, position, out ok);
            if (!ok)
            {
                if (isLoop)
                {
                    position -= data.lengths[selectedGeometry][currentSpline];
                }
                else
                {
                    ok = true;
                }
            }
        } while (!ok);
        return pos;
    }
}
