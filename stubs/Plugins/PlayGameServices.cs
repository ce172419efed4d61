// Stand-in for the prime31 Google Play Game Services plug-in: records its calls and stays signed out.
using System.Collections.Generic;
using UnityEngine;

public enum GPGToastPlacement
{
	TOP,
	BOTTOM,
	CENTER,
	TOP_CENTER,
	BOTTOM_CENTER
}

public enum GPGLeaderboardTimeScope
{
	Unknown,
	Today,
	ThisWeek,
	AllTime
}

public static class PlayGameServices
{
	/// <summary>
	/// The names of the calls made, in order.
	/// </summary>
	public static List<string> calls = new List<string>();

	private static void Record(string call, string args)
	{
		Debug.Log("PlayGameServices." + call + "(" + args + ")");
		calls.Add(call);
	}

	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
		Record("init", clientId);
	}

	/// <summary>
	/// Sign-in is not rebuilt: the player stays signed out.
	/// </summary>
	public static void authenticate()
	{
		Record("authenticate", "");
	}

	public static bool isSignedIn()
	{
		return false;
	}

	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
	{
		Record("setWelcomeBackToastSettings", placement + ", " + offset);
	}

	public static void showAchievements()
	{
		Record("showAchievements", "");
	}

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		Record("showLeaderboard", leaderboardId + ", " + timeScope);
	}
}
