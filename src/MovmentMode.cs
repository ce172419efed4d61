/*
 * Three movement modes, Run, Fly and Swim, numbered 0 to 2.
 */
using UnityEngine;

public enum MovmentMode
{
    Run,
	Fly,
    Swim
}
