/*
 * Handles in-app purchases through GoogleIAB and IAP and grants the items that were bought. Start
 * requests product data and subscribes the success and failure handlers once, guarded by a static
 * flag. Buy1 maps an item type to a product id and starts the purchase. The success handler maps
 * the id back to an item, grants it through UserData, consumes the coin packs, saves, then
 * refreshes achievements. A failure returns to the menu when the game is not already there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchasesManager : MonoBehaviour
{
	static int diam;
	private static Action<List<IAPProduct>> productListCallback;
	private static Dictionary<string, int> productQuantities;
	private string _key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	/// <summary>
	/// Static, so the events are subscribed only once even if another instance starts later; each
	/// extra subscription would run the grant code again for every purchase.
	/// </summary>
	private static bool eventSet = false;
	static string[] products = new string[] { "item1", "item2", "item3", "item4" };

	void Awake()
	{
		// Keeps this object, whose methods are the subscribed handlers, alive across scene loads.
		DontDestroyOnLoad(this);
	}

	void Start()
    {
        IAP.requestProductData(products, products, productList =>
        {
            print("Product list received");
        });
		
        if (!eventSet)
        {
            GoogleIABManager.purchaseSucceededEvent += GoogleIABManager_purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += GoogleIABManager_PurchaseFailedEvent;
            eventSet = true;
        }
        print("Buying event add");
    }

    private void PurchaseFail(String obj)
    {
        Debug.Log("|" + obj + "|");
    }

    void GoogleIABManager_PurchaseFailedEvent(string obj)
    {
        Debug.Log("|" + obj + "|");
        if (SingletonBehaviour<GameManager>.Instance.State != GameManager.EGameState.MainMenu)
        {
			GameManager.LoadMenu();
        }
    }

    /// <summary>
    /// These ids must match the cases in the success handler; an item type without a case starts no
    /// purchase.
    /// </summary>
    public static void Buy1(EItemType i)
    {
		Debug.Log("Buying2" + i);
        switch (i)
        {
            case EItemType.EIT_COINPACK_1:
                GoogleIAB.purchaseProduct("coin1");	
                break;
            case EItemType.EIT_COINPACK_2:
				GoogleIAB.purchaseProduct("coin2");	
                break;
            case EItemType.EIT_COINPACK_3:
				GoogleIAB.purchaseProduct("coin3");
				break;
            case EItemType.EIT_COINPACK_4:
				GoogleIAB.purchaseProduct("coin4");	
                break;
            case EItemType.EIT_DIAMONDS:
				GoogleIAB.purchaseProduct("diamond");	
                break;
        }
    }

    void GoogleIABManager_purchaseSucceededEvent(GooglePurchase trans)
    {
        print("Bought: " + trans.productId);
		switch (trans.productId) 
		{
		    case "coin1" :
				UserData.UseItem (EItemType.EIT_COINPACK_1, 0);
				GoogleIAB.consumeProduct(trans.productId);
				print ("1 paczka");
				break;
			case "coin2" :
				UserData.UseItem (EItemType.EIT_COINPACK_2,0);
				GoogleIAB.consumeProduct(trans.productId);
				print ("2 paczka");
				break;
			case "coin3" :
				UserData.UseItem (EItemType.EIT_COINPACK_3,0);
				GoogleIAB.consumeProduct(trans.productId);
				print ("3 paczka");
				break;
			case "coin4" :
				UserData.UseItem (EItemType.EIT_COINPACK_4,0);
				GoogleIAB.consumeProduct(trans.productId);
				break;
			case "diamond" :
		        // In the main menu the stored diamond level is reloaded and raised by one, so
		        // level 2 is passed on as 3; anywhere else the purchase revives the player
		        // instead.
		        if (SingletonBehaviour<GameManager>.Instance.State == GameManager.EGameState.MainMenu)
		        {
                    UserData.Load();
		            diam = UserData.upgradeLevel_diamonds;
		            diam++;
                    UserData.UseItem(EItemType.EIT_DIAMONDS, diam);
                    ItemController.diamondlvl = true;
                    UserData.Save();
		            Debug.Log("buy diamonds");
		        }
		        else
		        {
                    Hud.Revive();   
		        }
                Debug.Log("IMMO");
				break;

		}

		// Runs for every successful purchase, including ids that no case matches.
		UserData.Save();
		//achievement add after purchase
		SingletonBehaviour<MenuAchivments>.Instance.setAchivments();
	}

}
