/*
 * Marks itself and switches the menu to nextElement with the forward sound.
 */
using UnityEngine;

[AddComponentMenu("Menu/Basics/Next Element")]
public class MenuNextElement : MenuButton 
{
    public MenuElement nextElement;

    public override void OnTouch() 
    {
        Mark(); 
        MenuManager.SwitchElement(nextElement, ESoundType.EST_NEXT);
    }
}
