// Stand-in for the Google Play billing plug-in (prime31 GoogleIAB): answers unpaid unless a test marks the store as paying.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A purchase as the store reports it.
/// </summary>
public class GooglePurchase
{
	public string productId;

	public GooglePurchase(string productId)
	{
		this.productId = productId;
	}
}

/// <summary>
/// The store's answers. Only GoogleIAB raises them.
/// </summary>
public static class GoogleIABManager
{
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error);
	}
}

/// <summary>
/// Billing calls. The store stays unpaid: every purchase fails, unless a test's own call to
/// setTestPaying(true) has marked it as paying.
/// </summary>
public static class GoogleIAB
{
	/// <summary>
	/// Every product id asked for through purchaseProduct, in order, for the tests to read.
	/// </summary>
	public static List<string> purchases = new List<string>();

	private static bool paying = false;
	private static List<string> bought = new List<string>();

	/// <summary>
	/// For tests only: marks the store as paying (true) or unpaid (false).
	/// </summary>
	public static void setTestPaying(bool isPaying)
	{
		Debug.Log("GoogleIAB.setTestPaying(" + isPaying + ")");
		paying = isPaying;
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB.purchaseProduct(" + sku + ")");
		purchases.Add(sku);
		if (!paying)
		{
			GoogleIABManager.RaisePurchaseFailed("unpaid: the billing stand-in does not take payments");
			return;
		}
		bought.Add(sku);
		GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase(sku));
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("GoogleIAB.consumeProduct(" + sku + ")");
		if (!bought.Remove(sku))
		{
			GoogleIABManager.RaisePurchaseFailed("not owned: " + sku);
			return;
		}
		GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase(sku));
	}
}
