/*
 * Tiers start at 1, so the enum's default value 0 names no tier.
 */
using UnityEngine;

public enum EItemUpgrade
{
	EIU_TIER1 = 1,
	EIU_TIER2 = 2,
	EIU_TIER3 = 3
}
