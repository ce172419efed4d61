/*
 * Clears this object's camera with the skybox before every render, editor included.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ManualSkyboxClear : MonoBehaviour {
	
	void OnPreRender()
	{
		GL.ClearWithSkybox( true, camera );
	}
}
