/*
 * Publishes a clip texture and a matrix as shader globals on every Update and OnRenderObject, in
 * edit mode too. The matrix maps a world point into this object's local space and then scales it
 * by 1 / localScale.x. It also shifts x by 0.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Clipper : MonoBehaviour 
{
    public Texture ClipTexture;

	void Start () 
	{
	}

	void Update () 
	{
		Shader.SetGlobalTexture("_ClipTexture", ClipTexture);
		float l = -transform.localScale.x / 2f;
		float r = transform.localScale.x / 2f;
		
		float s = 1f / (r - l);		
		// For localScale.x = 4: l = -2, r = 2, s = 0.25, and the offset is 2 * 0.25 = 0.5, so
		// local x 0 maps to 0.5 and local x 2 maps to 1. An x scale of 0 makes s infinite.
		Matrix4x4 scaleMatrix = Matrix4x4.TRS(new Vector3(-l * s, 0f, 0f), Quaternion.identity, new Vector3(s, s, s));
		Shader.SetGlobalMatrix("_ClipTextureMatrix", scaleMatrix * transform.worldToLocalMatrix);
    }
	void OnRenderObject () 
    {
		Shader.SetGlobalTexture("_ClipTexture", ClipTexture);
		float l = -transform.localScale.x / 2f;
		float r = transform.localScale.x / 2f;
		
		float s = 1f / (r - l);		
		Matrix4x4 scaleMatrix = Matrix4x4.TRS(new Vector3(-l * s, 0f, 0f), Quaternion.identity, new Vector3(s, s, s));
		Shader.SetGlobalMatrix("_ClipTextureMatrix", scaleMatrix * transform.worldToLocalMatrix);
	}
}
