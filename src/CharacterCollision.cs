/*
 * Turns what the player touches into public flags and events that other code reads. Named trigger
 * volumes select the effect: off-track gates, danger zone levels, spline blocking, cross and exit
 * events, a camera speed boost, coins, the bonus level and power-ups. Hits on the character's
 * separate part colliders arrive through OnPartCollisionEnter and OnPartCollisionStay, which set
 * directional flags that stay set until CleanCollisions runs. Repeated pickups are filtered by
 * comparing each trigger's position with the position of the last one handled.
 */
using UnityEngine;



public class CharacterCollision : SingletonBehaviour<CharacterCollision>
{
	public float timeleft;
	public bool IsCollision;
	public bool IsSideCollision;
	public bool SideCollisionEnabled;
	public bool IsCollisionOnRight;
	public bool IsCollisionOnLeft;
	public bool IsCollisionOnFrontRight;
	public bool IsCollisionOnFrontLeft;
	public bool IsFrontCollision;
	public bool IsSurfaceCollision;
	public bool IsBufforCollision;
	public bool IsManHoleCollision;

	private GameObject anim;
	private Quaternion rotation;
	private GameObject Player;
	
	public bool IsOnElementSurface;
	public bool IsOffTrack;
	public int DangerZoneLevel;
	public bool RightTurn;
	public bool IsSplineBlocked;
	
	/// <summary>
	/// Raised on entering a trigger named CrossTrigger or ExitTrigger, and on leaving ExitTrigger.
	/// </summary>
	public event TriggerEventHandler CrossEnterEvent;
	public event TriggerEventHandler ExitTrigerEnterEvent;
	public event TriggerEventHandler ExitTrigerExitEvent;
	
	public ContactPoint[] points;
	//Inactive Collision time after character hit
	public float invTime = 0.01f;
	public bool IsCollisionEnabled = true;
	private Vector3 _lastHitItemPosition = Vector3.zero;
	private Vector3 lastOfTrackPosition = Vector3.zero;
	public delegate void TriggerEventHandler();

	// Use this for initialization
	void Start()
	{
		Player = PlayerMove.Instance.gameObject;
		rotation = Player.transform.localRotation;
	}
	
	// Update is called once per frame
	void Update()
	{
	}	
	void FixedUpdate()
	{
		}
	/// <summary>
	/// Clears only the contact flags. IsSideCollision, IsOffTrack, IsSplineBlocked and
	/// DangerZoneLevel keep their values.
	/// </summary>
	public void CleanCollisions ()
		{
		this.IsCollision = false;
		   
		this.IsSurfaceCollision = false;
		this.IsManHoleCollision = false;
	    IsCollisionOnLeft = false;
		IsCollisionOnRight = false;
		IsCollisionOnFrontLeft = false;
		IsCollisionOnFrontRight = false;
		IsFrontCollision = false;
		IsBufforCollision = false;
	}

	void OnTriggerEnter (Collider other)
	{
		// Both gate names share lastOfTrackPosition, so the same gate counts only once in a row.
		// The two gates differ only in RightTurn, and each also resets DangerZoneLevel to 0.
		if(other.name == "GameTrigger" && lastOfTrackPosition != other.transform.position)
		{
			IsOffTrack = true;
			DangerZoneLevel = 0;
			RightTurn = false;
			lastOfTrackPosition = other.transform.position;
		}
		
		if(other.name == "GameTrigger2" && lastOfTrackPosition != other.transform.position)
		{
			IsOffTrack = true;
			DangerZoneLevel = 0;
			RightTurn = true;
			lastOfTrackPosition = other.transform.position;
		}

		if(other.name == "CrossTrigger")
		{
			CrossEnterEvent();
		}
		
		
		if(other.name == "ExitTrigger")
		{
			ExitTrigerEnterEvent();
		}
	
		if(other.name == "SplineBlocker")
		{
			IsSplineBlocked = true;
		}
		
		if(other.name == "DangerZone1")
		{
			DangerZoneLevel = 1;
		}
		if(other.name == "DangerZone2")
		{
			DangerZoneLevel = 2;
		}
		if(other.name == "DangerZone3")
		{
			DangerZoneLevel = 3;
		}
		
		if(other.name == "BoostTrigger")
		{
			// Raises the SpeedLevel of the SmoothFollow component on the main camera by one per
			// boost trigger entered.
			Camera.main.GetComponent<SmoothFollow>().SpeedLevel ++;
		}

//Only for new item
		if(_lastHitItemPosition != other.transform.position)
		{
			if(other.name == "Item(Clone)")
			{
				Hud.AddCoin();

					ScoreScript.Instance.OnAchivment(Achievement.EAchivmentType.Coins,true,1);
					Audio.Instance.PlayCoin();
			}
					
			if(other.name == "BonusLevel")
			{
				Debug.Log("BONUS LEVEL!!");
				GameManager.Instance.OnBonusLevelEnter();
				ScoreScript.Instance.OnAchivment(Achievement.EAchivmentType.BonusLevel,true,1);
				
			}
			   if(other.name == "DoublePointsPowerUp")
			   	{
					ScoreScript.Instance.OnAchivment(Achievement.EAchivmentType.Powerup,true,1);
					CharacterManager.Instance.AddPowerUp(CollectableManager.PowerUpType.DoublePoints);
			   		Audio.Instance.PowerUpSound.Play();
			   	}
			   if(other.name == "CollectAllPowerUp")
			   	{
					CharacterManager.Instance.AddPowerUp(CollectableManager.PowerUpType.Magnet);
			   	}
			   	if (other.name == "Life") {
				ScoreScript.Instance.OnAchivment(Achievement.EAchivmentType.Powerup,true,1);
					// Spawns the collectable's prefab at the item's position and rotation with its
					// collider turned off, then passes the spawned transform to UpdateLife.
					GameObject effect  = Instantiate (other.GetComponent<Collectable>().prefab as GameObject, other.transform.position, other.transform.rotation) as GameObject;
					effect.collider.enabled = false;
					CharacterManager.Instance.UpdateLife (false, effect.transform);
					Audio.Instance.PowerUpSound.Play();
				}
			_lastHitItemPosition = other.transform.position;
			// The bullets trigger sets the front flag and both front-side flags at once.
			if(other.name == "bullets")
				{
					IsFrontCollision = true;
					IsCollisionOnFrontLeft = true;
					IsCollisionOnFrontRight = true;
				}
			
				if(other.name == "AnimationTrigger")
				{
				}       
					}
		}
		void OnTriggerExit(Collider other)
		{
		
		if(other.name == "SplineBlocker")
		{
			IsSplineBlocked = false;
		}	
			if(other.name == "AnimationTrigger")
			{
			}
		if(other.name == "ExitTrigger")
		{
			ExitTrigerExitEvent();
		}
		
	}
	void OnCollisionEnter (Collision collision)
	{
	}
	void OnCollisionStay (Collision collision)
	{
	   Debug.Log(collision.gameObject.name);
	    // Keeps only the contact points from the latest collision-stay callback.
	    points = collision.contacts;
	}
	
	public void OnPartCollisionEnter (string partName, Collider collider)
	{
		if(partName =="SurfaceCollider")
		{
			
		}
		SetCollisions(partName, collider);
	}
	
	public void OnPartCollisionStay (string partName, Collider collider)
	{	
		SetCollisions(partName, collider);
	}
	
	
	/// <summary>
	/// Obstacles are ignored while canDestroyObstacles is set, and nothing is recorded while
	/// IsCollisionEnabled is false. Each known part name sets its own flag. Flags are only ever set
	/// here, never cleared. A front hit on a collider named ManHole also sets IsManHoleCollision.
	/// </summary>
	void SetCollisions (string partName, Collider collider)
	{
		if (CharacterManager.Instance.canDestroyObstacles && collider.tag == "obstacle")
		{
			return;
		}
		
		if (!IsCollisionEnabled)
		{
			return;
		}

		if (partName == "LeftCollider") {
			IsCollisionOnLeft = true;
		}
		if (partName == "RightCollider") {
			IsCollisionOnRight = true;
		}
		if (partName == "FrontLeftCollider") {
			IsCollisionOnFrontLeft = true;
		}
		if (partName == "FrontRightCollider") {
			IsCollisionOnFrontRight = true;
		}
		if(collider.name =="Item(Clone)")
		{
		}
		
		if (partName == "BufforCollider") {
			IsBufforCollision = true;
		}
	
		if (partName == "SurfaceCollider") {
			IsSurfaceCollision = true;
		}
	
		if (partName == "FrontCollider") {
			
			IsFrontCollision = true;
			
			if(collider.name == "ManHole"){
				IsManHoleCollision = true;
			}

		}
		
	}
}
