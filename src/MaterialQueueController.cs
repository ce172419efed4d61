using UnityEngine;
using System.Collections;

[System.Serializable]
public class MaterialQueue{
	
	public Material material;
	public int Queue;
	
}

/// <summary>
/// Runs in edit mode too. It changes each Material itself, so every renderer using that material
/// draws in that order.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class MaterialQueueController : MonoBehaviour {
	
	public MaterialQueue[] queue;
	
	// Use this for initialization
	
	void Start () {
		foreach (MaterialQueue q in queue){
			q.material.renderQueue = q.Queue;   
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
