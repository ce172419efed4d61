/*
 * Initialises PlayGameServices on Awake; on Start, authenticates and places the welcome-back
 * toast.
 */
using UnityEngine;

public class GameCenter : MonoBehaviour {
	void Awake () {
		PlayGameServices.init("YOUR_PLAY_GAMES_APP_ID", true, true, true);
	}

	void Start () {
		PlayGameServices.authenticate();
		PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.BOTTOM_CENTER, 10);
	}

}
