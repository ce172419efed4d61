/*
 * Drives one shop item button. A quick tap buys the item. Init, and later Prepare, read the stored
 * level from UserData and display it. SetItemlevel sets the price text, the lock state and the
 * level markers. Buy checks coins, raises the level, charges and then stores the result. Leveled
 * upgrades double in price with each level. Coin packs and diamonds are handed to
 * PurchasesManager.Buy1, while other items are applied and saved through UserData.
 */
using UnityEngine;
using System.Collections;

public class ItemController : MenuButton 
{
    public int ItemMaxLevel; 
    public int Count;
    public Renderer[] Markers; 
    public TextMesh CounterText;
    public GameObject marker;

    public EItemType itemType;
    public bool IsLocked;
    public int Cost;
    public TextMesh PriceText;

    private bool TouchBegin = false;
    private EItemType eit;

	public static bool diamondlvl = false;
    private int itemLevel = 1;
    protected override void Init()
    {
        Prepare();
        SetItemlevel(itemLevel);
    }

    public void SetItemlevel(int level)
    {
        
        // An ItemMaxLevel above 0 marks a leveled item: its level is clamped to 0..ItemMaxLevel,
        // and reaching the maximum locks the button and clears its price.
        if (ItemMaxLevel > 0)
        {
            itemLevel = Mathf.Clamp(level, 0, ItemMaxLevel);
            if (itemLevel == ItemMaxLevel)
            {
                IsLocked = true;
                if(PriceText != null)
                    PriceText.text = string.Empty;            
            } 
            else
            {
                if (PriceText != null)
                    PriceText.text = string.Empty + Cost * Mathf.Pow(2, itemLevel) + " coins";
            }
        }
        else 
        {
            // With ItemMaxLevel of 0 or less, the price stays flat and the level is not clamped.
            if (PriceText != null)
                    PriceText.text = string.Empty + Cost + " coins";
            itemLevel = level;
        }

        for (int i = 0; i < Markers.Length; i++)
        {
            // The markers follow the level argument: level 3 enables Markers[0..2] and disables
            // the rest.
            if (i < level)
                Markers[i].enabled = true;
            else
                Markers[i].enabled = false;
        }      
    }

    public override void OnTouch()
    {
        Debug.Log("Islocked? " + IsLocked);
        if (IsLocked)
            return;
        Debug.Log("Not locked");
        // A touch only counts as a buy if it ends within 0.5 seconds; WaitToCancel clears the flag
        // after that time.
        TouchBegin = true;
        StartCoroutine(WaitToCancel());
    }

    public override void OnTouchEnd()
    {
        Debug.Log("IsTouchBegin? " + TouchBegin);
        // A release after the window has closed, or on a locked item, does nothing.
        if (TouchBegin)
        {
            base.OnTouchEnd();
            TouchBegin = false;
            Buy();
        }
    }

    private IEnumerator WaitToCancel()
    {
        yield return new WaitForSeconds(0.5f);
        TouchBegin = false;
    }

    private void Buy()
    {
        Debug.Log("buy Enter");
        bool isUpgrade = itemType == EItemType.EIT_ENERGY || itemType == EItemType.EIT_MULTIPLIER || itemType == EItemType.EIT_BONUSLEVEL;
        // Every item needs at least Cost coins. A leveled upgrade also needs its doubled price,
        // and for an upgrade only the doubled price shows the not-enough-coins message.
        if (Cost > UserData.coins || IsLocked || (isUpgrade && Cost * Mathf.Pow(2, itemLevel) > UserData.coins))
        {
            if (itemType == EItemType.EIT_ENERGY || itemType == EItemType.EIT_MULTIPLIER || itemType == EItemType.EIT_BONUSLEVEL)
            {
                if (Cost * Mathf.Pow(2, itemLevel) > UserData.coins)
                    MenuManager.SetText("Not Enough Coins");
            }
            else if (Cost > UserData.coins)
            {
                MenuManager.SetText("Not Enough Coins");
            }

            return;
        }
        Debug.Log("buy process");
        // The level rises before the charge, so the charge uses itemLevel - 1. With Cost 100 and
        // level 2, the check needs 400 coins, the level becomes 3, 400 coins are taken, and the
        // next price shows 800.
        SetItemlevel(itemLevel + 1);
        if (itemType == EItemType.EIT_ENERGY || itemType == EItemType.EIT_MULTIPLIER || itemType == EItemType.EIT_BONUSLEVEL)
        {
            Debug.Log("Buying1: " + itemType);
            SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.Upgrade, false, 1);
            if (itemLevel == ItemMaxLevel)
                SingletonBehaviour<ScoreScript>.Instance.OnAchivment(Achievement.EAchivmentType.FullUpgrade, false, 1);
            UserData.coins -= (int)(Cost * Mathf.Pow(2, itemLevel - 1));
        }
        else
        {
            UserData.coins -= Cost;
        }

        // Coin packs and diamonds go through the purchase manager; other items are applied and saved
        // locally.
        if (itemType == EItemType.EIT_COINPACK_1 || itemType == EItemType.EIT_COINPACK_2 || itemType == EItemType.EIT_COINPACK_3 || itemType == EItemType.EIT_COINPACK_4 || itemType == EItemType.EIT_DIAMONDS)
        {
            Debug.Log("Buying2: " + ((int)itemType - 2000));
            PurchasesManager.Buy1(itemType);
        }
        else
        {
            // Prepare reloads the saved data right after the save, so itemLevel and the counter
            // reflect the stored level.
            UserData.UseItem(itemType, itemLevel);
            UserData.Save();
            Prepare();
        }
        UserData.OwnItem(itemType, itemLevel);
        MenuManager.playSound(ESoundType.EST_NEXT);
    }

    public void Prepare()
    {
        // The displayed level always comes from storage, not from the local itemLevel.
        UserData.Load();
        itemLevel = UserData.GetItemLevel(itemType);
        if (CounterText != null)
        {
            CounterText.text = itemLevel.ToString();
        }
    }
    void Update()
    {
        // While the static diamondlvl flag is set, every frame looks up the InfoPrice child text
        // again, reloads UserData and redraws the price and markers.
        if (diamondlvl)
		{ 
            Transform priceObject = this.transform.FindChild("InfoPrice");
            if (priceObject != null)
            {
                PriceText = priceObject.GetComponent<TextMesh>();
            }
			Prepare();
			SetItemlevel(itemLevel);
        }
    }
}
