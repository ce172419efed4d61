/*
 * Plays a chain of animations step by step, forward or back. Several buttons can share a
 * ScrollAnimTarget, which holds the current animation name. A forward step plays the current
 * animation from its start and advances the name in the next Update. A back step plays the
 * previous animation in reverse and moves the name at once. Each touch also marks the button until
 * its unclick countdown runs out.
 */
using UnityEngine;
 

 
public class ItemShopScrollButton : MenuButton
{
    public ScrollAnimTarget animDataHolder;
    public Animation target;
	public string[] animNames;
    public EAnimsType type;
    public bool requiredIncrement;
    private float timeToUnclick = 0;
    public float defaultUnclickTime = 1.0f;

    public void updateClick()
    {
        if (timeToUnclick == 0)
            return;
        timeToUnclick -= Time.deltaTime;
        if(timeToUnclick < 0)
        {
            timeToUnclick = 0;
            Unmark();
        }
    }
    private void updateAnim()
    {
        if (!requiredIncrement)
            return;
        // The loop stops one short of the end because the last name has no successor. With names
        // [A, B, C], current B becomes C.
        for (int i = 0; i < animNames.Length - 1; i++ )
        {
            Debug.Log("anime " + animNames[i] + " and " + animDataHolder.currentAnimationName);
            if (animNames[i].Equals(animDataHolder.currentAnimationName))
            {
                animDataHolder.currentAnimationName = animNames[i + 1];
                break;
            }
        }
        requiredIncrement = false;
    }
    public void Update()
    {
        updateClick();
        updateAnim();
    }
	public override void OnTouch ()
	{
         
        timeToUnclick = defaultUnclickTime;
        Mark();
        // The loop finds the position of the current name. With [A, B, C]: forward from C and back
        // from A play the block sound, forward from B plays B, and back from B plays A in reverse.
        for (int i = 0; i < animNames.Length; i++)
		{
            if (animNames[i].Equals(animDataHolder.currentAnimationName))
            {
                if (type == EAnimsType.EAT_FORWARD)
                {
                    if (i == animNames.Length - 1)
                    {
                        MenuManager.playSound(ESoundType.EST_BLOCK);
                        break;
                    }
                    // Forward steps rewind to time 0 at speed 1. Back steps start at time 1 with
                    // speed -1, so the previous clip runs backwards from its end.
                    target[animNames[i]].normalizedTime = 0;
                    target[animNames[i]].normalizedSpeed = 1;
                    target.Play(animNames[i]);
                    requiredIncrement = true;
                    MenuManager.playSound(ESoundType.EST_NEXT);
                }
                else
                {
                    if (i == 0)
                    {
                        MenuManager.playSound(ESoundType.EST_BLOCK);
                        break;
                    }

                    target[animNames[i - 1]].normalizedTime = 1;
                    target[animNames[i - 1]].normalizedSpeed = -1;
                    target.Play(animNames[i - 1]);
                    animDataHolder.currentAnimationName = animNames[i - 1];
                    MenuManager.playSound(ESoundType.EST_BACK);
                }
                break;
            }
        }
	}
}
