/*
 * Opposite directions share a magnitude with flipped sign: 1 for north and south, 2 for east and
 * west.
 */
using UnityEngine;

public enum WorldDirection {
	North = -1,
	East = -2,
	West = 2,
	South = 1
}
