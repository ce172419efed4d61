/*
 * Shows the character at activeCharacter by enabling its renderer and disabling the renderers of
 * all the others. Start applies the value set in the inspector.
 */
using UnityEngine;



public class CharacterMgr : MonoBehaviour
{

	public GameObject[] characters;
	public int activeCharacter;
	public MecanimController Animations;
	
	// Use this for initialization
	void Awake ()
	{
		Animations = GetComponent<MecanimController>();
	}
	
	// Use this for initialization
	void Start ()
	{
		SetCharacter (activeCharacter);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// An id outside the array range hides every character but is still stored as activeCharacter.
	/// </summary>
	public void SetCharacter (int id)
	{
		activeCharacter = id;
		
		for (int i = 0; i<characters.Length; i++) {
			
			if (i != id) {
				HideCharacter (i);
			} else {
				ShowCharacter (i);
			}

		}
	}

	void ShowCharacter (int id)
	{
		characters [id].renderer.enabled = true;
	}

	void HideCharacter (int id)
	{
		characters [id].renderer.enabled = false;
	}
	
}
