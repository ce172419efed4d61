/*
 * Eleven item kinds, from aqua gear to four coin packs, numbered 0 to 10.
 */
using UnityEngine;

public enum EItemType
{
	EIT_AQUAGEAR,
	EIT_JETPACK,
	EIT_IMMORTAL,
	EIT_BONUSLEVEL,
	EIT_MULTIPLIER,
	EIT_ENERGY,
	EIT_DIAMONDS,
	EIT_COINPACK_1,
	EIT_COINPACK_2,
	EIT_COINPACK_3,
	EIT_COINPACK_4
};
