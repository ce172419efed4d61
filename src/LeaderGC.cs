/*
 * Menu button that logs, then shows the all-time leaderboard through PlayGameServices.
 */
using UnityEngine;

public class LeaderGC : MenuButton
{
		public override void OnTouch ()
	{
			Debug.Log("Show Leaderboard");
			PlayGameServices.showLeaderboard ("YOUR_LEADERBOARD_ID", GPGLeaderboardTimeScope.AllTime);
	}
}
