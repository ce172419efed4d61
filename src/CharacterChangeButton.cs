/*
 * Steps the character menu forward or back on each touch and lights a glow for a short time.
 * OnTouch starts a countdown from defaultUnclickTime, and Update runs updateClick every frame
 * until the countdown drops below zero, which turns the glow off and unmarks the button.
 */
using UnityEngine;

public class CharacterChangeButton : MenuButton
{
    private MenuCharacters characters;
    public ScrollAnimTarget animDataHolder;
    public Animation target;
    public string[] animNames;
    public ChangeDirection type;
    public bool requiredIncrement;
    private float timeToUnclick = 0;
    public float defaultUnclickTime = 1.0f;
    public GameObject Glow;
    private void Awake()
    {
        // The MenuCharacters component must sit on this button's parent; Next and Previous are
        // called on it.
        characters = transform.parent.GetComponent<MenuCharacters>();
        Glow.active = false;

    }
    public void updateClick()
    {
        // A value of 0 means no countdown is running. With defaultUnclickTime set to 0, the
        // countdown never starts and the glow stays on.
        if (timeToUnclick == 0)
            return;
        timeToUnclick -= Time.deltaTime;
        if (timeToUnclick < 0)
        {
            Glow.active = false;
            timeToUnclick = 0;
            Unmark();

        }
    }
	public void Update () 
    {
        updateClick();
	}
	public override void OnTouch () 
	{
        timeToUnclick = defaultUnclickTime;
        Mark();
        Glow.active = true;
        if (type == ChangeDirection.EAT_FORWARD)
        {
            characters.Next();
        } 
        else
        {
            characters.Previous();
        }
	}
}
