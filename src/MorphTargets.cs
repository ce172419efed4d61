using UnityEngine;
using System.Collections;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MorphTargets : MonoBehaviour {

	class BlendShapeVertex{
		public int originalIndex;
		public Vector3 position;
		public Vector3 normal;
	}
	
	class BlendShape{
		public BlendShapeVertex[] vertices;
	}
	
	/// <summary>
	/// attributes, attributeMeshes and attributeProgress are indexed together; the last two need at
	/// least attributes.Length entries.
	/// </summary>
	public string[] attributes;
	public Mesh sourceMesh;
	public Mesh[] attributeMeshes;
	public float[] attributeProgress;
	
	//<summary>
	//The size of the current mesh
	//</summary>
	public Vector3 MeshSize = Vector3.zero;
	
	private BlendShape[] blendShapes;
	private Mesh workingMesh;
	private bool IsHiding;


	/// <summary>
	/// Stops before building blend shapes if any attribute mesh is missing or its vertex count
	/// differs from sourceMesh.
	/// </summary>
	void Awake()
	{
		// check the input attributes
		for (int i = 0; i < attributeMeshes.Length; i++)
		{
			if (attributeMeshes[i] == null)
			{
				Debug.Log("Attribute " + i + " has not been assigned."); 
				return;
			}
		}

		// Reading .mesh after setting sharedMesh gives this object its own copy, so sourceMesh
		// stays unchanged and SetMorph always starts from undeformed vertices.
		MeshFilter meshFilter = gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		meshFilter.sharedMesh = sourceMesh;

		workingMesh = meshFilter.mesh;
		
		// check that all meshes have the same number of verticies as the source mesh
		int vertCount = sourceMesh.vertexCount;

		for (int i = 0; i < attributeMeshes.Length; i++)
		{
			if (attributeMeshes[i].vertexCount != vertCount)
			{
				Debug.Log("Mesh " + i + " doesn't have the same number of vertices as the first mesh");
				return;
			}
		}
		
		BuildBlendShapes();
	}

	
	
	#region Update

	public bool build;
	public bool morph;
	
	/// <summary>
	/// Updates the component
	/// </summary>
	void Update()
	{

		// morph acts as a one-shot trigger: setting it restarts the animation once.
		if(morph){
			StopCoroutine("SmoothMorph");
			StartCoroutine("SmoothMorph");
			morph = false;
		}
		
	}
	
	#region Actions
	
	/// <summary>
	/// Sets the progress of a defined attribute
	/// </summary>
	/// <param name='progress'>
	/// Progress. [0.0-1.0]
	/// </param>
	/// <param name='attribute'>
	/// Attribute.
	/// </param>
	public void SetAttributeProgress(float progress, int attribute = 0){
		// An index past the end is ignored.
		if (attribute < attributeProgress.Length){
			attributeProgress[attribute] = progress;
	
			SetMorph();
		}
	}
	
	/// <summary>
	/// Animates the progress of the attribute
	/// </summary>
	public void Animate(){
		StopCoroutine("SmoothMorph");
		StartCoroutine("SmoothMorph");
		Debug.Log("Animate");
	}
	
	#endregion
	
	#region Corountines
	
	/// <summary>
	/// Smoothes the morph.
	/// </summary>
	/// <returns>
	/// The morph.
	/// </returns>
	IEnumerator SmoothMorph(){
		
		// Each restart reverses the direction: it grows from 0 or after a hide, and hides
		// otherwise. Lerp with t = deltaTime*5 closes about 8% of the gap per frame at 60 fps and
		// never reaches the end exactly, hence the snap at 0.99 and 0.01.
		if(attributeProgress[0] == 0.0f || IsHiding){
			IsHiding = false;
			while(attributeProgress[0] < 1.0f){
				attributeProgress[0] = Mathf.Lerp(attributeProgress[0], 1.0f, Time.deltaTime*5.0f);
				if(attributeProgress[0] > 0.99f){
					attributeProgress[0] = 1.0f;
				}
				SetMorph();
				yield return 0;
			}
		}
		else{
			IsHiding = true;
			while(attributeProgress[0] > 0.0f){
				attributeProgress[0] = Mathf.Lerp(attributeProgress[0], 0.0f, Time.deltaTime*5.0f);
				if(attributeProgress[0] < 0.01f){
					attributeProgress[0] = 0.0f;
				}
				SetMorph();
				yield return 0;
			}
		}
	}
	
	#endregion
	
	#endregion
	
	/// <summary>
	/// Two passes, count then fill, so each shape's array holds exactly the vertices that differ.
	/// Each stores the target minus the base for both position and normal.
	/// </summary>
	void BuildBlendShapes()
	{
		blendShapes = new BlendShape[attributes.Length];
		
		// calculate the blend shape values
		for (int b = 0; b < attributes.Length; b++) 
		{
			blendShapes[b] = new BlendShape();
			
			// first I need to count how many verticies actually have a displacement
			int vertCounter = 0;
			for (int v = 0; v < workingMesh.vertexCount; v++) 
			{
				if (workingMesh.vertices[v] != attributeMeshes[b].vertices[v])
				{
					vertCounter++;
				}
			}

			blendShapes[b].vertices = new BlendShapeVertex[vertCounter];
			
			vertCounter = 0;
			for (int v = 0; v < workingMesh.vertexCount; v++) 
			{
				if (workingMesh.vertices[v] != attributeMeshes[b].vertices[v])
				{
					BlendShapeVertex vertex = new BlendShapeVertex();
					vertex.originalIndex = v;
					vertex.position = attributeMeshes[b].vertices[v] - workingMesh.vertices[v];
					vertex.normal = attributeMeshes[b].normals[v] - workingMesh.normals[v];

					blendShapes[b].vertices[vertCounter] = vertex;
					
					vertCounter++;
				}
			}
		}
		
		MeshSize = workingMesh.bounds.size;
	}
	
	/// <summary>
	/// Sets the morph.
	/// </summary>
	public void SetMorph()
	{
		// calculate the resulting mesh
		Vector3[] sourceVerts = sourceMesh.vertices;
		Vector3[] sourceNormals = sourceMesh.normals;
		
		// Result is source plus the sum of progress times offset. Example: vertex (0,0,0), offset
		// (0,2,0), progress 0.5 gives (0,1,0).
		for (int b = 0; b < attributes.Length; b++) 
		{
			if (!Mathf.Approximately(attributeProgress[b], 0.0f))
			{
				for (int v = 0; v < blendShapes[b].vertices.Length; v++)
				{
					sourceVerts[blendShapes[b].vertices[v].originalIndex] += blendShapes[b].vertices[v].position * attributeProgress[b];
					sourceNormals[blendShapes[b].vertices[v].originalIndex] += blendShapes[b].vertices[v].normal * attributeProgress[b];
				}
			}
		}
		
		workingMesh.vertices = sourceVerts;
		workingMesh.normals = sourceNormals;
		workingMesh.RecalculateBounds();
		MeshSize = workingMesh.bounds.size;
	}
}
