/*
 * Menu button that logs, then shows the ChartboostAndroid more-apps screen.
 */
using UnityEngine;

public class ChartButton : MenuButton
{
		public override void OnTouch ()
	{
			Debug.Log ("CB");
			ChartboostAndroid.showMoreApps ();
	}

}
