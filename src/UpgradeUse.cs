/*
 * Toggles whether an owned item tier is in use, showing activeMaterial or UnactiveMaterial to
 * match. Awake and OnBecameVisible refresh the material from the saved state, and OnTouch flips it
 * and saves.
 */
using UnityEngine;

public class UpgradeUse : MenuButton
{
	public GameObject model;
	public Material UnactiveMaterial;
	public EItemUpgrade itemLevel;
    public EItemType itemType;
	public UpgradeUse[] otherTierButton; 
	
	public void Awake()
	{
		UserData.Load();
		if (UserData.IsItemUsed(itemType, (int)itemLevel))
			this.gameObject.renderer.material = activeMaterial;
		else
			this.gameObject.renderer.material = UnactiveMaterial;
		UpdateModel();
	}

    public void UpdateModel()
    {
    }
	public void OnBecameVisible()
	{
		if (UserData.IsItemUsed(itemType, (int)itemLevel))
			this.gameObject.renderer.material = activeMaterial;
		else
			this.gameObject.renderer.material = UnactiveMaterial;
	}
	
    public override void OnTouch ()
	{
		if (!UserData.IsItemOwned(itemType, (int)itemLevel))
			return; 
		if (UserData.IsItemUsed(itemType, (int)itemLevel))
		{
			// Using level 0 turns the item off, so the tier is no longer in use.
			UserData.UseItem(itemType, 0);
			this.gameObject.renderer.material = UnactiveMaterial;
		}
		else
		{
			UserData.UseItem(itemType, (int)itemLevel);
			this.gameObject.renderer.material = activeMaterial;
			// Only one tier of an item can be in use, because UseItem takes one level per item
			// type. The other tier buttons therefore switch to their inactive material.
			foreach (UpgradeUse button in otherTierButton)
			{
				button.gameObject.renderer.material = button.UnactiveMaterial;
			}
		}
        UserData.Save();
		UpdateModel();
		MenuManager.playSound(ESoundType.EST_NEXT);
	}
}
