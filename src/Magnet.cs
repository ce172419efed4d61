/*
 * Each frame, moves a trigger sphere along a looping path ahead of the main camera. It pulls any
 * Collectable inside the sphere toward its centre, harder the closer the Collectable is.
 */
using UnityEngine;
using System.Collections;

public class Magnet : MonoBehaviour {
	
	private float timer;
	
	private System.Collections.ArrayList coins;
	
	public float maxRangeRadius = 5.0f;
	public float maxMagnetForce = 1.0f;
	// Use this for initialization
	void Start () 
	{
		transform.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
		
		(collider as SphereCollider).radius = maxRangeRadius;
		
		coins = new System.Collections.ArrayList();
		
		timer = 0.0f;
	}
	
	void OnTriggerStay(Collider other)
	{
		if(other.GetComponent<Collectable>()!=null)
		{
			float distance = (other.gameObject.transform.position 
				- transform.position).magnitude;
			
			if(distance < maxRangeRadius)
			{
				// power is maxMagnetForce/(r/(r-d))^2. With r 5 and force 1, an object 2.5 away
				// gets 0.25 and moves a quarter of the way in; at the rim the pull falls toward 0.
				float power = maxMagnetForce / Mathf.Pow(maxRangeRadius / (maxRangeRadius - distance), 2.0f);
						
				other.gameObject.transform.position -= (other.gameObject.transform.position 
						- transform.position) * power;
			}
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		timer += Time.deltaTime;
		
		// The offset is in camera space: 5 ahead and 0.2 up, swinging 1.5 sideways and 1.5 forward
		// and back at different rates.
		transform.position = Camera.main.transform.position + Camera.main.transform.rotation * new Vector3(1.5f * Mathf.Cos( timer * 6.0f), 0.2f, 5.0f + 1.5f * Mathf.Sin( timer * 3.0f));
	}
}
