/*
 * Describes one segment prototype: its kind, size, entrance and exits, prefab and index. It also
 * owns a static table of 512 Guids, eight types times 64 ID combinations, that MapNode indexes.
 */
using System;
using UnityEngine;


[Serializable]
public class PrefabPrototype
{
    public enum ESegmentType
    {
        Forward,
        Bonus,
        TurnLeft,
        TurnRight,
        Up,
        Down,
        Cross,
        SpeedUpLevel
    }

    public string name;

    public ESegmentType Type = ESegmentType.Forward;

    public float Width;
    public float Height;

    public ConnectionPoint Entrance;
    public ConnectionPoint[] Exits;

    public GameObject Prefab = null;

    public bool DontRepeat = false;

	public int Index = -1;

    private static Guid[] nodeIdentifierTab;
	/// <summary>
	/// Fills the table with fresh random Guids each time the class loads, so values differ between
	/// runs.
	/// </summary>
	static PrefabPrototype()
	{
		nodeIdentifierTab = new Guid[512];
		for (int i = 0; i < nodeIdentifierTab.Length; i++) 
		{
			nodeIdentifierTab[i] = Guid.NewGuid();
		}
	}
	/// <summary>
	/// Refills the table with new Guids, replacing every earlier identifier.
	/// </summary>
	public static	void EditorInit()
	{
		nodeIdentifierTab = new Guid[512];
		for (int i = 0; i < nodeIdentifierTab.Length; i++) 
		{
			nodeIdentifierTab[i] = Guid.NewGuid();
		}
	}



	public static Guid[] nodeIdentifier
	{
        get { return nodeIdentifierTab; }
    }
}
