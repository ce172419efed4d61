/*
 * Handles the bullet's trigger contacts. Any collider entering makes the owning tower hide the
 * bullet and restart its shot. Contact with an object named "Player" also moves the explosion
 * beside the bullet and plays it.
 */
using UnityEngine;

public class BulletController : MonoBehaviour {

	public TowerController parent;
	public ParticleSystem explosion;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
			Debug.Log("animation restart");
			parent.RestartAnimation();
		if(other.name == "Player"){			
			explosion.transform.localPosition = new Vector3(transform.localPosition.x, explosion.transform.localPosition.y, transform.localPosition.z + 0.2f);
			explosion.Play();
		}
	}
}
