/*
 * Five targets: height, distance, pan X, pan Y and pivot, numbered 0 to 4.
 */
using UnityEngine;

public enum TargetEnum
{
    Height,
    Distance,
    PanX,
    PanY,
    Pivot
};
