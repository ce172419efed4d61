/*
 * Base for menu elements that react to swipes. It registers callbacks with the element's show and
 * hide actions, so OnSwipe is attached to the static Swipe event while the element is shown and
 * detached when it hides.
 */
using UnityEngine;
using System;

public abstract class MenuSwipe : MonoBehaviour
{
	public MenuElement parentElement;
	
	private void Start()
	{
		// Falls back to a MenuElement on the same object when none is assigned in the inspector.
		if (parentElement == null)
			parentElement = gameObject.GetComponent<MenuElement>();
		
		parentElement.menuShowHide.onShowAtions.Add("SubscribeSwipeEvent", new Action(SubscribeSwipeEvent));
		parentElement.menuShowHide.onHideAtions.Add("UnsubscribeSwipeEvent", new Action(UnsubscribeSwipeEvent));
	}
	
	private void SubscribeSwipeEvent()
	{
		Debug.Log("Sub");
		TalvemexInputManager.Swipe += OnSwipe;
	}
	
	private void UnsubscribeSwipeEvent()
	{
		Debug.Log("Unsub");
		TalvemexInputManager.Swipe -= OnSwipe;
	}
	
	// The swipe event is static and outlives the scene, so a destroyed component leaves it.
	private void OnDestroy()
	{
		UnsubscribeSwipeEvent();
	}
	
	protected abstract void OnSwipe(TalvemexInputManager.ESwipeDirection swipeDirection);
	
}
