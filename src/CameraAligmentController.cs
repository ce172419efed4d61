/*
 * Each late update, this places the object at Offset in the main camera's local axes and turns it
 * to face the camera's forward direction with the camera's up. It also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraAligmentController : MonoBehaviour
{
	public Vector3 Offset = Vector3.zero;
	
	// Use this for initialization
	void Start()
	{
	}
	
	void LateUpdate()
	{
		Transform cameraTransform = Camera.main.transform;
		transform.position = cameraTransform.position + cameraTransform.localToWorldMatrix.MultiplyVector(Offset);
		transform.LookAt(transform.position + cameraTransform.forward, cameraTransform.up);
	}
}
