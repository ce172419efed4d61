using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
//! Main control of the Player character
/*!
 * Controls character state and everything connected to it.
 * Player movement and control data.
 * Player geometry data, jump and movement states, and everything connected to presence of Player on the map.
 */
public class PlayerMove : SingletonBehaviour<PlayerMove> {
    /// <summary>
    /// Forward speed of the player.
    /// </summary>
    public static float PlayerSpeed;
    /// <summary>
    /// Distance the player moved forward in the last physics step.
    /// </summary>
    public static float PlayerDx = 0;
    /// <summary>
    /// Kinds of input that can wait in NextAction; only one is held at a time, so a later queued
    /// input replaces an earlier one.
    /// </summary>
    private enum Action{MoveLeft, MoveRight, Jump, Roll, None};
    /// <summary>
    /// Pending input. UpdateChangeSpline replays it when no lane change is running, OnJumpEnd
    /// replays a queued Jump, and OnRollEnd a queued Roll. Update clears it whenever controls are
    /// not processed, so input never piles up while dead or resetting.
    /// </summary>
    private Action NextAction = Action.None;
    /// <summary>
    /// The values -1 and 1 are used as signed multipliers: they set the sign of the model tilt in
    /// UpdateChangeSpline and the direction of the fractional offset on virtual lanes.
    /// </summary>
    private enum splineChangeDirection{left=-1, right=1};
    /// <summary>
    /// Settings of time for overlapped states.
    /// </summary>
    /// <seealso cref="MovementTimers"/>
    public MovementTimers Timers;
    /// <summary>
    /// Current segment of the map the player is on.
    /// </summary>
    public GameObject CurrentSegment;
    /// <summary>
    /// Particle system played when the player respawns or is revived.
    /// </summary>
    public ParticleSystem ImmportalParticles;
    /// <summary>
    /// Reference to Player box collider.
    /// </summary>
    public CharacterCollision collisions;
    /// <summary>
    /// The box containing the 3D model of the player.
    /// </summary>
    public Transform CharacterModelBox;
    /// <summary>
    /// The box containing the player.
    /// </summary>
    public Transform CharacterPosition;
    /// <summary>
    /// Shadow of the player projected on the ground.
    /// </summary>
    public Transform PlaneShadow;
    /// <summary>
    /// Scale of shadow of the player.
    /// </summary>
    public Vector3 PlaneShadowScale;
    public bool sinusEnabled = true;
    /// <summary>
    /// ID of virtual spline generated for movement when player is outside of the path.
    /// </summary>
    public int virtualReferenceSpline = 1;
    /// <summary>
    /// Position of the player on the virtual spline.
    /// </summary>
    public int virtualSplineNum = -1;
    /// <summary>
    /// Whether the player respawns instead of returning to the menu after the UFO sequence.
    /// </summary>
    public bool Debug_Restart;
    private Transform RayPosition;
    /// <summary>
    /// Only the local height of this child is read, in CheckVertical, where it scales the downward
    /// ray direction.
    /// </summary>
    private Transform FrontRayPosition;
    private Transform BackRayPosition;
    /// <summary>
    /// Current ID of the path the Player is traveling on.
    /// </summary>
    public int currentSpline;
    /// <summary>
    /// Target lane of the running lane change. It becomes currentSpline when the move commits in
    /// UpdateChangeSpline, or at once when GoLeft or GoRight pick a lane for track correction.
    /// </summary>
    private int nextSpline;
    private ImportSpline currSegmentSpline;
    /// <summary>
    /// Side distance between neighbouring virtual lanes.
    /// </summary>
    public float splineDistance = 0.6561641f;
    /// <summary>
    /// Symmetric table read through getup with an index counted from its middle entry.
    /// </summary>
    public float[] up = {0.3f, 0.08f, 0f,0.08f,0.3f};
    /// <summary>
    /// Distance of camera shaking after player's death.
    /// </summary>
    public float DeadthCameraShakeDistance = 0.6f;
    /// <summary>
    /// Distance of camera shaking after player's damage taken.
    /// </summary>
    public float DamageCameraShakeDistance = 0.2f;
    /// <summary>
    /// Difficulty-based speed, restored as the target speed when the Reset coroutine respawns the
    /// player.
    /// </summary>
    private float _defaultSpeed;
    /// <summary>
    /// Initial linear speed of the player character.
    /// </summary>
    public float[] initSpeed = {3.4f, 4};
    /// <summary>
    /// Current linear speed of the player character.
    /// </summary>
    public float speed = 10.0f;
    private float speedBeforeDeath;
    /// <summary>
    /// Set by StartRun and cleared in Update once the character is grounded; while set, Controls is
    /// not called and queued input is dropped.
    /// </summary>
    public bool IsReseting;
    /// <summary>
    /// Whether the player survives the next fatal hit.
    /// </summary>
    public bool IsImmortal;
    /// <summary>
    /// Whether the player's character is flying with jetpack.
    /// </summary>
    public bool isJetPack;
    /// <summary>
    /// Duration of the lane change.
    /// </summary>
    public float changingSplineTime = 0.25f;
    /// <summary>
    /// How much time is left till the end of lane change.
    /// </summary>
    private float changingSplineTimeLeft = 0;
    /// <summary>
    /// Countdown for moving between flying levels on bonus levels. Jump and Down restart it at
    /// changingSplineTime, and UpdateFly turns it into an interpolation ratio.
    /// </summary>
    private float changingVerticalSplpineTimeLeft = 0;
    /// <summary>
    /// How long will the jump last.
    /// </summary>
    public float jumpTime = 0.4f;
    /// <summary>
    /// Is the character rolling.
    /// </summary>
    public bool isRolling;
    /// <summary>
    /// Is the character jumping.
    /// </summary>
    public bool isJumping;
    /// <summary>
    /// Does the lane change include a hop.
    /// </summary>
    private bool isSideJumpVertical;
    /// <summary>
    /// The strength of lane change jump.
    /// </summary>
    public float jumpAmplitude = 1f;
    /// <summary>
    /// The ID of the path geometry chosen by player.
    /// </summary>
    public int selectedGeometry;
    /// <summary>
    /// Is the player in the middle of a path change.
    /// </summary>
    private bool splineSwap;
    /// <summary>
    /// Direction of the running or most recent lane change. UpdateBlock reads it to decide which
    /// side's contacts are fatal, and it keeps its value after the move ends.
    /// </summary>
    private splineChangeDirection changing;
    /// <summary>
    /// Reference to the number of path where the camera should look to. 
    /// </summary>
    public int CameraLookAtSpline;
    /// <summary>
    /// Gravity multiplier applied when rolling in the middle of a jump.
    /// </summary>
    public float JumpToRollPower = 6;
    /// <summary>
    /// Whether the player input is handled.
    /// </summary>
    public bool ControllEnabled = true;
    /// <summary>
    /// WorldManager cached in Start. Its currentNode is the node every spline lookup starts from,
    /// and GetCurrentData advances it when pos runs past the node.
    /// </summary>
    private WorldManager manager;
    public bool isHit;
    /// <summary>
    /// Result of the ground raycast in CheckVertical; RayInfo2 keeps that hit, which also places
    /// and scales the shadow in FixedUpdate.
    /// </summary>
    private bool isHit2;
    private bool isHit3;
    /// <summary>
    /// Reference to structure containing information about distance to generated collision point.
    /// </summary>
    RaycastHit RayInfo;
    /// <summary>
    /// Reference to structure containing information about distance to generated collision point.
    /// </summary>
    RaycastHit RayInfo2;
    /// <summary>
    /// Reference to structure containing information about distance to generated collision point.
    /// </summary>
    RaycastHit RayInfo3;
    /// <summary>
    /// Time left to hang at the top of the jump.
    /// </summary>
    float jumpWaitTimer;
    /// <summary>
    /// Time to hang at the top of the jump.
    /// </summary>
    float jumpWaitTime = 0.1f;
    /// <summary>
    /// Target position of the player including the vertical offset.
    /// </summary>
    Vector3 positionOnNode = Vector3.zero;
    /// <summary>
    /// Position of the player on its lane, including the side movement.
    /// </summary>
    Vector3 sideMoveVector = Vector3.zero;
    Vector3 HitPoint = Vector3.zero;
    Vector3 HitPointDeath = Vector3.zero;
    /// <summary>
    /// Position of node the player will be with the next "frame"
    /// </summary>
    Vector3 nextPositionOnNode = Vector3.zero;
    /// <summary>
    /// Position of player on the path component vectors.
    /// </summary>
    Vector3 positionOnSpline = Vector3.zero;
    /// <summary>
    /// Position of player on the path.
    /// </summary>
    public Vector3 worldPositionOnSpline = Vector3.zero;
    /// <summary>
    /// Position on the path behind the player.
    /// </summary>
    public Vector3 movableTargetOnSpline = Vector3.zero;
    /// <summary>
    /// Distance between movable target and the player.
    /// </summary>
    public float movableTargetOffset = 2;
    /// <summary>
    /// Reference to the list of hitboxes, used for debugging.
    /// </summary>
    List<Vector3> DebugNonHit = new List<Vector3>();
    /// <summary>
    /// Object holding the player triggers.
    /// </summary>
    public GameObject Triggers;
    private GameObject character;
    /// <summary>
    /// Animation component on the same object; Awake subscribes OnRollEnd to its roll-end event.
    /// </summary>
    public MecanimController _animation;
    /// <summary>
    /// Whether the player is being moved back onto the track.
    /// </summary>
    public bool TrackCorrectionEnabled;
    /// <summary>
    /// Vertical velocity used by UpdateJump, positive upward. Jump sets it to jumpForce times the
    /// multiplier, and the negative gravityDamping pulls it down each step. CheckVertical zeroes it
    /// when a fall starts.
    /// </summary>
    public float verticalForce;
    public float jetPackTimer;
    /// <summary>
    /// Allows one jetpack boost per airborne jump; OnJumpEnd, Down and StartFly clear it.
    /// </summary>
    private bool jetPackUsed;
    /// <summary>
    /// Current flying level on bonus levels. UpdateFly moves between _height and _height plus or
    /// minus one, and commits the new level when the move is within 0.01 of it.
    /// </summary>
    private float _height;
    /// <summary>
    /// Offset above the lane point along the track's up axis, produced by UpdateJump or UpdateFly
    /// and raised by ground correction in FixedUpdate.
    /// </summary>
    private float verticalPosition;
    /// <summary>
    /// Total distance run. Each time its integer part changes, one point is added in FixedUpdate.
    /// </summary>
    private float distanceToCast;
    /// <summary>
    /// Set once a lane change has been turned around after a side hit, so the reversal is set up
    /// only once per move; cleared when the move ends.
    /// </summary>
    private bool isChangeLineCollision;
    /// <summary>
    /// Recomputed by UpdateBlock every step; tells UpdateChangeSpline to reverse the running lane
    /// change.
    /// </summary>
    private bool isSideHit;
    private ParticleSystem jetPackEffect;
    /// <summary>
    /// Node on which track correction began; the gradual pull back onto the lane applies only while
    /// the world is still on this node.
    /// </summary>
    private MapNode CorrectionNode;
    /// <summary>
    /// Set by jumps with a force multiplier above one; DistanceInAir accumulates PlayerDx until the
    /// character is grounded again.
    /// </summary>
    private bool IsDistanceMeasure;
    /// <summary>
    /// Distance travelled during the measured jump.
    /// </summary>
    public float DistanceInAir;
    /// <summary>
    /// Set when a non-bonus jump starts and cleared at the apex, so the hang at the top of the jump
    /// is triggered once per jump.
    /// </summary>
    private bool jumpStart;
    /// <summary>
    /// Extra forward speed added to speed in FixedUpdate. Update eases it toward the camera's
    /// SpeedLevel times boostSpeedUp.
    /// </summary>
    public float boostSpeed;
    /// <summary>
    /// Full block for this step. While alive, FixedUpdate answers it with an immortality respawn or
    /// death. It clears IsPartiallyBlocked at the end of UpdateBlock.
    /// </summary>
    private bool IsBlocked;
    /// <summary>
    /// Partial block: costs one life per continuous episode, because the IsDamaged latch only
    /// resets when this flag drops.
    /// </summary>
    private bool IsPartiallyBlocked;
    /// <summary>
    /// Set when a lane change is tried beyond the outer lane; on the next UpdateBlock it becomes
    /// one partial block, except on bonus levels.
    /// </summary>
    private bool IsSideJumpBlocked;
    private bool IsDamaged;
    public bool IsDead;
    /// <summary>
    /// Vertical offset left by the last UpdateJump. The jump resumes from here instead of from the
    /// value FixedUpdate passes in, because ground correction may have raised that value in
    /// between.
    /// </summary>
    private float prevVerticalPosition;
    /// <summary>
    /// Speed the character accelerates toward in Update. Start copies speed here and sets speed to
    /// zero, so each run begins from a standstill.
    /// </summary>
    private float _targetSpeed;
    private float prevAngle;
    /// <summary>
    /// True while the Reset coroutine waits for the UFO sequence to finish.
    /// </summary>
    public bool IsUfoPlaying;
    /// <summary>
    /// True inside a triple crossing. Lanes are then measured sideways from virtualReferenceSpline,
    /// in steps of splineDistance times virtualSplineNum.
    /// </summary>
    private bool IsOnVirtualSpline;
    /// <summary>
    /// Set while inside an exit trigger. It lets a move past the outermost virtual lane leave the
    /// crossing instead of being blocked.
    /// </summary>
    private bool CanChangeWay;
    /// <summary>
    /// Set when the player leaves a crossing through an exit; the next node change then puts
    /// currentSpline back to 1.
    /// </summary>
    private bool IsWayChanged;
    /// <summary>
    /// Distance travelled on the current spline.
    /// </summary>
    public float pos = 5f;
    /// <summary>
    /// Distance the camera aims at. It equals pos, except during a lane change, where it is the
    /// matching distance on the target lane.
    /// </summary>
    public float cameraLookAtPos = 5f;
    public bool isGrounded = true;
    /// <summary>
    /// Vertical acceleration applied in UpdateJump; Jump overwrites it with a negative value
    /// derived from jumpForce and jumpTime.
    /// </summary>
    public float gravityDamping = 9.8f;
    public float jumpForce = 50f;
    public float jetPackTime = 1f;
    /// <summary>
    /// Camera rotation captured in Start and restored by StartRun when a bonus level ends.
    /// </summary>
    private Quaternion cameraDefaultRotation = Quaternion.identity;
    /// <summary>
    /// Model rotation captured in Start; SetOrientation restores it and RotateCharacter tips
    /// forward from it.
    /// </summary>
    private Quaternion orginalRotation = Quaternion.identity;
    /// <summary>
    /// Model offset base; Start raises it for jetpack characters without animations, and UpdateRoll
    /// and SetOrientation work from it.
    /// </summary>
    private Vector3 orginalPosition = Vector3.zero;
    private Vector3 offsetPosition = Vector3.zero;
    private Vector3 triggerPosition = Vector3.zero;
    /// <summary>
    /// Track rotation at pos, recomputed every FixedUpdate. Its up axis is used for the ground ray,
    /// the vertical offset and the shadow.
    /// </summary>
    private Quaternion trackRotation = Quaternion.identity;
    public float boostSpeedUp = 2f;
    private TouchManager touchManager;

    /// <summary>
    /// Reads the table entry p steps from the middle. With five entries the middle is 2, so p from
    /// -2 to 2 maps to indices 0 to 4; for example, getup(1) returns up[3]. Values outside that
    /// range throw.
    /// </summary>
    public float getup(int p) {
        int middle = up.Length / 2;
        return up[middle + p];
    }

    private void Awake() {
        // The difficulty level indexes initSpeed, so it has to be 0 or 1 for the two entries
        // given.
        speed = initSpeed[UserData.difficultyLevel];
        _defaultSpeed = speed;
        collisions = GetComponent<CharacterCollision>();
        // Children are found by name; a missing child leaves the field null.
        RayPosition = CharacterPosition.FindChild("SurfaceRay");
        FrontRayPosition = CharacterPosition.FindChild("FrontSurfaceRay");
        BackRayPosition = CharacterPosition.FindChild("BackRay");
        _animation = GetComponent<MecanimController>();
        // Roll and trigger events feed OnRollEnd, the crossing handler and the exit handlers. The
        // WorldManager singleton must already exist here for the node-end subscription.
        _animation.OnRollEnd += this.OnRollEnd;
        collisions.CrossEnterEvent += OnTrippleRoadCross;
        collisions.ExitTrigerEnterEvent += OnExitTriggerEnter;
        collisions.ExitTrigerExitEvent += OnExitTriggerExit;
        SingletonBehaviour<WorldManager>.Instance.OnNodeEnd += new WorldManager.WorldEventHandler(OnNodeChange);
        touchManager = new TouchManager();
    }

    void Start() {
        // Detaching the shadow lets FixedUpdate place it in world space at the ground hit,
        // independent of the player's height.
        PlaneShadow.parent = null;
        PlaneShadowScale = PlaneShadow.localScale;
        manager = SingletonBehaviour<WorldManager>.Instance;
        character = GameObject.Find("Player");
        Triggers = GameObject.Find("Triggers");
        CharacterModelBox = SingletonBehaviour<CharacterManager>.Instance.chosenCharacter.transform.parent;
        // Without animations the model box is shifted instead: raised and moved back for runners,
        // tilted 50 degrees for jetpack characters. Jumps then use force 5 over 0.55 s, so gravity
        // becomes about -9.1.
        if (SingletonBehaviour<WorldManager>.Instance.DisableAnimations) {
            if (!isJetPack) {
                CharacterModelBox.localPosition += Vector3.up * 0.4f;
                CharacterModelBox.localPosition -= Vector3.forward * 0.2f;
                SetColliders(true);
            } else {
                orginalPosition += Vector3.up * 0.4f;
                CharacterModelBox.localRotation = Quaternion.AngleAxis(50f, Vector3.right);
                SetColliders(true);
            }
            jumpTime = 0.55f;
            jumpForce = 5f;
        }
        orginalRotation = CharacterModelBox.localRotation;
        cameraDefaultRotation = Camera.main.transform.localRotation;
        // Starting distance along the spline comes from the SplinePositioning component on this
        // object.
        pos = GetComponent<SplinePositioning>().position;
        _targetSpeed = speed;
        // With speed zero and _targetSpeed set, Update's easing accelerates the character from
        // rest.
        speed = 0;
    }

    void OnDrawGizmos() {
        // Draws the ground hit and its normal from CheckVertical, and a sphere at the hit mirrored
        // into this transform's local space and divided by its x scale.
        Gizmos.DrawLine(RayInfo2.point, RayInfo2.point + RayInfo2.normal * 2f);
        Vector3 localHit = transform.InverseTransformPoint(RayInfo2.point);
        Gizmos.DrawSphere(transform.position + localHit * (1f / transform.localScale.x), 0.15f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(RayInfo2.point, 0.15f);
        Gizmos.color = Color.white;
        foreach (Vector3 point in DebugNonHit) {
            Gizmos.DrawSphere(point, 0.15f);
        }
    }

    void FixedUpdate() {
        // A real surface contact cancels the buffer contact before UpdateBlock reads both flags.
        if (collisions.IsSurfaceCollision) {
            collisions.IsBufforCollision = false;
        }
        if (!IsDead) {
            UpdateBlock();
        }
        // Only the first step of a partial block costs a life; IsDamaged stays set until the
        // partial block clears. When UpdateLife returns false, the hit becomes a full block.
        if (IsPartiallyBlocked) {
            if (!IsDamaged) {
                IsDamaged = true;
                if (SingletonBehaviour<CharacterManager>.Instance.UpdateLife(true, null)) {
                    Audio.Instance.BHitSound.audio.Play();
                    Camera.main.GetComponent<SmoothFollow>().ShakeCamera(DamageCameraShakeDistance);
                    if (!SingletonBehaviour<WorldManager>.Instance.DisableAnimations && !jetPackUsed) {
                        _animation.PlayHit();
                    }
                } else {
                    IsBlocked = true;
                }
            }
        } else {
            IsDamaged = false;
        }
        if (!IsBlocked && !IsDead) {
            // Forward distance for this step; for example, speed 4 with no boost and a 0.02 s step
            // moves 0.08 units.
            PlayerDx = speed * Time.deltaTime + boostSpeed * Time.deltaTime;
            float previousDistance = distanceToCast;
            distanceToCast += PlayerDx;
            // Compares integer parts, so crossing from 2.95 to 3.03 adds a point.
            if ((int)previousDistance != (int)distanceToCast) {
                Hud.AddPoints();
            }
            if (IsDistanceMeasure) {
                DistanceInAir += PlayerDx;
            }
            // pos, which drives the spline lookup, advances only in the Run state, while the
            // scored distance advances in any state.
            if (SingletonBehaviour<GameManager>.Instance.State == GameManager.EGameState.Run) {
                pos += PlayerDx;
            }
            cameraLookAtPos = pos;
        } else if (!IsDead) {
            Audio.Instance.AHitSound.Play();
            // An immortality charge turns the fatal hit into a respawn at the current speed and
            // consumes the charge.
            if (IsImmortal) {
                ImmportalParticles.gameObject.SetActiveRecursively(true);
                SingletonBehaviour<CharacterManager>.Instance.PlayRespawnEffect();
                ImmportalParticles.Play();
                _targetSpeed = speed;
                Respawn();
                SingletonBehaviour<CharacterManager>.Instance.RemoveImmortal();
            } else {
                // Restart schedules QuickRestart one second later; the speed is kept in
                // speedBeforeDeath before it is zeroed.
                Restart();
                IsDead = true;
                NextAction = Action.None;
                _animation.PlayDeath();
                // A manhole hit also tips the model forward over half a second.
                if (collisions.IsManHoleCollision) {
                    StartCoroutine("RotateCharacter");
                }
                Triggers.SetActive(false);
                Hud.UpdatePlayerStats(true, 0, SingletonBehaviour<CharacterManager>.Instance.MaxLife);
                Hud.RemoveHeartBar();
                Camera.main.GetComponent<SmoothFollow>().ShakeCamera(DeadthCameraShakeDistance);
                speedBeforeDeath = speed;
                speed = 0;
            }
        }
        // data and node are passed by reference, so lookups can share the node's spline data, and
        // GetCurrentData can move node on to the next map node.
        SplineInfo data = null;
        MapNode node = manager.currentNode;
        trackRotation = GetCurrentRotation(ref data, ref node, pos);
        // The body is turned to the track only while on track and running; off track it keeps its
        // heading.
        if (!collisions.IsOffTrack && SingletonBehaviour<GameManager>.Instance.State == GameManager.EGameState.Run) {
            rigidbody.MoveRotation(trackRotation);
        }
        // May advance the world to the next node and subtract the finished node's lane length from
        // pos; node then refers to the new node.
        positionOnSpline = GetCurrentData(ref data, ref node);
        if (!GameManager.IsBonusLevel) {
            verticalPosition = UpdateJump(verticalPosition, Time.deltaTime);
        } else {
            verticalPosition = UpdateFly(verticalPosition, Time.deltaTime);
        }
        // Must run after GetCurrentData, because the lane change interpolates from
        // positionOnSpline and writes sideMoveVector, which the next lines read.
        UpdateChangeSpline();
        // Spline positions are relative to the node, so the node position is added to get a world
        // point.
        worldPositionOnSpline = node.Position + sideMoveVector;
        movableTargetOnSpline = worldPositionOnSpline - transform.forward * movableTargetOffset;
        // The vertical offset is applied along the track's up axis, so jumps follow banked or
        // sloped track.
        positionOnNode = worldPositionOnSpline + trackRotation * new Vector3(0, verticalPosition, 0);
        if (!IsDead) {
            // Three ways of moving: on track, off track (straight ahead) and track correction,
            // where UpdateChangeSpline pulls nextPositionOnNode back toward the lane.
            if (!TrackCorrectionEnabled) {
                if (collisions.IsOffTrack) {
                    // Off track, a running lane change still sets the point; otherwise the point
                    // keeps going along the body's forward axis by this step's distance.
                    if (changingSplineTimeLeft > 0) {
                        nextPositionOnNode = sideMoveVector;
                    } else {
                        nextPositionOnNode += PlayerDx * transform.forward;
                    }
                    Vector3 offTrackPosition = CheckVertical(node.Position + nextPositionOnNode + transform.rotation * new Vector3(0, verticalPosition, 0));
                    rigidbody.MovePosition(offTrackPosition);
                } else {
                    // On track, nextPositionOnNode follows the lane, so leaving the track
                    // continues from the last on-track point.
                    nextPositionOnNode = sideMoveVector;
                    Vector3 groundedPosition = CheckVertical(positionOnNode);
                    // Any lift from the ground check is added to the vertical offset, so the next
                    // step starts from the raised height.
                    verticalPosition += (groundedPosition - positionOnNode).magnitude;
                    positionOnNode = groundedPosition;
                    rigidbody.MovePosition(positionOnNode);
                }
            } else {
                Vector3 correctedPosition = CheckVertical(node.Position + nextPositionOnNode + transform.rotation * new Vector3(0, verticalPosition, 0));
                rigidbody.MovePosition(correctedPosition);
            }
            // Contact flags are cleared after moving, so UpdateBlock on the next step only sees
            // contacts gathered since.
            collisions.CleanCollisions();
            if (IsDistanceMeasure && isGrounded) {
                IsDistanceMeasure = false;
                Debug.Log("Distance in Air:" + DistanceInAir.ToString());
            }
            // The shadow shrinks by a quarter of its scale per unit of height; for example, 2
            // units above the hit gives half scale, and 4 units gives zero.
            PlaneShadow.localScale = PlaneShadowScale - 0.25f * PlaneShadowScale * (RayInfo2.point - rigidbody.position).magnitude;
            // The shadow sits 0.01 units above the hit along the track's up axis and takes the
            // track rotation.
            PlaneShadow.rigidbody.MovePosition(RayInfo2.point + trackRotation * Vector3.up * 0.01f);
            PlaneShadow.rigidbody.MoveRotation(trackRotation);
        } else {
            // A dead body keeps its last point, but is still held on the ground by CheckVertical.
            Vector3 deadPosition = CheckVertical(node.Position + nextPositionOnNode + transform.rotation * new Vector3(0, verticalPosition, 0));
            rigidbody.MovePosition(deadPosition);
        }
    }

    /// <summary>
    /// Keeps the position above the ground and updates the grounded state.
    /// </summary>
    /// <returns>The corrected position.</returns>
    Vector3 CheckVertical(Vector3 position) {
        // The ray starts one unit above the position along the track's up axis, points down that
        // axis, reaches at most 10 units and ignores layer 21.
        isHit2 = Physics.Raycast(position + trackRotation * Vector3.up * 1f, -(trackRotation * Vector3.up * FrontRayPosition.localPosition.y), out RayInfo2, 10f, ~(1 << 21));
        if (isHit2) {
            float heightAboveGround = (position - RayInfo2.point).magnitude;
            // An angle of 90 degrees or more between up and the hit-to-position direction means
            // the position is under the surface, so the height turns negative; falling at that
            // moment counts as landing.
            float angle = Vector3.Angle(trackRotation * Vector3.up, (position - RayInfo2.point).normalized);
            if (angle >= 90f) {
                heightAboveGround *= -1f;
                if (!isGrounded && verticalForce < 0) {
                    isGrounded = true;
                    isJumping = false;
                }
            }
            // Standing more than 0.02 units above the ground without a jump starts a fall:
            // isJumping with zero force lets UpdateJump apply gravity.
            if (heightAboveGround > 0.02f && !isJumping) {
                isGrounded = false;
                isJumping = true;
                verticalForce = 0;
            }
            // A position under the surface is pushed back up by the penetration depth along the
            // track's up axis.
            if (heightAboveGround < 0) {
                position += trackRotation * Vector3.up * Mathf.Abs(heightAboveGround);
            }
        }
        return position;
    }

    void Update() {
        // Static copy of the speed for code that has no instance.
        PlayerSpeed = speed;
        if (!IsReseting && !IsDead && ControllEnabled) {
            Controls();
        } else {
            NextAction = Action.None;
        }
        if (!IsDead && SingletonBehaviour<GameManager>.Instance.State == GameManager.EGameState.Run) {
            // Lerp with factor 2.5 times the frame time closes about 4 percent of the gap per
            // frame at 60 fps.
            float targetBoost = Camera.main.GetComponent<SmoothFollow>().SpeedLevel * boostSpeedUp;
            boostSpeed = Mathf.Lerp(boostSpeed, targetBoost, Time.deltaTime * 2.5f);
            // Speed is only eased upward toward the target; a target below the current speed
            // leaves speed unchanged.
            if (speed < _targetSpeed - 0.01f) {
                speed = Mathf.Lerp(speed, _targetSpeed, Time.deltaTime * 2.5f);
            }
        }
        // StartRun drops the character from height, so resetting ends at the first landing.
        if (IsReseting && isGrounded) {
            IsReseting = false;
        }
    }

    /// <summary>
    /// Moves the flying character one level up or down.
    /// </summary>
    float UpdateFly(float position, float dt) {
        // On bonus levels, isJumping means rising one level and isRolling means dropping one. Both
        // interpolate over changingSplineTime using the countdown started in Jump or Down.
        if (isJumping) {
            changingVerticalSplpineTimeLeft -= dt;
            // For example, with 0.25 s total and 0.15 s left, the ratio is 0.4, giving _height
            // plus 0.4. Lerp clamps the ratio once the countdown passes zero.
            float ratio = 1f - changingVerticalSplpineTimeLeft / changingSplineTime;
            // Rising only continues below 2.6; starting from StartFly's 0.6, this allows the
            // levels 0.6, 1.6 and 2.6.
            if (position < 2.6f) {
                position = Mathf.Lerp(_height, _height + 1f, ratio);
            } else {
                isJumping = false;
            }
            // Close enough to the next level, the position snaps to it and the level is committed
            // to _height.
            if (position > _height + 0.99f) {
                position = _height + 1f;
                _height = position;
                isJumping = false;
            }
        } else if (isRolling) {
            changingVerticalSplpineTimeLeft -= dt;
            float ratio = 1f - changingVerticalSplpineTimeLeft / changingSplineTime;
            // Dropping only continues above 0.6, so the lowest level is 0.6.
            if (position > 0.6f) {
                position = Mathf.Lerp(_height, _height - 1f, ratio);
            } else {
                isRolling = false;
            }
            if (position < _height - 0.99f) {
                position = _height - 1f;
                _height = position;
                isRolling = false;
            }
        }
        return position;
    }

    /// <summary>
    /// Applies jump force and gravity to the vertical position.
    /// </summary>
    float UpdateJump(float position, float dt) {
        // Runs while airborne in a jump, or when grounded but still pushed upward, as right after
        // a jump starts.
        if ((!isGrounded && isJumping) || (isGrounded && verticalForce > 0)) {
            position = prevVerticalPosition;
            if (isJumping) {
                // A dead character loses any upward motion, so it falls straight back.
                if (IsDead && verticalForce > 0) {
                    verticalForce = 0;
                }
                // gravityDamping is negative after Jump. With force 50 over 0.4 s it is -125, so
                // the velocity reaches zero after 0.4 s, about 10 units up. Rolling in the air
                // multiplies it by JumpToRollPower.
                if (jumpWaitTimer <= 0) {
                    if (!isRolling) {
                        verticalForce += gravityDamping * dt;
                    } else {
                        verticalForce += gravityDamping * dt * JumpToRollPower;
                    }
                } else {
                    jumpWaitTimer -= dt;
                }
                // At the apex the velocity is held at zero for jumpWaitTime, since gravity is
                // skipped while jumpWaitTimer runs.
                if (verticalForce <= 0 && jumpStart) {
                    verticalForce = 0;
                    jumpStart = false;
                    jumpWaitTimer = jumpWaitTime;
                }
                position += verticalForce * dt;
                // Landing needs both a non-positive offset and the grounded flag, which
                // CheckVertical sets when a falling body meets the surface.
                if (position <= 0 && isGrounded) {
                    OnJumpEnd();
                }
            } else {
                // Pushed upward on the ground without a jump, the offset is reset to the lane.
                position = 0;
            }
        } else if (isGrounded && isJumping) {
            OnJumpEnd();
        }
        // Saved so the next step resumes from here, whatever ground correction does in between.
        prevVerticalPosition = position;
        return position;
    }

    /// <summary>
    /// Decides from the collisions whether the player is blocked or only damaged.
    /// </summary>
    void UpdateBlock() {
        // The per-side table applies only while a lane change runs; UpdateChangeSpline enables
        // side collisions for that time. In that branch flags are only set, so earlier values
        // remain until another branch clears them.
        isSideHit = false;
        if (collisions.SideCollisionEnabled) {
            if (changing == splineChangeDirection.left) {
                // Moving left: a front-left plus left contact gives a partial block with a side
                // hit, which makes UpdateChangeSpline reverse the move.
                if (collisions.IsCollisionOnFrontLeft && collisions.IsCollisionOnLeft) {
                    IsPartiallyBlocked = true;
                    isSideHit = true;
                } else if (collisions.IsCollisionOnFrontLeft && collisions.IsCollisionOnFrontRight) {
                    // With both front contacts, the outcome depends on the time left: with 0.25 s
                    // total, under 0.0625 s left is partial, under about 0.188 s is full, and
                    // otherwise full with a side hit.
                    if (changingSplineTimeLeft < changingSplineTime / 4f) {
                        IsPartiallyBlocked = true;
                    } else if (changingSplineTimeLeft < changingSplineTime / 1.33f) {
                        IsBlocked = true;
                    } else {
                        IsBlocked = true;
                        isSideHit = true;
                    }
                } else if (collisions.IsCollisionOnFrontLeft) {
                    IsBlocked = true;
                } else if (collisions.IsCollisionOnFrontRight) {
                    IsPartiallyBlocked = true;
                } else if (collisions.IsCollisionOnLeft) {
                    IsPartiallyBlocked = true;
                }
            } else if (changing == splineChangeDirection.right) {
                if (collisions.IsCollisionOnFrontRight && collisions.IsCollisionOnRight) {
                    IsPartiallyBlocked = true;
                    isSideHit = true;
                    Debug.Log("SideHit");
                } else if (collisions.IsCollisionOnFrontLeft && collisions.IsCollisionOnFrontRight) {
                    // Moving right uses the thresholds a quarter and a half: with 0.25 s total,
                    // under 0.0625 s left is partial, under 0.125 s is full, and otherwise full
                    // with a side hit.
                    if (changingSplineTimeLeft < changingSplineTime * 0.25f) {
                        IsPartiallyBlocked = true;
                    } else if (changingSplineTimeLeft < changingSplineTime * 0.5f) {
                        IsBlocked = true;
                    } else {
                        IsBlocked = true;
                        isSideHit = true;
                    }
                } else if (collisions.IsCollisionOnFrontRight) {
                    IsBlocked = true;
                } else if (collisions.IsCollisionOnFrontLeft) {
                    IsPartiallyBlocked = true;
                } else if (collisions.IsCollisionOnRight) {
                    IsPartiallyBlocked = true;
                }
            }
        } else if ((collisions.IsFrontCollision || collisions.IsBufforCollision) && !IsDead) {
            if (!collisions.IsFrontCollision) {
                IsBlocked = false;
                IsPartiallyBlocked = true;
                OnJumpEnd();
                verticalPosition = transform.position.y;
            } else {
                // A full block that follows a partial one sets isJumping again.
                if (IsPartiallyBlocked) {
                    isJumping = true;
                }
                IsBlocked = true;
                IsPartiallyBlocked = false;
            }
        } else if (IsSideJumpBlocked && !GameManager.IsBonusLevel) {
            IsSideJumpBlocked = false;
            IsPartiallyBlocked = true;
        } else {
            IsPartiallyBlocked = false;
            IsBlocked = false;
            IsSideJumpBlocked = false;
        }
        // A full block overrides a partial one, so FixedUpdate does not also charge a life for it.
        if (IsBlocked) {
            IsPartiallyBlocked = false;
        }
    }

    /// <summary>
    /// Moves the player between lanes and runs queued actions when the move is over.
    /// </summary>
    void UpdateChangeSpline() {
        // While the countdown runs, either a normal lane change or a track correction moves the
        // point; otherwise the move is committed and queued actions are replayed.
        if (changingSplineTimeLeft > 0) {
            SplineInfo data = null;
            MapNode node = manager.currentNode;
            if (!TrackCorrectionEnabled) {
                float tilt = 0;
                collisions.SideCollisionEnabled = true;
                // Counts in fixed steps, since this runs from FixedUpdate.
                changingSplineTimeLeft -= Time.fixedDeltaTime;
                Vector3 lanePosition = Vector3.zero;
                float ratio = 0;
                float targetDistance = 0;
                if (changing == splineChangeDirection.left || changing == splineChangeDirection.right) {
                    if (!isSideHit && !isChangeLineCollision) {
                        splineSwap = true;
                        // Progress from 0 to 1; for example, with 0.25 s total and 0.05 s left,
                        // the ratio is 0.8.
                        ratio = 1f - changingSplineTimeLeft / changingSplineTime;
                    } else {
                        // bounce back towards the lane the move started from
                        if (!isChangeLineCollision) {
                            splineSwap = false;
                            isChangeLineCollision = true;
                            // Mirroring the remaining time makes the return take as long as the
                            // move so far: hit with 0.15 s left, it restarts with 0.1 s and the
                            // ratio runs from 0.4 down to 0. splineSwap is cleared, so the lane is
                            // never committed.
                            changingSplineTimeLeft = changingSplineTime - changingSplineTimeLeft;
                            _animation.PlayHit();
                        }
                        ratio = changingSplineTimeLeft / changingSplineTime;
                    }
                    if (!IsDead && !SingletonBehaviour<WorldManager>.Instance.BonusLevelEnabled) {
                        float maxTilt = 120f * (int)changing;
                        // Tilt rises to half of 120 degrees, about 60, at the middle of the move
                        // and back to zero; the sign follows the direction.
                        tilt = Mathf.Lerp(0, maxTilt, ratio < 0.5f ? ratio : 1f - ratio);
                    }
                    // The target lane may differ in length, so the same progress is converted to a
                    // distance on nextSpline before both lane points are interpolated.
                    targetDistance = GetRelativeDistance(ref data, ref node, pos, nextSpline);
                    Vector3 targetOnLane = GetDataAtDistance(ref data, ref node, targetDistance, nextSpline);
                    lanePosition = Vector3.Lerp(positionOnSpline, targetOnLane, ratio);
                    if (isSideJumpVertical && !GameManager.IsBonusLevel && !SingletonBehaviour<WorldManager>.Instance.DisableAnimations && !isJumping) {
                        // The hop follows a half sine wave, peaking at jumpAmplitude halfway
                        // through the move and returning to zero at the end.
                        CharacterModelBox.localPosition = new Vector3(0, jumpAmplitude * Mathf.Sin(Mathf.PI * ratio), 0);
                    }
                }
                cameraLookAtPos = targetDistance;
                if (!collisions.IsOffTrack && !IsOnVirtualSpline) {
                    Quaternion targetRotation = GetCurrentRotation(ref data, ref node, targetDistance, nextSpline);
                    // The body turns toward the target lane's rotation in step with the move,
                    // except off track or on virtual lanes.
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, ratio);
                }
                if (IsOnVirtualSpline) {
                    // Virtual lanes are offsets from the reference lane; for example, going right
                    // from lane 0 at ratio 0.5 places the point about 0.33 units to the right.
                    sideMoveVector = positionOnSpline + transform.right * splineDistance * (virtualSplineNum + (int)changing * ratio);
                } else {
                    sideMoveVector = lanePosition;
                }
                if (!GameManager.IsBonusLevel) {
                    CharacterModelBox.localRotation = Quaternion.Euler(0, tilt, 0);
                }
            } else {
                // Correction steers back to the current lane point: the rotation turns at up to
                // speed times 90 degrees per second, and the point moves about speed times 1.5
                // units per second.
                sideMoveVector = GetCurrentData(ref data, ref node, currentSpline);
                positionOnNode = node.Position + sideMoveVector + transform.rotation * new Vector3(0, verticalPosition, 0);
                rigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, trackRotation, Time.fixedDeltaTime * speed * 90f));
                float correctionStep = Time.fixedDeltaTime * speed * 1.5f;
                // Lerp toward a point one unit along the direction moves the point by the step
                // length; at speed 4 and a 0.02 s step that is 0.12 units. On a different node, or
                // within one step, it snaps.
                if (correctionStep < (sideMoveVector - nextPositionOnNode).magnitude && CorrectionNode == SingletonBehaviour<WorldManager>.Instance.currentNode) {
                    nextPositionOnNode = Vector3.Lerp(nextPositionOnNode, nextPositionOnNode + (sideMoveVector - nextPositionOnNode).normalized, correctionStep);
                } else {
                    nextPositionOnNode = sideMoveVector;
                }
                // Correction does not count down the timer; it ends only when the point is within
                // 0.0025 of the lane.
                if ((nextPositionOnNode - sideMoveVector).magnitude < 0.0025f) {
                    changingSplineTimeLeft = 0;
                }
            }
        } else {
            sinusEnabled = true;
            collisions.SideCollisionEnabled = false;
            isChangeLineCollision = false;
            SplineInfo data = null;
            MapNode node = manager.currentNode;
            // Committing a move re-expresses pos on the new lane, which may differ in length, then
            // steps the virtual lane number and takes nextSpline as the current lane.
            if (splineSwap) {
                if (!IsOnVirtualSpline) {
                    pos = GetRelativeDistance(ref data, ref node, pos, nextSpline);
                    cameraLookAtPos = pos;
                    if (!collisions.IsOffTrack) {
                        transform.rotation = GetCurrentRotation(ref data, ref node, pos, nextSpline);
                    }
                }
                splineSwap = false;
                if (changing == splineChangeDirection.left) {
                    virtualSplineNum--;
                    currentSpline = nextSpline;
                } else if (changing == splineChangeDirection.right) {
                    virtualSplineNum++;
                    currentSpline = nextSpline;
                }
            }
            // A finished correction puts the character back on track.
            if (TrackCorrectionEnabled) {
                collisions.IsOffTrack = false;
                TrackCorrectionEnabled = false;
            }
            if (CharacterModelBox.localPosition != Vector3.zero) {
                CharacterModelBox.localPosition = Vector3.zero;
            }
            // At rest the point is the lane point, or on virtual lanes the reference lane offset
            // by whole lane widths.
            sideMoveVector = GetCurrentData(ref data, ref node);
            if (IsOnVirtualSpline) {
                sideMoveVector = positionOnSpline + transform.right * splineDistance * virtualSplineNum;
            }
            // Queued actions are replayed in this order; a call that starts its move clears
            // NextAction, so later checks in this step see None.
            if (NextAction == Action.MoveLeft) {
                GoLeft();
            }
            if (NextAction == Action.MoveRight) {
                GoRight();
            }
            if (NextAction == Action.Roll) {
                Down();
            }
            if (NextAction == Action.Jump) {
                Jump();
            }
            if (SingletonBehaviour<WorldManager>.Instance.DisableAnimations || isJetPack) {
                // Without animations, or for the jetpack, a grounded non-jetpack roll ends here,
                // and a dead model that is not the UFO trail eases back to its box origin.
                if (!isJetPack && isGrounded && isRolling) {
                    isRolling = false;
                }
                if (IsDead && CharacterModelBox != SingletonBehaviour<CharacterManager>.Instance.UfoTrail) {
                    CharacterModelBox.localPosition = Vector3.Slerp(CharacterModelBox.localPosition, Vector3.zero, Time.fixedDeltaTime * 5f);
                }
            }
        }
    }

    /// <summary>
    /// Ends the jump and starts a queued one.
    /// </summary>
    void OnJumpEnd() {
        isJumping = false;
        jetPackUsed = false;
        // A jump queued during the previous one starts on landing.
        if (!IsDead && NextAction == Action.Jump) {
            NextAction = Action.None;
            Jump();
        }
    }

    float GetDistanceAtRatio(ref SplineInfo data, ref MapNode mn, float ratio, int splineNum = -1) {
        // A spline number of -1 means the current lane, or the reference lane on virtual lanes;
        // data is filled with the node's spline data for the caller to reuse.
        int spline = splineNum == -1 ? GetCurrentSpline() : splineNum;
        data = SplineManager.I[mn];
        return data.GetDistance(selectedGeometry, spline, ratio);
    }

    float GetProgressRatio(ref SplineInfo data, ref MapNode mn, float distance, int splineNum = -1) {
        int SplineNumber = (splineNum == -1) ? GetCurrentSpline() : splineNum;
        data = SplineManager.I[mn];
        return data.GetRatio(selectedGeometry, SplineNumber, distance);
    }
    /// <summary>
    /// Gets relative distance from given parameters.
    /// </summary>
    /// <returns>The relative distance.</returns>
    float GetRelativeDistance(ref SplineInfo data, ref MapNode mn, float distance, int nextSpline) {
        // Converts a distance on the current lane into the matching distance on nextSpline; the
        // source lane is always the one GetCurrentSpline returns at call time.
        data = SplineManager.I[mn];
        return data.GetRelativeDistance(selectedGeometry, GetCurrentSpline(), distance, nextSpline);
    }
    // Gets the data position at ratio.
    Vector3 GetDataAtRatio(ref SplineInfo data, ref MapNode mn, float ratio, int splineNum = -1) {
        int spline = splineNum == -1 ? GetCurrentSpline() : splineNum;
        data = SplineManager.I[mn];
        return data.GetNormalizedPosition(selectedGeometry, spline, ratio);
    }
    // Gets the data position at distance.
    Vector3 GetDataAtDistance(ref SplineInfo data, ref MapNode mn, float distance, int splineNum = -1) {
        int spline = splineNum == -1 ? GetCurrentSpline() : splineNum;
        data = SplineManager.I[mn];
        bool success;
        return data.getPos(selectedGeometry, spline, distance, out success);
    }
    // Gets current data position.
    Vector3 GetCurrentData(ref SplineInfo data, ref MapNode mn, int splineNum = -1) {

        bool dataGood = true;
        Vector3 result;
        int spline = splineNum == -1 ? GetCurrentSpline() : splineNum;
        // if position is outside of map, load next neighbour node
        do {
            data = SplineManager.I[mn];
            result = data.getPos(selectedGeometry, spline, pos, out dataGood);
            if (!dataGood && splineNum == -1) {
                manager.moveToNextNode(0);
                mn = manager.currentNode;
                pos -= data.lengths[selectedGeometry][spline];
            }
        } while (!dataGood && splineNum == -1);

        return result;
    }
    // Gets current rotation from data
    Quaternion GetCurrentRotation(ref SplineInfo data, ref MapNode mn, float distance, int splineNum = -1) {
        data = SplineManager.I[mn];
        int spline = splineNum == -1 ? GetCurrentSpline() : splineNum;
        // The rotation is taken relative to the transform of the node's related object.
        return data.getRotation(selectedGeometry, spline, distance, mn.RelatedNode.transform);
    }
    /// <summary>
    /// Gets the data of current spline.
    /// </summary>
    /// <returns>The current spline.</returns>
    public int GetCurrentSpline() {
        if (IsOnVirtualSpline)
            return virtualReferenceSpline;
        else
            return currentSpline;
    }
    /// <summary>
    /// Reads the touches once a frame. During a run the first frame of a swipe moves, jumps or
    /// rolls, and a double tap uses an immortality charge.
    /// </summary>
    void Controls() {
        // The touch state is updated every frame, even outside a run, but swipes and taps are
        // acted on only during Run. Several fingers can each trigger an action in one frame, and
        // busy moves queue.
        touchManager.Update();
        if (SingletonBehaviour<GameManager>.Instance.State != GameManager.EGameState.Run)
            return;
        foreach (TouchManager.FingerInfo finger in touchManager.Fingers) {
            switch (finger.SwipeDirectionBegin) {
                case TouchManager.SwipeDirection.Left: GoLeft(); break;
                case TouchManager.SwipeDirection.Right: GoRight(); break;
                case TouchManager.SwipeDirection.Up: Jump(); break;
                case TouchManager.SwipeDirection.Down: Down(); break;
            }
            if (finger.IsDoubleTap)
                SingletonBehaviour<CharacterManager>.Instance.AddPowerUp(CollectableManager.PowerUpType.Immortality);
        }
    }
    /// <summary>
    /// Plays the salto of a strong jump once it is under way.
    /// </summary>
    void JumpAnimation() {
        _animation.PlaySalto();
    }
    /// <summary>
    /// Tips the character model forward into the manhole over half a second.
    /// </summary>
    IEnumerator RotateCharacter() {
        float timer = 0;
        while (timer < 0.5f) {
            timer += Time.deltaTime;
            // Slerp clamps its factor, so the last frame settles at the full 90 degree tilt.
            CharacterModelBox.localRotation = Quaternion.Slerp(orginalRotation, orginalRotation * Quaternion.AngleAxis(90f, Vector3.right), timer / 0.5f);
            yield return 0;
        }
    }
    /// <summary>
    /// Player jump on command.
    /// </summary>
    /// <param name="forceMultiplier">Strength multiplier of this jump.</param>
    public void Jump(int forceMultiplier = 1) {
        // A jump starts only when not already jumping, not changing lanes and not on a blocked
        // lane; on bonus levels a running descent queues it instead.
        if (!isJumping && changingSplineTimeLeft <= 0 && collisions.IsSplineBlocked != true) {
            if (GameManager.IsBonusLevel && isRolling) {
                NextAction = Action.Jump;
            } else {
                changingVerticalSplpineTimeLeft = changingSplineTime;
                NextAction = Action.None;
                verticalForce = jumpForce * forceMultiplier;
                // Gravity scales with the multiplier, so the time to the apex stretches by the
                // multiplier and the height by its square: doubling gives force 100 and gravity
                // -125, four times the height of a normal jump.
                gravityDamping = -verticalForce / (jumpTime * forceMultiplier);
                if (GameManager.IsBonusLevel == false) {
                    Audio.Instance.PlayJump(1f);
                    SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.Jump);
                    // A jump started more than 0.3 world units up also counts as a double jump.
                    if (transform.position.y > 0.3f)
                        SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.DoubleJump);
                    if (SingletonBehaviour<WorldManager>.Instance.DisableAnimations == false && _animation.IsOnAlternateSurface == false) {
                        _animation.PlayJump();
                        if (forceMultiplier > 1) {
                            // Strong jumps measure their distance in the air and add a salto 0.4 s
                            // after takeoff, invoked by method name.
                            IsDistanceMeasure = true;
                            Invoke("JumpAnimation", 0.4f);
                        }
                    }
                    jumpStart = true;
                }
                isGrounded = false;
                isJumping = true;
                isRolling = false;
            }
        }
        else if (isJetPack && !jetPackUsed && isRolling == false && !IsDead && !isGrounded && GameManager.IsBonusLevel == false && isJumping) {
            jetPackTimer = jetPackTime;
            jetPackUsed = true;
            SingletonBehaviour<CharacterManager>.Instance.SetJetpackEffect(true);
        } else {
            NextAction = Action.Jump;
        }
    }

    /// <summary>
    /// Player preforms a roll action.
    /// </summary>
    public void Down() {
        if (IsDead)
            return;
        if (collisions.IsSplineBlocked)
            return;
        // isRolling checking needed to make easier to go from jump to roll
        if (changingSplineTimeLeft <= 0 && isRolling == false) {
            // On bonus levels a roll cannot start while rising a level, so it is queued.
            if (GameManager.IsBonusLevel == false || isJumping == false) {
                changingVerticalSplpineTimeLeft = changingSplineTime;
                NextAction = Action.None;
                if (GameManager.IsBonusLevel == false) {
                    Audio.Instance.PlayJump(0.8f);
                    if (!SingletonBehaviour<WorldManager>.Instance.DisableAnimations) {
                        _animation.PlayRoll();
                    } else {
                        if (isJetPack) {
                            StartCoroutine(UpdateRoll());
                        }
                    }
                    // Without animations, only jetpack rolls count for the roll achievement.
                    if (!SingletonBehaviour<WorldManager>.Instance.DisableAnimations || isJetPack) {
                        SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.Roll);
                    }
                    if (transform.position.y > 0.3f) {
                        SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.RollFromAir);
                    }
                }
                // Halving the collider lets the character pass under obstacles; OnRollEnd restores
                // it.
                if (!SingletonBehaviour<WorldManager>.Instance.DisableAnimations || isJetPack) {
                    ColliderHeight(true);
                }
                // While rolling mid-air, UpdateJump multiplies gravity by JumpToRollPower, pulling
                // the character down fast.
                isRolling = true;
                jetPackTimer = 0;
                jetPackUsed = false;
            } else {
                NextAction = Action.Roll;
            }
        } else {
            NextAction = Action.Roll;
        }
    }
    /// <summary>
    /// Lowers the character model for the duration of a roll without animations.
    /// </summary>
    /// <returns>The corountine Enumerator</returns>
    IEnumerator UpdateRoll() {
        float ratio = 0;
        float timer = 0;
        // The sine of two pi times the timer rises to 1 at 0.25 s and back to 0 at 0.5 s; Lerp
        // clamps the slightly negative tail.
        while (timer <= 0.5f) {
            timer += Time.deltaTime;
            ratio = Mathf.Sin(Mathf.PI * timer * 2f);
            offsetPosition = Vector3.Lerp(orginalPosition, orginalPosition - Vector3.up * 0.4f, ratio);
            yield return 0;
        }
        OnRollEnd();
    }
    /// <summary>
    /// Ends the roll and starts a queued one.
    /// </summary>
    void OnRollEnd() {
        // Down is called while isRolling is still true, so it queues the roll again;
        // UpdateChangeSpline replays it on a later step, and the collider stays half height in
        // between.
        if (!IsDead && NextAction == Action.Roll) {
            NextAction = Action.None;
            Down();
        } else {
            ColliderHeight(false);
        }
        isRolling = false;
    }
    /// <summary>
    /// Transfer character between spline lanes.
    /// </summary>
    public void GoLeft() {
        // Dead characters and blocked lanes ignore the input entirely instead of queueing it.
        if (IsDead)
            return;
        if (collisions.IsSplineBlocked)
            return;
        // A new move needs the previous one finished and committed; otherwise it is queued.
        if (changingSplineTimeLeft <= 0 && !splineSwap) {

            changingSplineTimeLeft = changingSplineTime;

            // Off track on the left-turn side, a correction toward the track is started instead of
            // a normal lane change.
            if (collisions.IsOffTrack == true && collisions.RightTurn == false) {
                SplineInfo nextNodeNeighbourData = null;
                MapNode next = manager.currentNode;
                TrackCorrectionEnabled = true;

                // In each case nextSpline becomes DangerZoneLevel when that differs from the
                // current lane; otherwise it keeps its previous value.
                if (currentSpline == 0) {
                    if (collisions.DangerZoneLevel == 1) {
                        nextSpline = 1;
                    } else if (collisions.DangerZoneLevel == 2) {
                        nextSpline = 2;
                    }
                }
                if (currentSpline == 1) {
                    if (collisions.DangerZoneLevel == 0) {
                        nextSpline = 0;
                    } else if (collisions.DangerZoneLevel == 2) {
                        nextSpline = 2;
                    }
                }
                if (currentSpline == 2) {
                    if (collisions.DangerZoneLevel == 0) {
                        nextSpline = 0;
                    } else if (collisions.DangerZoneLevel == 1) {
                        nextSpline = 1;
                    }
                }
                if (currentSpline != nextSpline) {
                    // Jumping two lanes from lane 0 converts pos through lane 1; from lane 2 the
                    // distance is kept. One lane away, pos is converted directly to the new lane.
                    if (Mathf.Abs(currentSpline - nextSpline) == 2) {
                        if (currentSpline == 0) {
                            pos = GetRelativeDistance(ref nextNodeNeighbourData, ref next, pos, 1);
                        }
                    } else {
                        pos = GetRelativeDistance(ref nextNodeNeighbourData, ref next, pos, nextSpline);
                    }

                    currentSpline = nextSpline;
                }

                CorrectionNode = SingletonBehaviour<WorldManager>.Instance.currentNode;



            } else {
                NextAction = Action.None;
                if (!GameManager.IsBonusLevel) {
                    Audio.Instance.PlayJump(1.4f);
                    if (!SingletonBehaviour<WorldManager>.Instance.DisableAnimations) {
                        _animation.PlayLeft();
                    }
                    if (transform.position.y > 0.3f)
                        SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.AirChangeLine);
                }
                // Clamped to lanes 0 to 2, so moving left from lane 0 targets the same lane; the
                // move is then cancelled and becomes a partial block, unless an exit is available.
                nextSpline = Mathf.Clamp(currentSpline - 1, 0, 2);
                CameraLookAtSpline = nextSpline;
                changing = splineChangeDirection.left;

                // if character is not jumping i.e. is changing spline to spline imitate Jump
                if (isJumping == false) {
                    isSideJumpVertical = true;
                } else {
                    isSideJumpVertical = false;
                }
                if (currentSpline == nextSpline) {
                    changingSplineTimeLeft = 0;
                    if (CanChangeWay == false) {
                        IsSideJumpBlocked = true;
                    }
                }
                // At an exit, moving left from the leftmost virtual lane leaves the crossing: lane
                // 0 is taken through track correction, and the next node change resets the lane to
                // 1.
                if (CanChangeWay && virtualSplineNum == -1) {
                    IsOnVirtualSpline = false;
                    currentSpline = 0;
                    CanChangeWay = false;
                    IsWayChanged = true;
                    TrackCorrectionEnabled = true;
                    CorrectionNode = SingletonBehaviour<WorldManager>.Instance.currentNode;
                    changingSplineTimeLeft = changingSplineTime;
                }


            }

        } else {
            NextAction = Action.MoveLeft;
        }
    }
    /// <summary>
    /// Transfer character between spline lanes.
    /// </summary>
    public void GoRight() {
        if (IsDead) return;
        if (collisions.IsSplineBlocked) return;
        if (changingSplineTimeLeft <= 0 && !splineSwap) {

            changingSplineTimeLeft = changingSplineTime;
            // Off track on the right-turn side, a correction starts. The chosen lane is two minus
            // DangerZoneLevel when that differs from the current lane, and otherwise stays at its
            // previous value.
            if (collisions.IsOffTrack == true && collisions.RightTurn == true) {
                SplineInfo nextNodeNeighbourData = null;
                MapNode next = manager.currentNode;
                TrackCorrectionEnabled = true;

                if (currentSpline == 0) {
                    if (collisions.DangerZoneLevel == 0) {
                        nextSpline = 2;
                    } else if (collisions.DangerZoneLevel == 1) {
                        nextSpline = 1;
                    }
                }
                if (currentSpline == 1) {
                    if (collisions.DangerZoneLevel == 0) {
                        nextSpline = 2;
                    } else if (collisions.DangerZoneLevel == 2) {
                        nextSpline = 0;
                    }
                }
                if (currentSpline == 2) {
                    if (collisions.DangerZoneLevel == 1) {
                        nextSpline = 1;
                    } else if (collisions.DangerZoneLevel == 2) {
                        nextSpline = 0;
                    }
                }
                if (currentSpline != nextSpline) {
                    // Jumping two lanes from lane 2 converts pos through lane 1; from lane 0 the
                    // distance is kept.
                    if (Mathf.Abs(currentSpline - nextSpline) == 2) {
                        if (currentSpline == 2) {
                            pos = GetRelativeDistance(ref nextNodeNeighbourData, ref next, pos, 1);
                        }
                    } else {
                        pos = GetRelativeDistance(ref nextNodeNeighbourData, ref next, pos, nextSpline);
                    }

                    currentSpline = nextSpline;
                }

                CorrectionNode = SingletonBehaviour<WorldManager>.Instance.currentNode;

            } else {

                NextAction = Action.None;
                if (!GameManager.IsBonusLevel) {
                    Audio.Instance.PlayJump(1.4f);
                    if (!SingletonBehaviour<WorldManager>.Instance.DisableAnimations) {
                        _animation.PlayRight();
                    }
                    if (transform.position.y > 0.3f)
                        SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.AirChangeLine);
                }
                changingSplineTimeLeft = changingSplineTime;
                // Clamped to lanes 0 to 2; moving right from lane 2 cancels the move and becomes a
                // partial block, unless an exit is available.
                nextSpline = Mathf.Clamp(currentSpline + 1, 0, 2);
                CameraLookAtSpline = nextSpline;
                changing = splineChangeDirection.right;
                if (isJumping == false) {
                    isSideJumpVertical = true;
                } else {
                    isSideJumpVertical = false;
                }
                if (currentSpline == nextSpline) {
                    changingSplineTimeLeft = 0;
                    if (CanChangeWay == false) {
                        IsSideJumpBlocked = true;
                    }
                }
                // If virtual Ways
                if (CanChangeWay && virtualSplineNum == 1) {
                    IsOnVirtualSpline = false;
                    currentSpline = 2;
                    CanChangeWay = false;
                    IsWayChanged = true;
                    TrackCorrectionEnabled = true;
                    CorrectionNode = SingletonBehaviour<WorldManager>.Instance.currentNode;
                    changingSplineTimeLeft = changingSplineTime;
                }
            }
        } else {
            NextAction = Action.MoveRight;
        }
    }
    /// <summary>
    /// Transfers character vertically to fly.
    /// </summary>
    public void StartFly() {
        // Flying starts from the lowest level, 0.6, with a half-height collider at a fixed speed
        // of 12. The old speed is kept as the target, and a countdown of -1 lets the idle branch
        // of UpdateChangeSpline run at once.
        _animation.IsOnAlternateSurface = false;
        if (isJetPack) {
            jetPackUsed = false;
            jetPackTimer = 0;
        }
        PlaneShadow.renderer.enabled = false;
        TrackCorrectionEnabled = false;
        collisions.IsOffTrack = false;
        isJumping = false;
        isRolling = false;
        SetOrientation(true);

        Camera.main.GetComponent<SmoothFollow>().MoveHigher();
        _animation.PlayFly();
        _height = 0.6f;
        verticalPosition = 0.6f;
        virtualSplineNum = 0;
        NextAction = Action.None;
        changingSplineTimeLeft = -1;
        splineSwap = false;
        ColliderHeight(true);
        _targetSpeed = speed;
        speed = 12f;
    }

    /// <summary>
    /// Transfers character vertically to run.
    /// </summary>
    public void StartRun(bool isRespawn) {
        _animation.IsOnAlternateSurface = false;

        SetOrientation(false);
        // After a bonus level, the character falls in from 6 units up with zero force; on respawn
        // it simply resumes running. Both restart at distance 5 and block input until grounded.
        if (isRespawn == false) {
            _animation.PlaySalto();
            Camera.main.transform.localRotation = cameraDefaultRotation;
            _height = 6.0f;
            verticalPosition = 6.0f;
            prevVerticalPosition = verticalPosition;
            verticalForce = 0;
            isGrounded = false;
            ColliderHeight(false);
            NextAction = Action.None;

        } else {
            _animation.StopIdle();
            _animation.PlayRun();
            IsBlocked = false;
        }
        TrackCorrectionEnabled = false;
        collisions.IsOffTrack = false;

        PlaneShadow.renderer.enabled = true;
        virtualSplineNum = 0;

        changingSplineTimeLeft = -1;
        splineSwap = false;
        pos = 5.0f;
        IsReseting = true;
    }

    /// <summary>
    /// Stops the player character.
    /// </summary>
    public void Stop() {
        speed = 0;
    }
    /// <summary>
    /// Restore character after the first death.
    /// </summary>
    public void Revive() {
        // Spends one diamond and saves it, then respawns with the difficulty's starting speed as
        // both speed and target.
        UserData.upgradeLevel_diamonds -= 1;
        UserData.Save();
        TrackCorrectionEnabled = false;
        collisions.IsOffTrack = false;
        ImmportalParticles.gameObject.SetActiveRecursively(true);
        SingletonBehaviour<CharacterManager>.Instance.PlayRespawnEffect();
        ImmportalParticles.Play();
        _targetSpeed = speed;
        IsDead = false;
        Camera.main.GetComponent<SmoothFollow>().type = SmoothFollow.ECameraType.Standard;
        Respawn();
        SingletonBehaviour<CharacterManager>.Instance.RemoveImmortal();
        _animation.Revive();
        speed = initSpeed[UserData.difficultyLevel];
        _defaultSpeed = speed;
        _targetSpeed = speed;
    }
    /// <summary>
    /// Plays the death effect, hides the shadow and schedules the restart.
    /// </summary>
    public void Restart() {
        SingletonBehaviour<CharacterManager>.Instance.PlayOnDie();
        PlaneShadow.renderer.enabled = false;
        // Invoked by name one second later, so the death animation and effects can play first.
        Invoke("QuickRestart", 1f);
    }
    /// <summary>
    /// Plays the UFO sequence, then respawns or returns to the menu.
    /// </summary>
    /// <returns>The corountine Enumerator</returns>
    IEnumerator Reset() {
        SingletonBehaviour<CharacterManager>.Instance.StartUfo();
        // Polls once per frame until the UFO sequence ends.
        while (SingletonBehaviour<CharacterManager>.Instance.IsUfoPlaying()) {
            IsUfoPlaying = true;
            yield return 0;
        }
        IsUfoPlaying = false;
        if (Debug_Restart == true) {
            _targetSpeed = _defaultSpeed;
            Respawn();
        } else {
            GameManager.LoadMenu();
        }
    }
    /// <summary>
    /// Offers a revive if diamonds are left, otherwise returns to the menu.
    /// </summary>
    public void QuickRestart() {

        // A revive is offered only while diamonds remain.
        if (UserData.upgradeLevel_diamonds > 0) {
            Hud.ShowReviveScreen();
        } else {
            GameManager.LoadMenu();
        }
    }
    /// <summary>
    /// Respawn character and clears obstacles.
    /// </summary>
    public void Respawn() {
        SingletonBehaviour<CharacterManager>.Instance.Life = SingletonBehaviour<CharacterManager>.Instance.MaxLife;
        Hud.UpdatePlayerStats(false, SingletonBehaviour<CharacterManager>.Instance.MaxLife, SingletonBehaviour<CharacterManager>.Instance.MaxLife);

        // Strange but Hp bar isn't sync 
        Hud.ResetHeartBar();

        // Clearing contacts keeps stale collision flags from blocking the character again right
        // after respawn.
        collisions.CleanCollisions();
        SingletonBehaviour<GameManager>.Instance.Respawn();
        Camera.main.GetComponent<SmoothFollow>().MoveHigher();
    }
    /// <summary>
    /// Toggles character half-sizing.
    /// </summary>
    /// <param name="half">Should the character change his size.</param>
    void ColliderHeight(bool half) {
        if (half) {
            // Half height spans 0.9 around 0.4, so the bottom sits at -0.05. Full height spans 1.7
            // around 0.85, with the bottom at 0. The trigger object is scaled to match.
            GetComponent<CapsuleCollider>().height = 0.9f;
            GetComponent<CapsuleCollider>().center = new Vector3(0, 0.4f, 0);
            Triggers.transform.localScale = new Vector3(1, 0.5f, 1); ;
        } else {
            GetComponent<CapsuleCollider>().height = 1.7f;
            GetComponent<CapsuleCollider>().center = new Vector3(0, .8f + 0.05f, 0);
            Triggers.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    /// <summary>
    /// Toggles in-game player colliders enabled.
    /// </summary>
    /// <param name="enabled">If set to <c>true</c> colliders enabled.</param>
    public void SetColliders(bool enabled) {
        Triggers.SetActiveRecursively(enabled);
        // Disabling also clears recorded contacts, so no stale flags remain.
        if (!enabled) {
            collisions.CleanCollisions();
        }
    }
    /// <summary>
    /// Sets the player character orientation.
    /// </summary>
    /// <param name="bonus">Should character orientation should be set to bonus level.</param>
    void SetOrientation(bool bonus) {
        if (bonus) {
            offsetPosition = Vector3.zero;
            // Bonus levels tilt the model 45 degrees forward; the running pose and offset are
            // restored from values captured at start.
            CharacterModelBox.localRotation = Quaternion.AngleAxis(45, Vector3.right);
        } else {
            offsetPosition = orginalPosition;
            CharacterModelBox.localRotation = orginalRotation;
        }
    }
    /// <summary>
    /// Reset the character state and settings.
    /// </summary>
    public void ResetPosition() {
        SplineInfo nextNodeNeighbourData = null;
        MapNode next = manager.currentNode;
        // Places the character on the middle lane at the current distance. It sets the transform
        // directly, keeps verticalPosition, and may advance the node through GetCurrentData.
        currentSpline = 1;
        trackRotation = GetCurrentRotation(ref nextNodeNeighbourData, ref next, pos);
        transform.rotation = trackRotation;
        positionOnSpline = GetCurrentData(ref nextNodeNeighbourData, ref next);
        verticalForce = 0;
        isRolling = false;
        transform.position = positionOnSpline + transform.rotation * new Vector3(0, verticalPosition, 0);
        Camera.main.GetComponent<SmoothFollow>().ResetPosition();
    }
    /// <summary>
    /// Switches the player to the virtual lanes at a triple road crossing.
    /// </summary>
    void OnTrippleRoadCross() {
        IsOnVirtualSpline = true;
        // Lines virtual lanes up with the real ones around the reference lane: with reference 1,
        // lanes 0, 1 and 2 become -1, 0 and 1.
        virtualSplineNum = -virtualReferenceSpline + currentSpline;
    }
    /// <summary>
    /// Change character settings to current node.
    /// </summary>
    void OnNodeChange() {
        // Virtual lanes last only until the end of the node they began on.
        if (IsOnVirtualSpline) {
            IsOnVirtualSpline = false;
        }
        if (IsWayChanged) {
            currentSpline = 1;
        }
        IsWayChanged = false;
    }
    /// <summary>
    /// Setup flag for Wrong Way flow.
    /// </summary>
    void OnExitTriggerEnter() {
        // While set, a move past the outer virtual lane (-1 going left or 1 going right) leaves
        // the crossing instead of being refused.
        CanChangeWay = true;   
    }
    /// <summary>
    /// Clears flag for Wrong Way flow.
    /// </summary>
    void OnExitTriggerExit() {
        CanChangeWay = false;
    }
    /// <summary>
    /// Stops the idle animation and starts running.
    /// </summary>
    public void PlayRunAnimation() {
        _animation.StopIdle();
        _animation.PlayRun();
    }

}
