/*
 * An obstacle that may or may not appear; when it does, it slides toward EndPoint timed to arrive
 * together with the player. StartMethod rolls the spawn chance and computes the obstacle's travel
 * time. FixedUpdate waits until the player's time to EndPoint drops below that travel time, then
 * each step rescales the obstacle's speed from the ratio of remaining distances. A hit schedules
 * Reset after resetTime. After the object is disabled, Reset runs on the next FixedUpdate.
 */
using UnityEngine;

public class MovingObstacle : MonoBehaviour
{
	private Vector3 StartPoint = Vector3.zero;
	[SerializeField]
	private Transform _object;
	public float speed = 10;
	[SerializeField]
	private Transform EndPoint;
	private SmoothFollow _camera;
	private float endPointDistance;
	private float objectVelocity;
	private float objectTimeToGoal;
	private Vector3 initialPosition;

	public bool IsEnabled;
	public bool IsFinish;
	public bool IsHit;
	private bool IsAwake;

	public double spawnProbability = 0.5;
	public float resetTime = 3f;

	public Animation charAnimation;
	private float playerToEndPointDistance;
	private float playerTimeToGoal;
	private float playerStartSpeed;
	private bool IsInit = true;

	public string animationName = "idle";
	public float normalizedSpeed = 0.5f;
	void Awake ()
	{
		if (charAnimation != null) {
			charAnimation [animationName].normalizedSpeed = normalizedSpeed;
		}
	}
	// Use this for initialization
	void Start ()
	{
		StartMethod ();
		initialPosition = _object.localPosition;
	}

	void StartMethod ()
	{
		double prob = WorldManager.Random.NextDouble ();
		// Spawn roll: with spawnProbability 0.5, a draw of 0.4 shows the obstacle and a draw of
		// 0.7 hides it.
		IsAwake = prob <= spawnProbability;
		if (IsAwake) {

			_object.gameObject.SetActive (true);
			StartPoint = _object.localPosition;
			_camera = Camera.main.GetComponent<SmoothFollow> ();
			endPointDistance = (StartPoint - EndPoint.localPosition).magnitude;
			objectVelocity = speed;
			// Travel time at base speed: 20 units at speed 10 gives 2 seconds.
			objectTimeToGoal = endPointDistance / objectVelocity;
			objectTimeToGoal = Mathf.Abs (objectTimeToGoal);

			foreach (var c in gameObject.GetComponentsInChildren<Collider>()) {
				c.enabled = true;
			}
			//animation
			if (charAnimation != null) {
				// A random start time keeps the animation out of step between obstacles.
				charAnimation [animationName].time = (float)(WorldManager.Random.NextDouble ()) * charAnimation [animationName].length;
			}
		} else {
			_object.gameObject.SetActive (false);
		}
	}

	void FixedUpdate ()
	{
		// OnDisable clears IsInit, so the first FixedUpdate after re-enabling restores the
		// position and rerolls the spawn.
		if (!IsInit) {
			Reset ();
		}
		if (!IsEnabled) {
			if (IsAwake) {
				playerToEndPointDistance = (EndPoint.position - PlayerMove.Instance.movableTargetOnSpline).magnitude;
				if (PlayerMove.Instance.speed > 0f) {
					playerTimeToGoal = playerToEndPointDistance / PlayerMove.Instance.speed;
				} else {
					// A stopped player never reaches the goal, so the obstacle keeps waiting.
					playerTimeToGoal = float.MaxValue;
				}
				// Movement starts once the player would reach EndPoint sooner than the obstacle
				// could at its base speed.
				if (playerTimeToGoal < objectTimeToGoal) {
					playerStartSpeed = PlayerMove.Instance.speed;
					IsEnabled = true;
				}
			}
		} else {
			if (!IsFinish) {
				if (IsAwake) {
					if (IsHit) {
						IsFinish = true;
						Invoke ("Reset", resetTime);
						return;
					}
					if (PlayerMove.Instance.speed > playerStartSpeed) {
						objectVelocity += PlayerMove.Instance.speed - playerStartSpeed;
						playerStartSpeed = PlayerMove.Instance.speed;
					}
					playerToEndPointDistance = (EndPoint.position - PlayerMove.Instance.movableTargetOnSpline).magnitude;
					if (PlayerMove.Instance.speed > 0f) {
						playerTimeToGoal = playerToEndPointDistance / PlayerMove.Instance.speed;
					} else {
						playerTimeToGoal = float.MaxValue;
					}
		
					// The obstacle's remaining distance is measured along local z only.
					endPointDistance = EndPoint.localPosition.z - _object.localPosition.z;
					objectTimeToGoal = endPointDistance / objectVelocity;
					if (PlayerMove.Instance.speed > 0f) {
						// Velocity is set so both arrive together. An obstacle distance of 4 and a
						// player 20 away at speed 10 give 2 units per second, matching the
						// player's 2 seconds.
						objectVelocity = endPointDistance * PlayerMove.Instance.speed / playerToEndPointDistance;
					}
					_object.position += (EndPoint.position - _object.position).normalized * objectVelocity * Time.deltaTime;

					// Coming within 0.1 of EndPoint along z counts as arrived, and movement stops.
					if (_object.localPosition.z >= EndPoint.localPosition.z - 0.1f) {
						IsFinish = true;
					}
				}
			}
		}
	}

	void OnDisable ()
	{
		IsInit = false;
		IsAwake = false;
		foreach (var c in gameObject.GetComponentsInChildren<Collider>()) {
			c.enabled = false;
		}
	}

	void Reset ()
	{
		IsFinish = false;
		IsEnabled = false;
		_object.localPosition = initialPosition;
		StartMethod ();
		IsInit = true;
	}
}
