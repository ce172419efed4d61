/*
 * Singleton behind the character selection menu. It reads the saved index on Awake and steps
 * through Characters with wraparound in Next and Previous. ChooseCharacter saves the choice,
 * updates the name, dots and audio flag, lets CharacterManager build the shown character, and
 * refreshes the InfoBoard. It re-sends price and ownership to the InfoBoard whenever UserData
 * raises OnDataChange.
 */
using UnityEngine;

public class MenuCharacters : SingletonBehaviour<MenuCharacters>
{
    public GameObject[] Characters;
    public TextMesh RoboNameText;
    public GameObject jetPack; 
    public GameObject motor;
    public string[] CharacterNames = new string[]
    {
        "Robo Pop",
        "Girl Robo",
        "Fatty Robo",
        "Military Robo",
        "Ninja Robo",
        "Football Robo"
    };

    public MeshRenderer[] Dots;
    public int characterIndex = 0;
	public Transform CharacterParent;
	public float characterSize = 1.0f;

    public string idleAnimationName = "run";
    public float animationSpeed = 1.5f;
    private string currentAnimation = string.Empty;

    public ParticleSystem PuffEffect; 

    /// <summary>
    /// Prices are read at the character index, so each character needs an entry here. A negative
    /// entry makes BuyRoboButton ask for achievements instead of coins.
    /// </summary>
    public int[] CharactersPrice;
	public GameObject chosenCharater;
	public static GameObject chosenPrefab;

    private int boostCounter = 0;

    void Awake()
    {
        characterIndex = UserData.chosenCharacterIndex;

        ChooseCharacter();
        CharacterParent = SingletonBehaviour<CharacterManager>.Instance.chosenCharacter.transform.parent;
		chosenCharater= SingletonBehaviour<CharacterManager>.Instance.chosenCharacter;
        // This subscription is removed in OnDestroy, so InfoChanged no longer fires once the menu
        // is gone.
        UserData.OnDataChange += InfoChanged;



        InfoChanged();
        currentAnimation = idleAnimationName;
    }

	void Start () 
    {
	}

	void Update () 
    {
	}

    void OnDisable()
    {
        // This only cancels pending Invoke calls of JumpAnimation on this component.
        CancelInvoke("JumpAnimation");
    }

    public void Next()
    {
		// The current character object is destroyed before the next one is built; ChooseCharacter
		// then stores the new one so the following step can destroy it.
		Destroy(chosenCharater);
        // The index wraps around: with 6 characters, 5 goes to 0 on Next and 0 goes to 5 on
        // Previous.
        characterIndex = characterIndex < Characters.Length-1? characterIndex+1 : 0;
        ChooseCharacter();
    }

    public void Previous()
    {
		Destroy(chosenCharater);
        characterIndex = characterIndex > 0? characterIndex-1 : Characters.Length-1;
        ChooseCharacter();
    }

    public void ChooseCharacter()
    {
        PuffEffect.Play();
		chosenPrefab = Characters[characterIndex];
        // The chosen index is saved in UserData, and IsCharacterOwned and BuyRoboButton read it
        // there, so this must happen before the ownership check below.
        UserData.chosenCharacterIndex = characterIndex;
        RoboNameText.text = CharacterNames[characterIndex];
        for (int i = 0; i < Dots.Length; i++)
        {
            if(i == characterIndex)
            {
                Dots[i].enabled = true;
            }
            else
            {
                Dots[i].enabled = false;
            }
        }
        // Only index 1 sets the isGirl audio flag; every other index clears it.
        if (characterIndex == 1)
            Audio.Instance.isGirl = true;
        else Audio.Instance.isGirl = false;
		SingletonBehaviour<CharacterManager>.Instance.SetCharacter();
        chosenCharater = SingletonBehaviour<CharacterManager>.Instance.chosenCharacter;
        SingletonBehaviour<InfoBoard>.Instance.SetRobotInfo(UserData.IsCharacterOwned(), CharactersPrice[characterIndex], false);

    }

    void OnDestroy()
    {
        UserData.OnDataChange -= InfoChanged;
    }

    public void InfoChanged()
    {
        SingletonBehaviour<InfoBoard>.Instance.SetRobotInfo(UserData.IsCharacterOwned(), CharactersPrice[characterIndex], false);

    }
}
