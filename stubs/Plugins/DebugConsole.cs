// Stand-in for the on-screen DebugConsole helper script: writes to the log.
using UnityEngine;

public static class DebugConsole
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
