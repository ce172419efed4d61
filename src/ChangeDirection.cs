/*
 * Two directions, EAT_FORWARD = 0 and EAT_BACKWARD = 1, matching EAnimsType's members.
 */
using UnityEngine;

public enum ChangeDirection
{
	EAT_FORWARD,
	EAT_BACKWARD
};
