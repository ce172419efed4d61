/*
 * Serializable data naming a direction, a vertical direction and two integer links.
 */
using System;
using UnityEngine;

[Serializable]
public class ConnectionPoint
{
    public WorldDirection Direction;
    public VerticalDirection Vertical;

    public int Field;
    public int splineConnection;
};
