/*
 * Shows the bar on a right swipe if it is hidden and hides it on a left swipe if it is shown;
 * other swipes are ignored.
 */
using UnityEngine;

public class MenuSwipeBar : MenuSwipe
{
    public MenuShowHide bar;

	protected override void OnSwipe (TalvemexInputManager.ESwipeDirection swipeDirection)
	{
        if (swipeDirection == TalvemexInputManager.ESwipeDirection.RIGHT && !bar.Shown)
            bar.Show();
        if (swipeDirection == TalvemexInputManager.ESwipeDirection.LEFT && bar.Shown)
            bar.Hide();
	}
}
