/*
 * Runs the loading screen. At start it picks the day or night game scene from the hour and begins
 * loading it asynchronously, with activation held back. Update shows the load progress, and a
 * touch or the A key activates the scene once progress reaches 0.9. The Z and X keys swap which of
 * the menu and level roots is active.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadingGame : SingletonBehaviour<LoadingGame>
{
	AsyncOperation asyncMenu;
	AsyncOperation asyncLevel;
	
	public UnityEngine.GameObject menuRoot;
	public UnityEngine.GameObject levelRoot;
	
	public GUIText percentage;
	bool isNight = false;
	public bool isDebugNight = false;
	public int _hour;
	void Awake()
	{
	}
	void Start()
	{
		Load();
	}
	
	void Load()//called once on start
	{
	
		
		// With isDebugNight set, the _hour from the inspector replaces the clock, so either scene
		// can be forced.
		if(!isDebugNight)
			_hour = System.DateTime.Now.Hour;
		
		// Hours 7 through 18 count as day. An hour of 6 or 19 loads the night scene.
		if(_hour>6 && _hour<19)
			isNight = false;
		else
			isNight = true;
		
		StartCoroutine("LoadLevel");
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Z))
		{
			Debug.Log("Level is " + ((levelRoot == null) ? "null" : "not null"));
			Debug.Log("Menu is " + ((menuRoot == null) ? "null" : "not null"));
			
			levelRoot.SetActive(false);
			menuRoot.SetActive(true);
		}
		else if(Input.GetKeyDown(KeyCode.X))
		{
			Debug.Log("Level is " + ((levelRoot == null) ? "null" : "not null"));
			Debug.Log("Menu is " + ((menuRoot == null) ? "null" : "not null"));
			
			levelRoot.SetActive(true);
			menuRoot.SetActive(false);
		}
		
		if(Input.touchCount > 0 || Input.GetKeyDown(KeyCode.A))
		{
			// While scene activation is disallowed, Unity holds progress at 0.9, so 0.9 here means
			// fully loaded.
			if(asyncLevel.progress >= 0.9f)
			{
				asyncLevel.allowSceneActivation = true;
			}
		}
		
		if (asyncLevel != null)
		{
			// For the same reason, 0.9 is shown as 100%.
			percentage.text = asyncLevel.progress >= 0.9f ? ("100%") : ((asyncLevel.progress * 100.0f).ToString("F") + "%");
		}
		else
		{
			percentage.text = "0%";
		}
	}
	
	IEnumerator LoadLevel()
	{
		Debug.LogWarning("ASYNC LOAD STARTED - DO NOT EXIT PLAY MODE UNTIL SCENE LOADS... UNITY WILL CRASH");
		
		if(isNight){
			asyncLevel = Application.LoadLevelAsync("GameSceneNight");
			}
		else{
			asyncLevel = Application.LoadLevelAsync("GameScene");
		}
		asyncLevel.allowSceneActivation = false;
		
		yield return asyncLevel;
	}
	
	IEnumerator LoadMenu()
	{
		Application.LoadLevelAdditive("GameMenu");
		yield return 0;
		
		menuRoot = GameObject.Find("Menu Root");
		menuRoot.SetActive(false);
	}
}
