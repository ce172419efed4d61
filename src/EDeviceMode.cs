/*
 * Two device modes, EDM_HUD as 0 and EDM_ACC as 1.
 */
using UnityEngine;

public enum EDeviceMode
{
	EDM_HUD,
	EDM_ACC
};
