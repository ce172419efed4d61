/*
 * Buys the character currently chosen in the character menu, priced from
 * MenuCharacters.CharactersPrice at UserData.chosenCharacterIndex. A successful purchase takes the
 * coins, reports a CharacterBuy achievement, records and saves ownership, then refreshes the
 * achievements menu.
 */
using UnityEngine;

public class BuyRoboButton : MenuButton
{
	protected override void Init () 
    {
	}

	void Update () 
    {
	}

    public override void OnTouch()
    {
        bool owned = UserData.IsCharacterOwned();
        int price = SingletonBehaviour<MenuCharacters>.Instance.CharactersPrice[UserData.chosenCharacterIndex];
        // A negative price marks a character that is unlocked through achievements rather than
        // bought. An owned character returns here without any message.
        if (price > UserData.coins || price < 0 || owned)
        {
            if (price < 0)
                MenuManager.SetText("Complete Achievements");
            else if(price > UserData.coins && !owned)
                MenuManager.SetText("Not Enough Coins");

            return;
        }

        UserData.coins -= price;
        SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.CharacterBuy, true, 1);
        UserData.OwnCharacter();
        UserData.Save();
        SingletonBehaviour<MenuAchivments>.Instance.setAchivments();
        MenuManager.playSound(ESoundType.EST_NEXT);
    }
}
