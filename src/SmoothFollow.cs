/*
 * Moves a camera that trails the player, working in LateUpdate by camera type. The follow modes
 * take a point behind and above the target, move it to the player's spline position, damp toward
 * it, and slerp toward the player's rotation times an offset and a bonus tilt. Timers set by
 * MoveLower, MoveHigher, SetCameraType and SpeedLevel ease height, distance and speed-up offset
 * along a cosine curve. Shake coroutines write ShakeVector, which the LateUpdate follow branches
 * and ResetPosition add to the position. SmoothTranspose runs the intro move and ends by switching
 * to Standard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SmoothFollow : MonoBehaviour
{
    public enum ECameraType {
        Standard,
        LowerCamera,
        SonicFollow,
        SonicEnd,
        Death,
        MenuCamera
    }

    /// <summary>
    /// Picks the LateUpdate branch: Death only rotates, and MenuCamera leaves the transform alone.
    /// </summary>
    public ECameraType type = ECameraType.Standard;
    [SerializeField]
    private float distance = 3.0f;
    [SerializeField]
    private float height = 1.0f;
    [SerializeField]
    private float fallDownDistance = 3.5f;
    [SerializeField]
    private float fallDownHeight = 0.13f;
    [SerializeField]
    private float damping = 5.0f;
    [SerializeField]
    private float rotationDamping = 2.0f;
    public float HeightChangeSpeed = 10.0f;
    /// <summary>
    /// Duration, in seconds, used as the divisor for height easing in Standard and SonicEnd.
    /// </summary>
    public float heightChangeTime = 3.0f;
    public Vector3 OffsetRotation = Vector3.zero;
    /// <summary>
    /// Counts down in LateUpdate; a height or distance transition runs only while it is above zero.
    /// </summary>
    private float _heightChangeTimer = 0;

    /// <summary>
    /// Last tpPosition, kept to derive _velocity each frame.
    /// </summary>
    private Vector3 _prevPosition = Vector3.zero;

    [SerializeField]
    private Transform target = null;
    [SerializeField]
    private Vector3 targetLookAtOffset;
    [SerializeField]
    private Vector3 bumperRayOffset = new Vector3();
    public Quaternion startRotation = Quaternion.identity;
    /// <summary>
    /// Extra tilt applied last in the rotation product, eased between identity and a 30 degree turn
    /// about -x.
    /// </summary>
    public Quaternion BonusRotation = Quaternion.identity;
    public Quaternion CurrentRotation = Quaternion.identity;
    public float bonusDistance = 8.3f;
    public float bonusHeight = 7.5f;
    /// <summary>
    /// Rebuilt at the end of every LateUpdate, whatever the type.
    /// </summary>
    public Vector3 CameraGroundPosition = Vector3.zero;
    public float _velocity = 0;
    private float currentVelocity = 0;

    public float BonusHeightChangeTime = 3;
    /// <summary>
    /// Current back distance, eased toward distance or bonusDistance by the timers.
    /// </summary>
    private float currentDistnace = 0;
    public float targetHeight = 0;
    public int EffectSpeedPerLevel = 10;
    public int EmmisionRatePerLevel = 10;
    private PlayerMove _player;
    public ParticleSystem SpeedEffect = null;
    /// <summary>
    /// Kept within 0..3 by the SpeedLevel setter.
    /// </summary>
    public int _speedLevel = 0;
    private float _speedLevelTimer = 0;
    /// <summary>
    /// Replaced in Start by the particle system's own values, which act as level-0 baselines.
    /// </summary>
    private float _effectStartSpeed = 30;
    private float _effectStartEmmisionRate = 40;
    public float SpeedLevelTime = 1.0f;
    /// <summary>
    /// Starting value for the speed-up distance easing, captured when the level changes.
    /// </summary>
    private float speedUpDistance = 0;
    public float speedUpInterval = 2;
    /// <summary>
    /// Extra back distance that eases to speedUpInterval * SpeedLevel, e.g. 2 * 3 = 6 units at the
    /// top level.
    /// </summary>
    private float currentSpeedUpDistance = 0;
    private Vector3 wantedPosition = Vector3.zero;
    /// <summary>
    /// Damped camera position before shake; it stops updating while the player is dead.
    /// </summary>
    public Vector3 tpPosition = Vector3.zero;
    public Quaternion tpRotation = Quaternion.identity;

    /// <summary>
    /// Shake amplitude factor after each full sine cycle, so amplitudes halve.
    /// </summary>
    private float decreasePercentage = 0.5f;
    private float shakeSpeed = 55f;
    /// <summary>
    /// Number of sine cycles CameraShake plays before stopping.
    /// </summary>
    private float numberOfShakes = 3f;
    private Vector3 ShakeVector = Vector3.zero;
    public bool IsShaking = false;
    private Vector3 lookAtPosition = Vector3.zero;

    public float ConstShakeSpeed = 55f;
    public float ConstShakeDistance = 0.8f;

    /// <summary>
    /// Distance starts at its configured value, and the speed effect stays hidden until
    /// SmoothTranspose ends.
    /// </summary>
    void Awake()
    {
        currentDistnace = distance;
        SpeedEffect.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // LateUpdate reads _player on every path, so it must be set before the first LateUpdate.
        _player = SingletonBehaviour<PlayerMove>.Instance;
        startRotation = Quaternion.Euler(OffsetRotation);
        _prevPosition = transform.position;
        _effectStartSpeed = SpeedEffect.startSpeed;
        _effectStartEmmisionRate = SpeedEffect.emissionRate;
    }

    /// <summary>
    /// Looks up the spline info for the node, stores it into data, and samples a position at the
    /// player's geometry, look-at spline and progress. The success flag is ignored.
    /// </summary>
    Vector3 GetCurrentData(ref SplineInfo data, ref MapNode mn)
    { 
        bool ok = true;
        data = SplineManager.I[mn];
        return data.getPos(_player.selectedGeometry, _player.CameraLookAtSpline, _player.pos, out ok);
    }

    /// <summary>
    /// Stores the node's spline info into data and returns the rotation at the player's progress,
    /// relative to the node's scene object.
    /// </summary>
    Quaternion GetCurrentRotation(ref SplineInfo data, ref MapNode mn)
    {
        data = SplineManager.I[mn];

        return data.getRotation(_player.selectedGeometry, _player.CameraLookAtSpline, _player.pos, mn.RelatedNode.transform);
    }

    /// <summary>
    /// Setting the level saves the current offset as the new start, restarts the ease timer and
    /// raises particle speed and emission linearly. With a start speed of 30 and 10 per level,
    /// level 2 gives 50. Setting it again at 3 still restarts the timer.
    /// </summary>
    public int SpeedLevel
    {
        get { return _speedLevel; }
        set
        {
            speedUpDistance = currentSpeedUpDistance;
            _speedLevelTimer = SpeedLevelTime;
            _speedLevel = Mathf.Clamp(value, 0, 3);
            SpeedEffect.startSpeed = _effectStartSpeed + _speedLevel * EffectSpeedPerLevel;
			SpeedEffect.emissionRate = _effectStartEmmisionRate + _speedLevel * EmmisionRatePerLevel;
        }
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            SpeedLevel++;
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            SpeedLevel--;
        }
    }


    // LateUpdate is called after Update each frame
    public void LateUpdate()
    {
        if(type == ECameraType.Standard)
        {
            // Progress goes 0 to 1 as the timer runs down, and (1 - cos(pi*p))/2 maps it to an
            // eased factor, e.g. p = 0.5 gives 0.5. Each frame lerps from the current value, and
            // the factor reaches 1, so height lands on targetHeight.
            if (_heightChangeTimer > 0)
            {
                _heightChangeTimer -= Time.deltaTime;
                float progress = 1 - _heightChangeTimer / heightChangeTime;
                float smooth = (-Mathf.Cos(Mathf.PI * progress) + 1) / 2;
                height = Mathf.Lerp(height, targetHeight, smooth);
                currentDistnace = Mathf.Lerp(currentDistnace, distance, smooth);
                BonusRotation = Quaternion.Lerp(BonusRotation, Quaternion.identity, smooth);
            }
            // Eases the speed-up distance from the saved start to the level target, then stores
            // the result so the next level change starts from it.
            if(_speedLevelTimer > 0)
            {
                _speedLevelTimer -= Time.deltaTime;
                float progress = 1 - _speedLevelTimer / SpeedLevelTime;
                currentSpeedUpDistance = Mathf.Lerp(speedUpDistance, speedUpInterval * SpeedLevel, (-Mathf.Cos(Mathf.PI * progress) + 1) / 2);
                if (_speedLevelTimer <= 0)
                {
                    speedUpDistance = currentSpeedUpDistance;
                }
            }
            // During the bonus level a fixed fall-down height and distance replace the normal
            // offsets and the speed-up offset.
            if (!SingletonBehaviour<WorldManager>.Instance.BonusLevelEnabled)
            {
                wantedPosition = target.TransformPoint(0, height, -(currentDistnace + currentSpeedUpDistance));
            }
            else
            { 
                wantedPosition = target.TransformPoint(0, fallDownHeight, -fallDownDistance);
            }
            // Keeps the offset measured from the target but bases it on the player's spline
            // position.
            wantedPosition = _player.worldPositionOnSpline + (wantedPosition - target.transform.position);
            // Moves a fixed share of the gap each frame, e.g. damping 5 at 0.016 s closes 8%.
            wantedPosition = Vector3.Lerp(tpPosition, wantedPosition, Time.deltaTime * damping);
            if (!_player.IsDead) tpPosition = wantedPosition;

            // Divides by Time.deltaTime; a zero delta (time scale 0) gives a velocity of 0.
            currentVelocity = Time.deltaTime > 0 ? (tpPosition - _prevPosition).magnitude / Time.deltaTime : 0;
            _prevPosition = tpPosition;
            _velocity = currentVelocity;

            // Shake is added after damping so it never feeds back into tpPosition or the velocity.
            transform.position = tpPosition + ShakeVector;
            transform.localRotation = Quaternion.Slerp(transform.localRotation, SingletonBehaviour<PlayerMove>.Instance.transform.localRotation * startRotation * BonusRotation, Time.deltaTime * rotationDamping);
        }
        else if(type == ECameraType.SonicFollow)
        {
            // Eases height and distance toward the bonus values over BonusHeightChangeTime. The
            // tilt is lerped from identity each frame, so it follows the eased factor directly.
            if (_heightChangeTimer > 0)
            {
                _heightChangeTimer -= Time.deltaTime;
                float progress = 1 - (_heightChangeTimer / BonusHeightChangeTime);
                float smooth = (-Mathf.Cos(Mathf.PI * progress) + 1) / 2;
                height = Mathf.Lerp(height, bonusHeight, smooth);
                currentDistnace = Mathf.Lerp(currentDistnace, bonusDistance, smooth);
                BonusRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.AngleAxis(30, -Vector3.right), smooth);
            }
            if (_speedLevelTimer > 0)
            {
                _speedLevelTimer -= Time.deltaTime;
                float progress = 1 - _speedLevelTimer / SpeedLevelTime;
                currentSpeedUpDistance = Mathf.Lerp(speedUpDistance, speedUpInterval * SpeedLevel, (-Mathf.Cos(Mathf.PI * progress) + 1) / 2);
                if (_speedLevelTimer <= 0)
                {
                    speedUpDistance = currentSpeedUpDistance;
                }
            }
            wantedPosition = target.TransformPoint(0, height, -(currentDistnace + currentSpeedUpDistance));
            wantedPosition = _player.worldPositionOnSpline + (wantedPosition - target.transform.position);
            wantedPosition = Vector3.Lerp(tpPosition, wantedPosition, Time.deltaTime * damping);
            if (!_player.IsDead) tpPosition = wantedPosition; 

            currentVelocity = Time.deltaTime > 0 ? (tpPosition - _prevPosition).magnitude / Time.deltaTime : 0;
            _prevPosition = tpPosition;
            _velocity = currentVelocity;

            // This branch writes localPosition, unlike Standard.
            transform.localPosition = tpPosition + ShakeVector;
            transform.localRotation = Quaternion.Slerp(transform.localRotation, SingletonBehaviour<PlayerMove>.Instance.transform.localRotation * startRotation * BonusRotation, Time.deltaTime * rotationDamping);
        }
        else if(type == ECameraType.SonicEnd)
        {
            // Reverses the bonus move: distance goes from bonusDistance back to distance and the
            // tilt back to identity. There is no spline re-anchoring or bonus-level check here.
            if (_heightChangeTimer > 0)
            {
                _heightChangeTimer -= Time.deltaTime;
                float progress = 1 - _heightChangeTimer / heightChangeTime;
                float smooth = (-Mathf.Cos(Mathf.PI * progress) + 1) / 2;
                height = Mathf.Lerp(height, targetHeight, smooth);
                currentDistnace = Mathf.Lerp(bonusDistance, distance, smooth);
                BonusRotation = Quaternion.Lerp(Quaternion.AngleAxis(30, -Vector3.right), Quaternion.identity, smooth);
            }
            if (_speedLevelTimer > 0)
            {
                _speedLevelTimer -= Time.deltaTime;
                float progress = 1 - _speedLevelTimer / SpeedLevelTime;
                currentSpeedUpDistance = Mathf.Lerp(speedUpDistance, speedUpInterval * SpeedLevel, (-Mathf.Cos(Mathf.PI * progress) + 1) / 2);
                if (_speedLevelTimer <= 0)
                {
                    speedUpDistance = currentSpeedUpDistance;
                }
            }

            wantedPosition = target.TransformPoint(0, height, -(currentDistnace + currentSpeedUpDistance));
            wantedPosition = Vector3.Lerp(tpPosition, wantedPosition, Time.deltaTime * damping);
            if (!_player.IsDead) tpPosition = wantedPosition;
            
            currentVelocity = Time.deltaTime > 0 ? (tpPosition - _prevPosition).magnitude / Time.deltaTime : 0;
            _prevPosition = tpPosition;
            _velocity = currentVelocity;

            transform.localPosition = tpPosition + ShakeVector;
            transform.localRotation = Quaternion.Slerp(transform.localRotation, SingletonBehaviour<PlayerMove>.Instance.transform.localRotation * startRotation * BonusRotation, Time.deltaTime * rotationDamping);
        }
        else if (type == ECameraType.Death)
        {
            // Position is left as is; the camera only turns to look at the target.
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.LookRotation((target.position - transform.position).normalized, target.up), Time.deltaTime * rotationDamping);
        }
        else if(type == ECameraType.MenuCamera)
        {
            
        }
        // A point on the spline behind the player, currentDistnace back along its forward.
        CameraGroundPosition = _player.worldPositionOnSpline - _player.transform.forward * currentDistnace;
    }

    /// <summary>
    /// Places the camera at once, with no damping, using height -2 normally or 0 in the bonus
    /// level. It also zeroes the velocity and copies the player's world rotation.
    /// </summary>
    public void ResetPosition()
    {
        if (type == ECameraType.MenuCamera)
            return;
        if (!SingletonBehaviour<WorldManager>.Instance.BonusLevelEnabled)
        {
            wantedPosition = target.TransformPoint(0, -2, -distance);
        }
        else
        { 
            wantedPosition = target.TransformPoint(0, 0, -fallDownDistance);
        }
        tpPosition = wantedPosition;
        currentVelocity = 0;
        _velocity = currentVelocity;
        transform.localPosition = tpPosition + ShakeVector;
        transform.rotation = SingletonBehaviour<PlayerMove>.Instance.transform.rotation;
    }
    
    /// <summary>
    /// The coroutine is started by name so a running shake can be stopped by name and started
    /// fresh.
    /// </summary>
    public void ShakeCamera(float shakeDistance)
    {
        StopCoroutine( "CameraShake" );
        StartCoroutine( "CameraShake", shakeDistance );
    }

    /// <summary>
    /// Offsets along the camera's right axis by a sine wave. Each time the phase passes 2*pi the
    /// amplitude halves and one shake is used up, e.g. 1, 0.5, 0.25, then it ends. Time.time
    /// follows the time scale, so a pause freezes it. If the player died meanwhile, the camera
    /// switches to Death.
    /// </summary>
    public IEnumerator CameraShake(float shakeDistance)
    {
        float hitTime = Time.time;
        Vector3 originalPosition = transform.localPosition;
        float shakeCounter = numberOfShakes;
        IsShaking = true;
        while(shakeCounter > 0)
        {
            float timer = (Time.time - hitTime) * shakeSpeed;
            ShakeVector = transform.right * Mathf.Sin(timer) * shakeDistance;
            if(timer > Mathf.PI * 2)
            {
                hitTime = Time.time;
                shakeDistance *= decreasePercentage;
                shakeCounter--;
            }
            yield return 0;
        }
        if(_player.IsDead)
            type = ECameraType.Death;
        ShakeVector = Vector3.zero;
        IsShaking = false;
    }

    /// <summary>
    /// Loops until stopped by name, rolling the camera about its own up axis by sin(phase)/3.5
    /// degrees each frame, with the phase running five times faster than CameraShake.
    /// </summary>
    public IEnumerator CameraShakeConst(float shakeDistance)
    {
        float hitTime = Time.time;
        Quaternion orginalRotation = transform.localRotation;
        IsShaking = true;
        while (true)
        {
            float timer = (Time.time - hitTime) * shakeSpeed * 5;
            transform.RotateAround(this.transform.position, transform.rotation * Vector3.up, Mathf.Sin(timer) / 3.5f);
            if(timer > Mathf.PI * 2)
            {
                hitTime = Time.time;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Any constant shake is stopped first, so enabling twice never runs two loops.
    /// </summary>
    public void ConstantShake(bool enabled)
    {
        StopCoroutine("CameraShakeConst");
        IsShaking = false;
        if (enabled)
        {
            StartCoroutine("CameraShakeConst", 0.2f);
        }
    }


    /// <summary>
    /// The duration shrinks by a quarter of PlayerSpeed, e.g. 3 - 4*0.25 = 2 s. At zero or less no
    /// easing runs.
    /// </summary>
    public void MoveLower()
    {
        targetHeight = 2.5f;
        _heightChangeTimer = heightChangeTime - PlayerMove.PlayerSpeed * 0.25f;
    }
    public void MoveHigher()
    {
        targetHeight = 3.25f;
        _heightChangeTimer = heightChangeTime - PlayerMove.PlayerSpeed * 0.25f;
    }

    /// <summary>
    /// Only Standard, SonicFollow and SonicEnd are handled; other types leave the state unchanged.
    /// </summary>
    public void SetCameraType(ECameraType newType)
    { 
        switch(newType)
        {
            case ECameraType.Standard:
               
                targetHeight = 3.25f;
                // Standard eases with heightChangeTime as its divisor, so a 2 s timer with
                // heightChangeTime 3 starts progress at 1/3.
                _heightChangeTimer = 2;
                Camera.main.fieldOfView = 80;
                type = newType;
				break;
            case ECameraType.SonicFollow:
                currentDistnace = distance;
                // E.g. 3 * 3.5 - 4 = 6.5 s when heightChangeTime is 3 and PlayerSpeed is 4.
                BonusHeightChangeTime = (heightChangeTime * 3.5f - PlayerMove.PlayerSpeed);
                _heightChangeTimer = BonusHeightChangeTime;
                type = newType;
                break;
            case ECameraType.SonicEnd:
                targetHeight = 2.5f;
                _heightChangeTimer = 2;
                type = newType;
                break;
        }
    }
    
    public void SetStartCamera()
    {
        StartCoroutine(SmoothTranspose());
    }

    /// <summary>
    /// For one second, turns the camera's yaw toward the player, keeping pitch and roll, and keeps
    /// tpPosition on the camera so the approach starts from there. The approach then ramps damping
    /// up from zero and loops until the camera is within 2 units and 1 degree of its goal. Finally
    /// it starts the run, HUD, audio and Standard mode.
    /// </summary>
    IEnumerator SmoothTranspose()
    {
        float timer = 6;
        wantedPosition = target.TransformPoint(0, height, -(currentDistnace + currentSpeedUpDistance));
        wantedPosition = _player.worldPositionOnSpline + (wantedPosition - target.transform.position);
        float startDistance = (wantedPosition - transform.position).magnitude;
        float distanceDiff = float.MaxValue;
        float rotationDiff = float.MaxValue;
        float fovDiff = float.MaxValue;
        float waitTime = 1;
        float waitTmer = waitTime;
        while (waitTmer > 0)
        {
            float progress = 1 - waitTmer / waitTime;
            float smooth = (-Mathf.Cos(Mathf.PI * progress) + 1) / 2;
            waitTmer -= Time.deltaTime;
            Vector3 lookForward = _player.transform.position - transform.position;
            lookForward.Normalize();
            transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, Quaternion.LookRotation(lookForward, Vector3.up).eulerAngles.y, transform.rotation.eulerAngles.z));
            tpPosition = transform.position;
            yield return 0;
        }
        StartCoroutine(FovChange());
        float newDamping = 0;
        float newRotationDamping = 0;
        while (rotationDiff > 1 || distanceDiff > 2)
        {
            // Damping rises from 0 toward its set value, so the approach starts slowly.
            newDamping = Mathf.Lerp(newDamping, damping, Time.deltaTime * 10);
            Vector3 goalPosition = target.TransformPoint(0, height, -(currentDistnace + currentSpeedUpDistance));
            goalPosition = _player.worldPositionOnSpline + (goalPosition - target.transform.position);
            wantedPosition = Vector3.Lerp(tpPosition, goalPosition, Time.deltaTime * newDamping);
            if (!_player.IsDead) tpPosition = wantedPosition;

            currentVelocity = Time.deltaTime > 0 ? (tpPosition - _prevPosition).magnitude / Time.deltaTime : 0;
            _prevPosition = tpPosition;
            _velocity = currentVelocity;
           
            transform.position = tpPosition;
            distanceDiff = (transform.position - goalPosition).magnitude;
            newRotationDamping = Mathf.Lerp(newRotationDamping, rotationDamping, Time.deltaTime * 5);
            transform.localRotation = Quaternion.Slerp(transform.localRotation, SingletonBehaviour<PlayerMove>.Instance.transform.localRotation * startRotation, Time.deltaTime * newRotationDamping);
            rotationDiff = Quaternion.Angle(transform.localRotation, SingletonBehaviour<PlayerMove>.Instance.transform.localRotation * startRotation);
            yield return 0;
        }

        SpeedEffect.gameObject.SetActive(true);
        SingletonBehaviour<CharacterManager>.Instance.OnRunStart();
        Hud.UpdateHud();
        Hud.ShowHud();
        Audio.Instance.AudienceSound.Play();
        type = ECameraType.Standard;
    }

    /// <summary>
    /// Steps once per frame for about half a second of scaled time.
    /// </summary>
    IEnumerator FovChange()
    {
        float waitTime = 0.5f;
        float waitTmer = waitTime;
        while (waitTmer > 0)
        {
            waitTmer -= Time.deltaTime;
            float progress = 1 - (waitTmer / waitTime);
            float smooth = (-Mathf.Cos(Mathf.PI * progress) + 1) / 2;
            yield return 0;
        }
    }
}
