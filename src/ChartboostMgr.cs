using UnityEngine;


/// <summary>
/// Sets up the Chartboost plugin and caches More Apps in Awake, so ChartButton can show it later.
/// </summary>
public class ChartboostMgr : MonoBehaviour {
	private static readonly string chartBoostAppIdAnd = "YOUR_CHARTBOOST_APP_ID";
	private static readonly string chartBoostAppSigAnd = "YOUR_CHARTBOOST_APP_SIGNATURE";

	void Awake () {
		// initialise Chartboost when this GameObject wakes
		ChartboostAndroid.init (chartBoostAppIdAnd, chartBoostAppSigAnd, true);

		ChartboostAndroid.cacheMoreApps ();

	}

	// Use this for initialization
	void Start () {

	}

}
