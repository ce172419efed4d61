/*
 * Scrolls SwipeTransform along local z as a finger drags and keeps the scroll bar in step. OnTouch
 * stops any automatic scrolling, and OnHold moves the content by the finger's vertical delta.
 * OnTouchEnd starts DampMovment, which keeps moving in the last direction while the speed decays.
 * moveToPosition eases the content so a given element z comes into view. Every move is clamped to
 * minOffset..maxOffset.
 */
using System.Collections;
using UnityEngine;

public class MenuSwipeContent : Touchable
{
    public Vector3 prevPosition = Vector3.zero;
    public Vector3 deltaPosition = Vector3.zero;
    public Vector3 goalPosition = Vector3.zero;
    public Transform SwipeTransform;

    public float maxOffset = 2.0f;
    public float minOffset = -2.0f;
    public float offset = 0;
    public float speed = 10.0f;
    public float dampingForce = 1.0f;
    public float barMaxOffset = 0;
    public float barMinOffset = 0;
    public Transform BarTransform;

    private bool isHold = false;
    private bool movmentStart = false;
    private float slowSpeed = 0.0f;

	void Start () 
    {
	}

	void Update () 
    {
        // OnHold sets isHold again on every frame of a drag. A frame that has movement started but
        // no hold resets slowSpeed to speed.
        if (!isHold && movmentStart)
        {
            slowSpeed = speed;
        }
        isHold = false;
	}
    public override void OnTouch()
    {
    }

    public override void OnTouchEnd(Vector3 position)
    {
        // The coroutine is stopped before it is restarted, so only one damping loop runs at a
        // time.
        slowSpeed = speed;
        StopCoroutine("DampMovment");
        StartCoroutine("DampMovment");
        movmentStart = false;
    }

    public override void OnTouch(Vector3 position)
    {
        prevPosition = position;
        isHold = true;
        movmentStart = true;
        slowSpeed = 0;
        // A finger on the content takes over from any ongoing move to a goal position.
        StopCoroutine("AnimatetoPosition");
    }

    public override void OnHold(Vector3 position)
    {
        if (movmentStart)
        {
            base.OnHold(position);
            deltaPosition = position - prevPosition;
            PositionOnFinger(speed);
            prevPosition = position;
            isHold = true;
        }
    }
    private IEnumerator DampMovment()
    {
        while(slowSpeed > 0)
        {
            PositionOnFinger(slowSpeed);
            // The speed loses dampingForce * deltaTime of its value each frame: 10 becomes 9.8
            // with a force of 1 at deltaTime 0.02. deltaPosition is left unchanged, so the glide
            // keeps the last drag direction.
            slowSpeed = Mathf.Lerp(slowSpeed, 0, dampingForce * Time.deltaTime);
            yield return 0;
        }
    }
    private void PositionOnFinger(float multiplier)
    {
        // The target is the current z plus the finger's y delta. With speed 10 at deltaTime 0.02,
        // a frame covers 20% of that delta.
        UpdatePosition(SwipeTransform.localPosition.z + deltaPosition.y, multiplier);
    }
    private void PositionOnGoal(float z, float speed)
    {
        UpdatePosition(z, speed);
    }
    public void UpdatePosition(float targetZ, float multiplier)
    {
        Vector3 thePosition = SwipeTransform.localPosition;

        thePosition.z = Mathf.Lerp(SwipeTransform.localPosition.z, targetZ, multiplier * Time.deltaTime);
        thePosition.z = Mathf.Clamp(thePosition.z, minOffset, maxOffset);
        SwipeTransform.localPosition = thePosition;
        SetBarPosition(thePosition.z);
    }
    private void SetPosition(float targetZ)
    {
        Vector3 thePosition = SwipeTransform.localPosition;
        targetZ = Mathf.Clamp(targetZ, minOffset, maxOffset);
        thePosition.z = targetZ;
        SwipeTransform.localPosition = thePosition;
        SetBarPosition(thePosition.z);
    }
    private void SetBarPosition(float targetZ)
    {
        // The ratio is the share of the range above minOffset: with -2..2, z = 2 gives 1 and z = -2
        // gives 0, so the bar stays between barMinOffset and barMaxOffset.
        float ratio = (targetZ - minOffset) / (maxOffset - minOffset);
        Vector3 pos = BarTransform.localPosition;
        // The bar moves opposite to the content: z at maxOffset puts the bar at barMinOffset, and
        // z at minOffset puts it at barMaxOffset.
        pos.z = barMinOffset + ((barMaxOffset - barMinOffset) * (1 - ratio));
        BarTransform.localPosition = pos;
    }
    public void moveToPosition(float z)
    {
        StopCoroutine("AnimatetoPosition");
        // The z value is negated because the content must move opposite to an element's local z to
        // bring that element into view.
        StartCoroutine("AnimatetoPosition", -z);
    }

    private IEnumerator AnimatetoPosition(float z)
    {
        z = Mathf.Clamp(z, minOffset, maxOffset);
        // The move eases at multiplier 3 until within 0.01 of the target, then snaps exactly onto
        // it.
        while (Mathf.Abs(SwipeTransform.localPosition.z - z) > 0.01f)
        {
            UpdatePosition(z, 3);
            yield return 0;
        }
        SetPosition(z);
    }
}
