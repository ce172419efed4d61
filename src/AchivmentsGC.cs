/*
 * Opens the PlayGameServices achievements screen when this menu button is touched.
 */
using UnityEngine;

public class AchivmentsGC : MenuButton {

	public override void OnTouch()
	{
		Debug.Log("Show Achievments");
		PlayGameServices.showAchievements();
	}
}
