using UnityEngine;
using System.Collections.Generic;
using System;



/// <summary>
/// Turns Input.touches into at most MAX_FINGERS FingerInfo objects and rebuilds InputCounter from
/// them. Update must run once per frame, since all timers step by Time.deltaTime.
/// </summary>
public class TouchManager {

	public enum ScreenPart{
		None,
		Left,
		Right,
		Top,
		Bottom
	}
	public enum SwipeDirection{
		None,
		Left,
		Right,
		Up,
		Down,
		UpperLeft,
		UpperRight,
		BottomLeft,
		BottomRight
		
	}
	
	public static int MAX_FINGERS = 3;
	private static MouseToTouch mouse;
	private static float DoubleTapTime = 0.5f;
	/// <summary>
	/// Distance in viewport units (fractions of the screen) below which a touch counts as not
	/// moved. It is used for taps, double taps and the start of a swipe.
	/// </summary>
	private static float _comfortZone = 0.03f;
	private int fingerCounter;
	
	/// <summary>
	/// Fixed set of FingerInfo objects that is reused for every new touch, filled in the
	/// constructor.
	/// </summary>
	private FingerInfo[] fingerPool = new FingerInfo[MAX_FINGERS];
	public List<FingerInfo> Fingers;
	
	
	
	#region Class FingerInfo
	
	public class FingerInfo
	{
		public int Id;
		public GameObject touchedObject;
		public bool IsDirty = false;
		
		// Tap infos
		public TouchPhase Phase;
		public ScreenPart ScreenPartTouched;
		public SwipeDirection SwipeDirection;
		public SwipeDirection SwipeDirectionBegin;
		
		// Joystck Support
		public bool IsJoystickUsage = false;
		
		// Double Tap Information
		public bool IsDoubleTap;
		public float DoubleTapTimer;
		
		/// <summary>
		/// Stays true for DoubleTapTime seconds after a tap began. This keeps a lifted finger in
		/// Fingers so its next tap can be matched.
		/// </summary>
		public bool IsWaitingForDoubleTap{
			get{
				if (DoubleTapTimer > 0.0f){
					return true;
				}
				else{
					return false;
				}
			}
		}
		
			
		
		public Vector3 BeginTouchPosition = Vector3.zero;
		public Vector3 TouchPosition = Vector3.zero;
		public Vector3 DoubleTapPosition = Vector3.zero;
		
		// Begin zone information
		private float _beginTimer;
		/// <summary>
		/// Seconds after Began during which IsBeginZone is true and the finger adds to
		/// InputCounter.FingersAtBegin.
		/// </summary>
		private float _beginTime = 0.1f;

		public bool IsBeginZone{
			get{
				if (_beginTimer > 0.0f){
					return true;
				}
				else{
					return false;
				}
			}
		}
		
		private float xDistance;
		private float yDistance;
		
		private float flickDistance;
		private Vector3 flickVector = Vector3.zero;

		/// <summary>
		/// Only ticks the double-tap timer. Update calls this for listed fingers that got no touch
		/// this frame.
		/// </summary>
		public void UpdateFingerInfo(){
			// Update double tap
			if (DoubleTapTimer > 0.0f){
				DoubleTapTimer -= Time.deltaTime;
			}
		}
		
		/// <summary>
		/// Phase is assigned last, so during this call it still holds the previous phase.
		/// </summary>
		public void UpdateFingerInfo(TouchPhase touchPhase, Vector3 touchPosition){
			// Update timers
			UpdateFingerInfo();
			
			// Update begin zone
			if (_beginTimer > 0.0f){
				_beginTimer -= Time.deltaTime;
				if (_beginTimer <= 0.0f){
					DebugConsole.Log("Ends BeginZone: " + Id);
				}
			}
			
			// Update double tap
			IsDoubleTap = UpdateDoubleTap(touchPhase, touchPosition);
			
			// Update touchable game object
			touchedObject = UpdateTouchableObject(touchPhase, touchPosition);
				
			// Update swipe and touch position
			switch(touchPhase){
				
			// Began fixes the origin used by the swipe and screen-part checks until the next
			// Began.
			case TouchPhase.Began:
				_beginTimer = _beginTime;
				BeginTouchPosition = touchPosition;
				ScreenPartTouched = GetTouchedScreenPart(touchPosition);
				break;
				
			case TouchPhase.Moved:
				
				TouchPosition = touchPosition;
				SwipeDirection lastSwipeDirection = this.SwipeDirection;
				
				// Joystick fingers get eight directions, including diagonals; other fingers get
				// only four.
				if (IsJoystickUsage)
					this.SwipeDirection = GetSwipeDirection(TouchPosition);
				else{
					this.SwipeDirection = GetSwipeDirection(TouchPosition, true);
				}
				
				ScreenPartTouched = GetTouchedScreenPart(TouchPosition);
				
				// Start swip change on first detection of the direction
				if(lastSwipeDirection != this.SwipeDirection && lastSwipeDirection == SwipeDirection.None){
					SwipeDirectionBegin = this.SwipeDirection;
					// A swipe is no tap, so its Began waits for no double tap
					DoubleTapTimer = 0.0f;
				}else{
					SwipeDirectionBegin = SwipeDirection.None;
				}
				
				break;
			case TouchPhase.Stationary:
			
				TouchPosition = touchPosition;
				SwipeDirectionBegin = SwipeDirection.None;
				break;
			// Ended clears direction and part but leaves DoubleTapTimer running, so the finger can
			// stay listed.
			case TouchPhase.Ended:
				_beginTimer = 0.0f;
				ScreenPartTouched = ScreenPart.None;
				this.SwipeDirection = SwipeDirection.None;
				SwipeDirectionBegin = SwipeDirection.None;
				break;
			}
			
			// Update touch phase
			Phase = touchPhase;		
		}
		
		
		
		public void UpdateCollisionWithObject(){
		
		}
		
		/// <summary>
		/// Updates the double tap infos.
		/// </summary>
		/// <returns>
		/// The double tap.
		/// </returns>
		/// <param name='phase'>
		/// Phase.
		/// </param>
		/// <param name='tapPosition'>
		/// Tap position.
		/// </param>
		private bool UpdateDoubleTap(TouchPhase phase, Vector3 tapPosition){
			// A second Began within DoubleTapTime (0.5 s) and within _comfortZone of the first tap
			// is a double tap. Example: viewport (0.50,0.50) then (0.52,0.51) gives about 0.022,
			// which is below 0.03.
			bool doubleTap = false;
			
			if (phase == TouchPhase.Began){
				
				// Manage the double tap
				if (DoubleTapTimer > 0.0f){
					
					// Check if there is a double tap
					float tapDistance = GetScreenToViewPortDistance(DoubleTapPosition, tapPosition);
					
					if (tapDistance < _comfortZone){
						doubleTap = true;
					}
					
					// Any second tap, hit or miss, ends the wait. A miss then starts a new wait at
					// its own position, while a hit starts none, so a third tap begins afresh.
					DoubleTapTimer = 0.0f;
				}
				
				// Start timer to detect double tap
				if (DoubleTapTimer <= 0.0f && !doubleTap){
					DoubleTapTimer = TouchManager.DoubleTapTime;
					DoubleTapPosition = tapPosition;
				}
			}
			
			return doubleTap;
		}
		
		/// <summary>
		/// Updates the touchable object.
		/// </summary>
		/// <returns>
		/// The touchable object.
		/// </returns>
		/// <param name='phase'>
		/// Phase.
		/// </param>
		/// <param name='tapPosition'>
		/// Tap position.
		/// </param>
		private  GameObject UpdateTouchableObject(TouchPhase phase, Vector3 tapPosition){
			
			GameObject touchableObj = null;
			// Only colliders on layer 14 within 10 world units of Camera.main are hit. This runs
			// in every phase, Ended included, and gives null on no hit.
			int layerMask = 1 << 14;
			Ray ray = Camera.main.ScreenPointToRay(tapPosition);
			
			RaycastHit hit;
			
			// Check collision
			bool result = Physics.Raycast(ray, out hit, 10.0f, layerMask);
			
		
			
			if (result){
				touchableObj = hit.collider.gameObject;
			}
			
			return touchableObj;
		}
		

		
		/// <summary>
		/// Gives Left or Right only while the finger is within _comfortZone of where it began, and
		/// None once it has moved farther. An x of exactly 0.5 counts as Left.
		/// </summary>
		public ScreenPart GetTouchedScreenPart(Vector2 touchPosition){
			
			Vector3 beginViewPort = Camera.main.ScreenToViewportPoint(BeginTouchPosition);
			Vector3 endViewPort = Camera.main.ScreenToViewportPoint(touchPosition);
			
			flickDistance = (endViewPort - beginViewPort).magnitude;
			// Check the distance
			if (flickDistance < _comfortZone){
				// Check the part of the screen his the point
				if (endViewPort.x > 0.5f){
					return ScreenPart.Right;
				}
				else{
					return ScreenPart.Left;
				}
			}
			
			return ScreenPart.None;
		}
		
		
		/// <summary>
		/// Gets the swipe direction of the current finger with one axis of movement.
		/// </summary>
		/// <returns>
		/// The swipe direction.
		/// </returns>
		/// <param name='touchPosition'>
		/// Touch position.
		/// </param>
		public SwipeDirection GetSwipeDirection(Vector2 touchPosition, bool TwoAxis){
			
			// Viewport is taken from the Screen size directly, not from the camera.
			Vector3 beginViewPort = Vector3.zero;
			beginViewPort.x = BeginTouchPosition.x/Screen.width;
			beginViewPort.y = BeginTouchPosition.y/Screen.height;
			
			Vector3 endViewPort = Vector3.zero;
			endViewPort.x = touchPosition.x/Screen.width;
			endViewPort.y = touchPosition.y/Screen.height;
			
			float screenSpectRatio = (float)Screen.width/Screen.height;
			
			flickVector = endViewPort - beginViewPort;
			flickDistance = flickVector.magnitude;
			
			// Check the distance
			if (flickDistance > _comfortZone){
				// Check right left swipe
				xDistance = Mathf.Abs(endViewPort.x-beginViewPort.x);
				yDistance = Mathf.Abs(endViewPort.y-beginViewPort.y);
				
				
				// Scaling x by width/height compares pixel distances. Example at 1920x1080: dx
				// 0.10 becomes 0.178, which beats dy 0.15, so the swipe is horizontal. Ties go
				// vertical.
				if (xDistance*screenSpectRatio > yDistance){
					if (endViewPort.x > beginViewPort.x){
						return SwipeDirection.Right;
					}
					else{
						return SwipeDirection.Left;
					}
				}
				else{
					if (endViewPort.y > beginViewPort.y){
						return SwipeDirection.Up;
					}
					else{
						return SwipeDirection.Down;
					}
				}
			}
			
			return SwipeDirection.None;
		}
		
		/// <summary>
		/// Gets the swipe direction.
		/// </summary>
		/// <returns>
		/// The swipe direction.
		/// </returns>
		/// <param name='touchPosition'>
		/// Touch position.
		/// </param>
		public SwipeDirection GetSwipeDirection(Vector2 touchPosition){
			
			Vector3 beginViewPort = Camera.main.ScreenToViewportPoint(BeginTouchPosition);
			Vector3 endViewPort = Camera.main.ScreenToViewportPoint(touchPosition);
			
			Vector3 normalizedSwipe = endViewPort - beginViewPort;
			flickDistance = normalizedSwipe.magnitude;
			// After this, normalizedSwipe has unit length; the distance was read before it.
			normalizedSwipe.Normalize();
			
			// Check the distance
			// special condition for JoyStick usage
			if (flickDistance > _comfortZone || IsJoystickUsage){
				// Check right left swipe
				xDistance = Mathf.Abs(endViewPort.x-beginViewPort.x);
				yDistance = Mathf.Abs(endViewPort.y-beginViewPort.y);
				
				// A move with no x change takes the left branch.
				if (endViewPort.x > beginViewPort.x){
					// Double assert joystcik end position
					if((IsJoystickUsage && flickDistance > _comfortZone) || IsJoystickUsage == false){
						// Right.
						if (Mathf.Abs(Mathf.Abs(normalizedSwipe.x) - Mathf.Abs(normalizedSwipe.y)) < 0.6f){
							// special diagonal direction
							if (endViewPort.y > beginViewPort.y){
								return SwipeDirection.UpperRight;
							}
							else{
								// Diagonal
								return SwipeDirection.BottomRight;
							}
						}
						else{
							// Outside the diagonal band the larger axis wins.
							if (xDistance > yDistance){
								return SwipeDirection.Right;
							}
							else{
								if (endViewPort.y > beginViewPort.y){
									return SwipeDirection.Up;
								}
								else{
									return SwipeDirection.Down;
								}
							}
						}
					}
					else{
						// A joystick inside the comfort zone reports Right or Left from the sign
						// of x alone.
						return SwipeDirection.Right;
					}
				}
				else{
					// Double assert joystick end position
					if((IsJoystickUsage && flickDistance > _comfortZone) || IsJoystickUsage == false){
						// Left.
						if (Mathf.Abs(Mathf.Abs(normalizedSwipe.x) - Mathf.Abs(normalizedSwipe.y)) < 0.6f){
							// special diagonal direction
							if (endViewPort.y > beginViewPort.y){
								// Diagonal
								return SwipeDirection.UpperLeft;
							}
							else{
								return SwipeDirection.BottomLeft;
							}
						}
						else{
							if (xDistance > yDistance){
								return SwipeDirection.Left;
							}
							else{
								if (endViewPort.y > beginViewPort.y){
									return SwipeDirection.Up;
								}
								else{
									return SwipeDirection.Down;
								}
							}
						}
					}
					else{
						return SwipeDirection.Left;
					}
				}
			}
			
			return SwipeDirection.None;
		}
		
      		/// <summary>
      		/// Id, Phase, TouchPosition, touchedObject and IsJoystickUsage are kept.
      		/// </summary>
      		public void CleanInfo(){
			IsDirty = false; 
			BeginTouchPosition = Vector3.zero;
			DoubleTapPosition = Vector3.zero;
			ScreenPartTouched = ScreenPart.None;
			SwipeDirection = SwipeDirection.None;
			SwipeDirectionBegin = SwipeDirection.None;
			IsDoubleTap = false;
			DoubleTapTimer = 0.0f;
			_beginTimer = 0.0f;
			
		}
		
		/// <summary>
		/// Resets the finger id and clean up the properties of the instance.
		/// </summary>
		/// <param name='fingerId'>
		/// Finger identifier.
		/// </param>
		public void ResetFinger(int fingerId){
			Id = fingerId;
			CleanInfo();
		}
	}
	
	
	#endregion
	
	#region InputCounter
	
	/// <summary>
	/// This class handles global counter of input from the touch manager
	/// </summary>
	
	public static class InputCounter{
		
		public static int ScreenLeftPartTouched = 0;
		public static int ScreenRightPartTouched;
		
		public static int FingersAtBegin;
		
		public static int SwipeUp;
		public static int SwipeDown;
		public static int SwipeLeft;
		public static int SwipeRIght;
		
		public static ScreenPart LastFingerTouched;
		public static SwipeDirection LastFingerSwipe;
		
		public static ScreenPart FirstFingerTouched;
		public static SwipeDirection FirstFingerSwipe;
		
		// special inputs
		public static bool IsDoubleTap;

		
		public static void CleanCounter(){
			ScreenLeftPartTouched = 0;
			ScreenRightPartTouched = 0;
			FingersAtBegin = 0;
			
			SwipeUp = 0;
			SwipeDown = 0;
			SwipeLeft = 0;
			SwipeRIght = 0;
			
			LastFingerTouched = ScreenPart.None;
			LastFingerSwipe = SwipeDirection.None;
			
			FirstFingerTouched = ScreenPart.None;
			FirstFingerSwipe = SwipeDirection.None;
			
			IsDoubleTap = false;
		}
		
		public static void UpdateCounter(ScreenPart partTouched, bool doubleTap, bool beginning){
			if (partTouched == ScreenPart.Left){
				ScreenLeftPartTouched += 1;
			}
			if (partTouched == ScreenPart.Right){
				ScreenRightPartTouched += 1;
			}
			
			// IsDoubleTap follows the last finger whose part is not None; fingers with None leave
			// it as it is.
			if (partTouched != ScreenPart.None){
				LastFingerTouched = partTouched;
				IsDoubleTap = doubleTap;
			}
			
			// Becomes the part of the first finger in list order that is not None.
			if (FirstFingerTouched == ScreenPart.None){
				FirstFingerTouched = partTouched;
			}
			
			if (beginning){
				FingersAtBegin += 1;
			}
		}
		
		public static void UpdateCounter(SwipeDirection direction){
		
			if (direction == SwipeDirection.Left){
				SwipeLeft += 1;
			}
			if (direction == SwipeDirection.Right){
				SwipeRIght += 1;
			}
			
			if (direction == SwipeDirection.Up){
				SwipeUp += 1;
			}
			if (direction == SwipeDirection.Down){
				SwipeDown += 1;
			}
		
			if (direction != SwipeDirection.None){
				LastFingerSwipe = direction;
			}
			
			// Becomes the direction of the first finger in list order that is not None.
			if (FirstFingerSwipe == SwipeDirection.None){
				FirstFingerSwipe = direction;
			}
			
		}
		
	}
	
	#endregion
	
	public TouchManager()	{
		
		// mouse is static, so each new TouchManager replaces it.
		mouse = new MouseToTouch();
		
		Fingers = new List<FingerInfo>();
		
		// Initialize fingers
		for (int i = 0; i < MAX_FINGERS; i++){
			fingerPool[i] = new FingerInfo();
		}
		
	}
	
	
	public static bool TouchEnabled = true;

	/// <summary>
	/// Order matters: clear IsDirty, mark and update the reported fingers, remove the rest, then
	/// rebuild the counters.
	/// </summary>
	public void Update(){
		_touchCount = Input.touchCount;
		
		// Disable all fingers
		foreach (FingerInfo finger in Fingers){
			finger.IsDirty = false;
		}
		
		if (_touchCount > 0){
			
			// Touches beyond MAX_FINGERS are ignored this frame.
			if (_touchCount > MAX_FINGERS){
				_touchCount = MAX_FINGERS;
			}
			
			for (int i = 0; i < _touchCount; i++){
				
				Touch touch = Input.touches[i];
				Vector2 touchPosition = touch.position;
				TouchPhase touchPhase = touch.phase;
				int fingerId = touch.fingerId;
				
				bool isNewFinger = true;
				
				// Enable finger in the list
				foreach(FingerInfo finger in Fingers){
					// Update finger
					if (fingerId == finger.Id){
						finger.IsDirty = true;
						finger.UpdateFingerInfo(touchPhase, touchPosition);
						
						isNewFinger = false;
					}
				}
				
				// Add new finger, while a pool slot is free
				if (isNewFinger && Fingers.Count < MAX_FINGERS){
					
					// Pool slots are handed out round-robin: 0, 1, 2, 0, ..., skipping those still listed
					while (Fingers.Contains(fingerPool[fingerCounter])){
						fingerCounter = (fingerCounter + 1)%MAX_FINGERS;
					}
					FingerInfo finger = fingerPool[fingerCounter];
					
					finger.Id = fingerId;
					finger.IsDirty = true;
					
					Fingers.Add(finger);
					finger.UpdateFingerInfo(touchPhase, touchPosition);
					
					fingerCounter += 1;
					fingerCounter = fingerCounter%MAX_FINGERS;
				}
			}
		}
		
		// Remove the untouched fingers
		Fingers.RemoveAll(NotDirtyFinger);
		
		// Fingers Counter
		InputCounter.CleanCounter();
		
		foreach(FingerInfo finger in Fingers){
			
			// Force a update if necessary (the wait double tap coud be updated without testing)
			if (!finger.IsDirty && finger.IsWaitingForDoubleTap){
				finger.UpdateFingerInfo();
			}
			
			InputCounter.UpdateCounter(finger.SwipeDirection);
			InputCounter.UpdateCounter(finger.ScreenPartTouched, finger.IsDoubleTap, finger.IsBeginZone);
		}
	}
	
	/// <summary>
	/// Determines whether the finger is not being touch anymore
	/// </summary>
	/// <returns>
	/// <c>true</c> if the finger is not touched; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='finger'>
	/// The finger
	/// </param>
	private static bool NotDirtyFinger(FingerInfo finger){
		// Aproach supporting the touchable flow (touch, hold and touchEnd)
		if (!finger.IsDirty && !finger.IsWaitingForDoubleTap){
			
			// Clean up before remove
			finger.CleanInfo();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Distance in viewport units. Example: a horizontal move across half the screen gives 0.5.
	/// </summary>
	private static float GetScreenToViewPortDistance(Vector3 position1, Vector3 position2){
		Vector3 viewPort1 = Camera.main.ScreenToViewportPoint(position1);
		Vector3 viewPort2 = Camera.main.ScreenToViewportPoint(position2);
		
		Vector3 distance = viewPort1 - viewPort2;
		
		return distance.magnitude;
	}
	
	private int _touchCount;
}
