// Stand-in for the Chartboost Android ads plug-in: records its calls, shows nothing.
using System.Collections.Generic;
using UnityEngine;

public static class ChartboostAndroid
{
	/// <summary>
	/// The names of the calls made, in order.
	/// </summary>
	public static List<string> calls = new List<string>();

	private static void Record(string call, string args)
	{
		Debug.Log("ChartboostAndroid." + call + "(" + args + ")");
		calls.Add(call);
	}

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		Record("init", appId);
	}

	public static void cacheMoreApps()
	{
		Record("cacheMoreApps", "");
	}

	public static void showMoreApps()
	{
		Record("showMoreApps", "");
	}
}
