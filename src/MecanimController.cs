/*
 * Drives the character's Animator through bool and float parameters. The Play methods set a
 * parameter, and Update clears it once the animator settles in a state with the matching tag, so
 * each request acts once. While the animator is in a transition, Update instead clears Death,
 * raises Jump again for a queued double jump and raises OnRollEnd once when leaving a roll. The
 * chosen character from CharacterManager is held at zero local position outside the Run state, and
 * at zero local pose during transitions.
 */
using UnityEngine;
public class MecanimController : MonoBehaviour
{
    public RuntimeAnimatorController Controller;

    public float jumpType;

    public bool IsOnAlternateSurface;

    public delegate void AnimationEventDelegate();

    public event AnimationEventDelegate OnRollEnd;

    /// <summary>
    /// The setter keeps the Animator's Roll parameter and the cached flag in step; reads use the
    /// cache.
    /// </summary>
    private bool IsAnimatorRoll
    {
        get
        {
            return _isAnimatorRoll;
        }
        set
        {
            _animator.SetBool("Roll", value);
            _isAnimatorRoll = value;
        }
    }

    private Animator _animator;
    private AnimatorStateInfo _state;
    private AnimatorStateInfo _nextState;
    private AnimatorStateInfo _prevState;
    private bool _isAnimatorRoll;
    /// <summary>
    /// True once OnRollEnd has fired for the latest roll; PlayRoll sets it back to false.
    /// </summary>
    private bool _isRollFinished = true;
    private bool _doDoubleJump;

    // Use this for initialization
    void Start ()
    {
        _animator = GetComponentInChildren<Animator>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The animator is looked up again if Start did not find one.
        if (_animator == null)
        {
            _animator = GetComponentInChildren<Animator>();
        }

        // Parameters are cleared only outside transitions, once the current state's tag shows that
        // the request took effect.
        if (!_animator.IsInTransition(0))
        {
            _state = _animator.GetCurrentAnimatorStateInfo(0);

            if (_state.IsTag("Jump"))
            {
                _animator.SetBool("Jump", false);
                _animator.SetBool("Left", false);
                _animator.SetBool("Right", false);
            }
            else if (_state.IsTag("Side"))
            {
                _animator.SetBool("Left", false);
                _animator.SetBool("Right", false);
            }
            else if (_state.IsTag("Hit"))
            {
                    _animator.SetBool("Hit", false);
            }
            else if (_state.IsTag("Roll"))
            {
                IsAnimatorRoll = false;
            }
            if (!_state.IsTag("Run"))
            {
                CharacterManager.Instance.chosenCharacter.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            _nextState = _animator.GetNextAnimatorStateInfo(0);

            if (_nextState.IsName("Base Layer.Death"))
            {
                _animator.SetBool("Death", false);
            }

            if (_doDoubleJump)
            {
                _doDoubleJump = false;
                _animator.SetBool("Jump", true);
            }

            // Fires OnRollEnd once per roll. The transition must lead away from Roll, the roll
            // must still be unfinished, and the branch above must already have cleared the Roll
            // parameter.
            if (!_nextState.IsTag("Roll") && !_isRollFinished && !IsAnimatorRoll)
            {

                    if (_nextState.IsTag("Jump"))
                    {
                        Debug.Log("JumpState NEX");
                    }

                    if (_state.IsTag("Jump"))
                    {
                        Debug.Log("JumpState NOW");
                    }

                    Debug.Log("StartROllEnd");
                    OnRollEnd();
                    _isRollFinished = true;
            }

            CharacterManager.Instance.chosenCharacter.transform.localPosition = Vector3.zero;
            CharacterManager.Instance.chosenCharacter.transform.localRotation = Quaternion.identity;

        }
	}

    private void ClearParams()
    {
        IsAnimatorRoll = false;
        _animator.SetBool("Left", false);
        _animator.SetBool("Right", false);
        _animator.SetBool("Death", false);
        _animator.SetBool("Fly", false);
    }

    public void StopIdle()
    {
        _animator = GetComponentInChildren<Animator>();
        _animator.SetBool("Idle", false);
    }

    private float currentSpeed = 0;


    public float speedFactor = 0.05f;
    public void SpeedUp()
    {
        // Adds speedFactor on each call, clamped to 1; with 0.05, twenty calls reach full speed.
        // Revive resets it to 0.
        currentSpeed = Mathf.Clamp01(currentSpeed + speedFactor);
        _animator.SetFloat("Speed", currentSpeed);
    }

    private void SetJump()
    {
        ClearParams();
        _animator.SetFloat("JumpType", jumpType);
        _animator.SetBool("Jump", true);

        // If the animator is already in a Jump state, Update clears Jump at once, so the request
        // is queued and raised again during the next transition as a double jump.
        if (!_animator.IsInTransition(0))
        {
            _state = _animator.GetCurrentAnimatorStateInfo(0);

            if (_state.IsTag("Jump"))
            {
                _doDoubleJump = true;
            }
        }
    }

    public void PlayJump()
    {
        // Picks jump variant 0 or 1 with equal odds.
        if (WorldManager.Random.NextDouble() > 0.5)
        {
            jumpType = 1;
        }
        else
        {
            jumpType = 0;
        }
        
        SetJump();
    }

    public void PlaySalto()
    {
        jumpType = 1;
        SetJump();
    }

    public void PlayRoll()
    {
        ClearParams();
        _isRollFinished = false;
        IsAnimatorRoll = true;
    }

    public void StopRoll()
    {
    }

    public void PlayLeft()
    {
        ClearParams();
        _animator.SetBool("Left", true);
    }

    public void PlayRight()
    {
        ClearParams();
        _animator.SetBool("Right", true);
    }

    public void PlayRun()
    {
        ClearParams();
    }

    public void Revive()
    {
        currentSpeed = 0;
        _animator.SetFloat("Speed", currentSpeed);
        _animator.SetBool("Run", true);
    }

    public void PlayHit()
    {
        _animator.SetBool("Hit", true);
    }

    public void PlayDeath()
    {
        _animator.SetBool("Run", false);
        _animator.SetBool("Death", true);
        _animator.SetBool("Hit", false);
    }

    public void PlayFly()
    {
        _animator.SetBool("Fly", true);
    }
}
