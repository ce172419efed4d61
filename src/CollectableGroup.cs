/*
 * Defines the three lanes, Left, Middle and Right, that a group can occupy.
 */
using UnityEngine;

public class CollectableGroup
{
    public enum GroupPosition
    {
        Left,
        Middle,
        Right
    }
}
