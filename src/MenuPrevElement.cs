/*
 * Marks itself and switches back to the active element's previous element with the back sound. It
 * then requests ad content by placement name, and Ad takes precedence over Ad2.
 */
using UnityEngine;

[AddComponentMenu("Menu/Basics/Previous Element")]
public class MenuPrevElement : MenuButton
{
    public bool Ad;
    public bool Ad2;
    public override void OnTouch()
    {
        Mark();
        MenuManager.SwitchElement(MenuManager.ActiveElement.previous, ESoundType.EST_BACK);

        if (Ad)
        {
            Debug.Log("Play Ad");
            PlayHavenManager.Instance.ContentRequest("ads_1");
        }
        else if(Ad2)
        {
            PlayHavenManager.Instance.ContentRequest("ad_2");
        }
    }
}
