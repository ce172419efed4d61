/*
 * Clears the saved user data through UserData.Reset, marks itself, and returns the menu to
 * returnElement.
 */
using UnityEngine;

public class reset : MenuButton
{
    public MenuElement returnElement;

    public override void OnTouch()
    {
        UserData.Reset();
        Mark();
        MenuManager.SwitchElement(returnElement, ESoundType.EST_NEXT);
    }
}
