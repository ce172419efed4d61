/*
 * Holds the game's audio sources and plays them when asked. Coins picked up in quick succession
 * raise the coin pitch step by step, and once the pitch passes YayBias a cheer plays once per
 * streak. The other play methods restart a clip that is already playing.
 */
using UnityEngine;

public class Audio : MonoBehaviour {
	public AudioSource UfoLandingSound;
	public AudioSource CoinSound;
	public AudioSource PowerUpSound;
	public AudioSource AHitSound;
	public AudioSource BHitSound;
	public AudioSource DoubleTap;
	public AudioSource ExplosionSound;
	public AudioSource JumpSound;
	public AudioSource YaySound;
	public AudioSource GirlSound;
	public AudioSource AudienceSound;
	public bool isGirl;
	private static Audio _instance;
	public float lastTimePickUp;
	public float pitch;
	public bool yayPlayed;
	public float YayBias = 0.5f;
	private float maxVolume = 1f;

	
	public static Audio Instance
	{
		// Each read searches the scene for the object named "Audio" and takes its Audio component,
		// and the static field is reassigned every time.
		get { 
			_instance = GameObject.Find ("Audio").GetComponent<Audio>();
			return _instance; 
		}
	}
	
	void Start () {
		lastTimePickUp = Time.timeSinceLevelLoad;
		CoinSound.volume = 0.6f; 
	}

	void Update () {

	}

	public void PlayCoin ()
	{
		CoinSound.Play ();
	
		// Pickups less than 0.15 s apart form a streak. Each one adds 0.1 to pitch, clamped to 1,
		// so the coin pitch rises from 0.7 up to at most 2.7. With YayBias 0.5, the cheer fires
		// after about five quick steps.
		if (Time.time - lastTimePickUp < 0.15f) 
		{
			pitch = Mathf.Clamp01 (pitch + 0.1f);
			if (pitch >= YayBias && !yayPlayed) 
			{
				if(!WorldManager.Instance.BonusLevelEnabled)
				{
					if(!isGirl)
					{
						YaySound.Play();
					}
					else
					{
						GirlSound.Play();
					}
				}
				// This is set even when the bonus level suppresses the sound, so no cheer plays
				// for the rest of that streak.
				yayPlayed = true;
			}
			CoinSound.pitch = 0.7f + pitch * 2;
		} 
		else 
		{ 
			// A gap of 0.15 s or more ends the streak and puts the pitch back to its base.
			yayPlayed = false;
			pitch = 0;
			CoinSound.pitch = 0.7f;
		}
		
		lastTimePickUp = Time.time;
	}
	
	public void PlayPowerUp ()
	{
		if (!PowerUpSound.isPlaying) {
			PowerUpSound.Play ();
	
		} else {
			PowerUpSound.Stop ();
			PowerUpSound.Play ();
		}
	}

	public void PlayExplosion ()
	{
		if (!ExplosionSound.isPlaying) {
			ExplosionSound.Play ();
			
		} else {
			ExplosionSound.Stop ();
			ExplosionSound.Play ();
		}
	}

	public void PlayJump (float pitch = 1.0f)
	{
		JumpSound.pitch = pitch;
		if (!JumpSound.isPlaying) {
			JumpSound.Play ();
		} else {
			JumpSound.Stop ();
			JumpSound.Play ();
		}
	}
}
