/*
 * Mouse inputs: None 0, ScrollWheel 1, X 2 and Y 3.
 */
using UnityEngine;

public enum MouseCodeEnum
{
	None = 0,
	ScrollWheel = 1,
	X = 2,
	Y = 3
}
