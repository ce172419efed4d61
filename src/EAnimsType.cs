/*
 * Same two members and values as ChangeDirection: forward 0, backward 1.
 */
using UnityEngine;

public enum EAnimsType
{
	EAT_FORWARD,
	EAT_BACKWARD
};
