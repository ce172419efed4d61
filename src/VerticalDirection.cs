/*
 * Values −1, 0 and 1 act as signs; WorldManager multiplies them into exit heights.
 */
using UnityEngine;

public enum VerticalDirection {
	down = -1,
	forward = 0,
	up = 1
}
