/*
 * Coin layout presets: straight, jump and horizontal wave, numbered 0 to 2.
 */
using UnityEngine;

public enum ECoinPresetType
{
	STRAIGHT,
	JUMP,
	HORIZONTAL_WAVE
};
