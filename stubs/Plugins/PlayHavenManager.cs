// Stand-in for the PlayHaven ads plug-in's manager: records its content requests, shows nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain singleton object (the real manager is a scene component).
/// </summary>
public class PlayHavenManager
{
	/// <summary>
	/// The calls made, in order, each with its placement, e.g. "ContentRequest ads_1".
	/// </summary>
	public static List<string> calls = new List<string>();

	private static PlayHavenManager instance;

	public static PlayHavenManager Instance
	{
		get
		{
			if (instance == null)
				instance = new PlayHavenManager();
			return instance;
		}
	}

	public void ContentRequest(string placement)
	{
		Debug.Log("PlayHavenManager.ContentRequest(" + placement + ")");
		calls.Add("ContentRequest " + placement);
	}
}
