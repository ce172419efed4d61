// Stand-in for the CameraFade helper script: a full-screen colour whose alpha fades in or out; the host shows currentColor.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	private static CameraFade instance;

	/// <summary>
	/// The colour laid over the screen now; its alpha is the fade (0 = clear, 1 = covered).
	/// </summary>
	public Color currentColor = new Color(0f, 0f, 0f, 0f);

	private bool isFadeIn;
	private float fadeTime;
	private float delayLeft;
	private float elapsed;
	private bool fading;

	/// <summary>
	/// After delay seconds (scaled time) the alpha runs from 0 to 1 over fadeTime, or from 1 to 0
	/// when isFadeIn. The one "CameraFade" object is made on first use and reused after.
	/// </summary>
	public static void StartAlphaFade(Color color, bool isFadeIn, float fadeTime, float delay)
	{
		if (instance == null)
		{
			GameObject fadeObject = new GameObject("CameraFade");
			instance = fadeObject.AddComponent<CameraFade>();
		}
		instance.isFadeIn = isFadeIn;
		instance.fadeTime = fadeTime;
		instance.delayLeft = delay;
		instance.elapsed = 0f;
		instance.fading = true;
		instance.currentColor = new Color(color.r, color.g, color.b, isFadeIn ? 1f : 0f);
		if (fadeTime <= 0f && delay <= 0f)
			instance.Step(0f);
	}

	/// <summary>
	/// Removes the fade object.
	/// </summary>
	public static void Die()
	{
		if (instance != null)
			Destroy(instance.gameObject);
		instance = null;
	}

	void Update()
	{
		if (fading)
			Step(Time.deltaTime);
	}

	private void Step(float deltaTime)
	{
		if (delayLeft > 0f)
		{
			delayLeft -= deltaTime;
			if (delayLeft > 0f)
				return;
			// The part of the frame past the delay already counts towards the fade.
			deltaTime = -delayLeft;
			delayLeft = 0f;
		}
		elapsed += deltaTime;
		float progress = fadeTime > 0f ? Mathf.Clamp01(elapsed / fadeTime) : 1f;
		currentColor.a = isFadeIn ? 1f - progress : progress;
		if (progress >= 1f)
			fading = false;
	}
}
