/*
 * Buys one tier of an item for a fixed coin cost and then gives way to its use button. Awake hides
 * this button and shows useButton once the tier is owned, and OnTouch calls Awake again after a
 * purchase to make that swap.
 */
using UnityEngine;

public class UpgradeBuy : MenuButton 
{
	public GameObject useButton;
	public EItemUpgrade itemLevel;
    public EItemType itemType;
    public int cost;
	
	public void Awake()
	{
		UserData.Load();
		if (!UserData.IsItemOwned(this.itemType, (int)this.itemLevel))
			return; 
		if (useButton == false)
			return;
		useButton.active = true;
		this.gameObject.active = false;
	}
	
	public override void OnTouch ()
	{
        // Too few coins or a tier already owned ends the touch before any coins are taken. A
        // purchase both owns and uses the tier before saving.
        if (cost > UserData.coins)
            return; 
		if (UserData.IsItemOwned(itemType, (int)itemLevel))
			return;
        UserData.coins -= cost;
		UserData.OwnItem(itemType, (int)itemLevel);
        UserData.UseItem(itemType, (int)itemLevel);
		UserData.Save();
		Awake();
		MenuManager.playSound(ESoundType.EST_NEXT);
 	}
}
