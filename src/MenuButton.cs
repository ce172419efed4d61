/*
 * Base for touchable menu buttons that have a highlight mesh. Start hides the highlight and then
 * calls the subclass Init hook; Mark shows the highlight and Unmark hides it.
 */
using UnityEngine;

public abstract class MenuButton : Touchable
{
	public bool remainMarked = false;
	
	public bool mark = true;
	
	[HideInInspector]
	public bool Marked
	{
		get;
		set;
	}
	public Material activeMaterial;
	public MeshRenderer activeMesh;
	public Material normalMaterial;
	
	private void Start()
	{
		if (activeMesh != null)
			activeMesh.renderer.enabled = false;
		
		Init();
	}
	
	protected virtual void Init() {}
	
	public void Mark()
	{
		if (!mark) return;
		
		// Unless remainMarked is set, only one button stays marked: marking this one unmarks the
		// button held in MenuManager.MarkedButton.
		if (!remainMarked)
		{
			if (MenuManager.MarkedButton != null)
				MenuManager.MarkedButton.Unmark();
			MenuManager.MarkedButton = this;
		}
		
		if (activeMesh != null)
			activeMesh.renderer.enabled = true;
		
		Marked = true;
	}
	
	public void Unmark()
	{
		if (activeMesh != null)
			activeMesh.renderer.enabled = false;
		
		Marked = false;
	}
}
