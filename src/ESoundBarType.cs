/*
 * Two sound bar kinds: EST_BGS as 0 and EST_SFX as 1.
 */
using UnityEngine;

public enum ESoundBarType
{
	EST_BGS,
	EST_SFX
};
