/*
 * Serializable record for one placed segment: position, source prototype, links to following
 * nodes, its scene object and rotation counts. nodeIdentifier combines the prototype's Type with
 * the three ID entries to pick a Guid from PrefabPrototype's shared table.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MapNode
{
	public Vector3 Position = new Vector3(0.0f, 0.0f, 0.0f);
    public PrefabPrototype NodePrefab = null;
    public List<MapNode> NodeExits = new List<MapNode>();
    public GameObject RelatedNode = null;
    private int _rotation = 0;
    private int _verticalRotation = 0;
    public Quaternion TotalRotation = Quaternion.identity;
    public int OrderNumber = -1;
    public int[] ID = new int[3] {0 , 0 , 0 };
	// get the Guid of NodePrefab depending of it's type : 
	public Guid nodeIdentifier{get{
	
			// Index is Type*64 + ID[0]*16 + ID[1]*4 + ID[2], e.g. Cross (6) with ID {1,2,3} gives
			// 384+16+8+3 = 411. Needs NodePrefab set.
			return PrefabPrototype.nodeIdentifier[((int) NodePrefab.Type)*64 + ID[0]*16 + ID[1]*4 + ID[2]];
		}}

    public int Rotation
    {
        get { return _rotation; }
        set
        {
            // C# % keeps the sign, so 5 becomes 1 but -1 stays -1.
            _rotation = value % 4;
        }
    }
    public int VerticalRotation
    {
        get { return _verticalRotation; }
        set
        {
            _verticalRotation = value % 4;
        }
    }

    //---------------------------------------------------------
   public MapNode(){
		ID[0] = 0;
		ID[1] = 0;
		ID[2] = 0;
    }
}
