/*
 * Once started, shows the wave, moves it toward world +Z at WaveSpeed and destroys it after
 * WaveTime. Each "Item(Clone)" it touches adds a coin.
 */
using UnityEngine;

public class WaveController : MonoBehaviour
{
	public bool IsStart = false;
	private float _waveTimer = 0;
	public float WaveTime = 2;
	public float WaveSpeed = 5;

	void Start()
	{
	}

	void Update()
	{
		if(IsStart)
		{
			_waveTimer -= Time.deltaTime;
			transform.position += Vector3.forward * Time.deltaTime * WaveSpeed;
			if(_waveTimer <= 0)
			{
				Destroy(gameObject);
			}
		}
	}

	public void OnStartWave()
    {
		_waveTimer = WaveTime;
		IsStart = true;
		collider.enabled = true;
		renderer.enabled = true;

		Audio.Instance.PowerUpSound.Play();
	}

	void OnTriggerEnter(Collider other) {
		if(other.name == "Item(Clone)")
        { 
			Hud.AddCoin();
		}
	}
}
