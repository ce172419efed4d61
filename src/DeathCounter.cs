/*
 * Revive panel that slides down from hideOffset to showOffset over panelShowTime with sine easing.
 * It then counts down CountTime seconds and loads the menu at zero. OnShow sets the texts
 * according to whether the player has diamonds, and OnHide stops everything.
 */
using System;
using UnityEngine;

public class DeathCounter : MonoBehaviour
{
	public float CountTime = 10f;
	public float panelShowTime = 2f;
	public float hideOffset = 5;
	
	private float _countTimer = 0;
	private float _panelShowTimer = 0;
	
	
	public TextMesh counterMesh;
	public TextMesh immortalCounter;
	
	public bool isShown = false;
	public float showOffset;
	private Vector3 localPosition = Vector3.zero;
	
	public TextMesh InfoText1;
	public TextMesh InfoText2;
	
	public bool NoDiamonds;
	
	void Awake ()
	{
		localPosition = transform.localPosition;
		localPosition.y = hideOffset;
		transform.localPosition = localPosition;
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (_panelShowTimer > 0)
		{
			_panelShowTimer -= Time.deltaTime;
			// Progress goes from 0 to 1. Example: with panelShowTime 2, after 1 s progress is 0.5
			// and the panel is sin(π/4), about 71%, of the way there.
			float progress = 1 - _panelShowTimer/panelShowTime;
			localPosition.y = Mathf.Lerp(hideOffset, showOffset, Mathf.Sin ((float)Math.PI / 2 * (progress)));
			transform.localPosition = localPosition;

			if (_panelShowTimer <= 0)
			{
				isShown = true;
			}
		}
		
		if (isShown)
		{
			_countTimer -= Time.deltaTime;
			// The "0" format rounds, so 9.6 seconds left shows as 10.
			counterMesh.text = _countTimer.ToString("0");

			if (_countTimer <= 0)
			{
				GameManager.LoadMenu();
			}
		}
	}

	public void OnShow(bool noDiamonds)
	{
		NoDiamonds = noDiamonds;
		
		if(!noDiamonds)
		{	
			// Shows the stored diamond count next to the revive question.
			immortalCounter.text = UserData.upgradeLevel_diamonds.ToString();	
			isShown = false;
			_panelShowTimer = panelShowTime;
			_countTimer = CountTime;
			counterMesh.text = _countTimer.ToString("0");
			// Captures the current position so x and z are kept while Update drives only y.
			localPosition = transform.localPosition;
		
			InfoText1.text = "Use Revive Diamond?"; 
			InfoText2.text = "Tap To Continue:";    
		}
		else {
				
			immortalCounter.text = string.Empty;	
			isShown = false;
			_panelShowTimer = panelShowTime;
			_countTimer = CountTime;
			counterMesh.text = _countTimer.ToString("0");
			localPosition = transform.localPosition;
		
			InfoText1.text = "Get diamonds for revive!"; 
			InfoText2.text = "Tap To Buy:";  
			}
		}

	public void OnHide()
	{
		// Stops the countdown and moves the panel out of view at once, with no animation, also when
		// the panel is still sliding in.
		isShown = false;
		_panelShowTimer = 0;
		localPosition.y = hideOffset;
		transform.localPosition = localPosition;
	}
	
}
