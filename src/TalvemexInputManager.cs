/*
 * Dispatches input for the scene. Each frame it expires any timed lock and skips all input while
 * items are locked. Otherwise it turns each touch phase into calls on the highest-priority
 * Touchable components under the touch, found by a ray from the main camera. The begin and end
 * positions of finger 0 also yield swipe directions, published through the static Swipe delegate.
 * The lock state and Swipe are static, so any code can lock input or subscribe without a reference
 * to this component.
 */
using System.Linq;
using UnityEngine;

[AddComponentMenu("Input/Manager")]
public class TalvemexInputManager : MonoBehaviour
{
	public float swipeTreshholdX = 1f;
	public float swipeTreshholdY = 1f;
	
	/// <summary>
	/// Shared by all instances. LockAllItems and UnlockAllItems set it directly, and an expiring
	/// timed lock clears it.
	/// </summary>
	private static bool itemsLocked = false;
	
	private Vector3 begSwipePosition;
	
	private static float itemLockTime;
	private static bool itemLockTimeEnabled;
	
	public enum ESwipeDirection
	{
		NONE,
		UP,
		DOWN,
		RIGHT,
		LEFT,
		
		COUNT
	};
	
	public static void LockAllItems()
	{
		itemsLocked = true;
	}
	public static void UnlockAllItems()
	{
		itemsLocked = false;
	}
	public static bool ItemsLocked
	{
		get
		{
			return itemsLocked;
		}
	}
	
	public delegate void OnSwipe(ESwipeDirection swipeDirection);
	public static OnSwipe Swipe;
	
	/// <summary>
	/// A later call restarts the countdown with the new duration.
	/// </summary>
	public static void LockAllItemForTime(float sec = 0.75f)
	{
		LockAllItems();
		itemLockTimeEnabled = true;
		itemLockTime = sec;
	}
	static void UpdataTimeLock()
	{
		if (!itemLockTimeEnabled) return;
		
		// The countdown uses unscaled time, so the lock still expires while Time.timeScale is
		// zero.
		itemLockTime -= Time.unscaledDeltaTime;
		
		if (itemLockTime > 0) return;
		
		// Any overshoot below zero is dropped; the lock ends on the first frame the remaining time
		// reaches zero or less.
		itemLockTime = 0;
		itemLockTimeEnabled = false;
		
		UnlockAllItems();
	}
	
	// Use this for initialization
	void Start () 
	{
		Util.CheckIfUniqueObject(typeof(TalvemexInputManager));
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdataTimeLock();
		
		if (ItemsLocked)
		{
			Debug.Log("LOCKED");
			return;//interface is disabled
		}
		
		UpdateInput();
	}
	
	void UpdateInput()
	{
		// On Android the back button arrives as Escape and quits the application.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKey(KeyCode.Escape))
			{
				Application.Quit();
			}
		}

        foreach (var touch in Input.touches)
        {
            Debug.Log("phase" +touch.phase + " " + touch.fingerId);

            if (touch.phase == TouchPhase.Began)
            {
                UpdateTouch(touch.position);

                // Only finger 0 starts a swipe, and only its ended touch finishes one.
                if (touch.fingerId == 0)
                {
                    UpdateSwipeBegin(touch.position);
                }
            }
            else if (touch.phase == TouchPhase.Stationary)
            {
                // Stationary and moved touches both count as holding.
                UpdateHold(touch.position);
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                UpdateHold(touch.position);
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                UpdateTouchEnd(touch.position);
                if (touch.fingerId == 0)
                {
                    UpdateSwipeEnd(touch.position);
                }
            }

        }
	}
	
	void UpdateTouch(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
		
		foreach (var touchable in touchables)
		{
			// A locked touchable gets no call; it raises OnLockedItemClicked instead. Both click
			// hooks fire once per touchable handled.
			if (!touchable.Locked)
			{
				touchable.OnTouch(position);
				OnItemClicked();
			}
			else
			{
				OnLockedItemClicked();
			}
		}
	}
	
	void UpdateTouchEnd(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
		
		foreach (var touchable in touchables)
		{
			if (!touchable.Locked)
			{
				touchable.OnTouchEnd(position);
				OnItemClicked();
			}
			else
			{
				OnLockedItemClicked();
			}
		}
	}
	
	void UpdateHold(Vector3 position)
	{
		Touchable[] touchables = FindTouchable(position);
		
		foreach (var touchable in touchables)
		{
			if (!touchable.Locked)
			{
				touchable.OnHold(position);
			}
		}
	}
	
	void UpdateSwipeBegin(Vector3 position)
	{
		begSwipePosition = position;
	}
	
	void UpdateSwipeEnd(Vector3 endSwipePosition)
	{
		float end_x = endSwipePosition.x;
		float end_y = endSwipePosition.y;
			
		float beg_x = begSwipePosition.x;
		float beg_y = begSwipePosition.y;
		
		float localSwipe_x = end_x - beg_x;
		float localSwipe_y = end_y - beg_y;
		
		// Horizontal and vertical are tested separately. A diagonal past both thresholds raises
		// two events, horizontal first: a drag of (+50, -40) with thresholds of 1 raises RIGHT,
		// then DOWN.
		if (Mathf.Abs(localSwipe_x) >= swipeTreshholdX)
		{
			//right swipe
			if (localSwipe_x > 0)
			{
				if (Swipe != null)
				{
					Swipe(ESwipeDirection.RIGHT);
				}
			}
			//left swipe
			else
			{
				if (Swipe != null)
				{
					Swipe(ESwipeDirection.LEFT);
				}
			}
		}
		
		//vertical
		if (Mathf.Abs(localSwipe_y) >= swipeTreshholdY)
		{
			//up
			if (localSwipe_y > 0)
			{
				if (Swipe != null)
				{
					Swipe(ESwipeDirection.UP);
				}
			}
			//down
			else
			{
				if (Swipe != null)
				{
					Swipe(ESwipeDirection.DOWN);
				}
			}
		}
		
	}
	
	Touchable[] FindTouchable(Vector3 position)
	{
		Touchable[] returnTouchables = null;
		
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		int fullResultCount = 0;
		// The first pass counts components so the result array can be sized exactly. Hits without
		// a Touchable add nothing.
		foreach (RaycastHit hit in hits)
		{
			int foundTouchablesCount = hit.transform.GetComponents<Touchable>().Length;
			if (foundTouchablesCount > 0)
			{
				fullResultCount += foundTouchablesCount;
			}
		}
		
		returnTouchables = new Touchable[fullResultCount];
		
		int arrayOffsetHit = 0;
		int arrayOffsetTouchable = 0;
		
		for (;arrayOffsetHit < hits.Length; ++arrayOffsetHit)
		{
			if (hits[arrayOffsetHit].transform.GetComponent<Touchable>() != null)
			{
				GameObject hitObject = hits[arrayOffsetHit].transform.gameObject;
				
				var components = hitObject.GetComponents<Touchable>();
				
				foreach (var compontent in components)
				{
					returnTouchables[arrayOffsetTouchable] = compontent;
					arrayOffsetTouchable++;
				}
			}
		}

		// Results are sorted by Priority, highest first. Only the leading run equal to the top
		// value is kept: with priorities 2, 2 and 1, both priority-2 components are returned.
		returnTouchables = returnTouchables.OrderByDescending
			(a => a.Priority).ToArray();

		fullResultCount = 0;
		float maxPriority = 0f;
		// No hits give an empty array, so the callers do nothing.
		if (returnTouchables.Length > 0) maxPriority = returnTouchables[0].Priority;
		foreach (var compontent in returnTouchables)
		{
			if (compontent.Priority == maxPriority)
				fullResultCount++;
			else
				break;
		}

		Touchable[] topTouchables = new Touchable[fullResultCount];
		for (int i=0; i<fullResultCount; i++)
			topTouchables[i] = returnTouchables[i];

		return topTouchables;
	}
	
	/// <summary>
	/// Hooks for subclasses; they are empty here.
	/// </summary>
	public virtual void OnLockedItemClicked() {}
	public virtual void OnItemClicked() {}
}
