/*
 * Serializable settings for a named group of segment indices and its probability.
 */
using System;
using UnityEngine;

[Serializable]
public class SegmentWorld
{
    public int MinimumSegmentsInRow = 1;
    public float WorldProbability = 0.1f;

    public int[] SegmentList = null;
    public bool Exclude = false;

    public string Name = "<color=\"green\">World</color>";
}
