/*
 * Loops the tower's "Take 001" shooting animation. It stops the clip early at a fraction of its
 * length and replays it while the player is alive. RestartAnimation, called when the bullet
 * touches something, hides the bullet and turns off its collider until the next replay turns both
 * back on.
 */
using UnityEngine;

public class TowerController : MonoBehaviour {

	public GameObject bullet;

	public float shootSpeed = 1;
	public float animationLength = 1;

	private Animation animation;

	private bool restart = false;

	void Awake () {	
		animation = GetComponent<Animation>();
		animation["Take 001"].speed = shootSpeed;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		// animationLength is a fraction of the clip: 0.5 cuts it at half its length. The player's
		// death also stops it.
		if(animation["Take 001"].time > (animation["Take 001"].length * animationLength) || PlayerMove.Instance.IsDead){
			animation.Stop();
		}

		if(!animation.isPlaying && !PlayerMove.Instance.IsDead){
			if(restart){
				bullet.collider.enabled = true;
				bullet.renderer.enabled = true;
				restart = false;
			}
			animation.Play();
		}
	
	}

	public void RestartAnimation(){
		bullet.collider.enabled = false;
		bullet.renderer.enabled = false;
		restart = true;
	}
}
