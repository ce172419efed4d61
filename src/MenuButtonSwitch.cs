/*
 * Toggles its own marked state on each touch, with no other effect.
 */
using UnityEngine;


[AddComponentMenu("Menu/Basics/Switch Button")]
public class MenuButtonSwitch : MenuButton 
{
	protected override void Init () 
    {
	
	}

    public override void OnTouch()
    {
        if (!Marked)
            Mark();
        else
            Unmark();
    }
}
