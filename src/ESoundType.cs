/*
 * Three sound cues, next, back and block, numbered 0 to 2.
 */
using UnityEngine;

public enum ESoundType
{
	EST_NEXT,
	EST_BACK,
	EST_BLOCK
};
