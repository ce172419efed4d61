// Stand-in for the prime31 IAP combo plug-in: product data answered at once, one product per asked id.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A product as the store lists it.
/// </summary>
public class IAPProduct
{
	public string productId;
	public string title;
	public string price;

	public override string ToString()
	{
		return "IAPProduct: " + productId + ", " + title + ", " + price;
	}
}

public static class IAP
{
	/// <summary>
	/// Calls back at once with one product per Android id.
	/// </summary>
	public static void requestProductData(string[] androidIds, string[] iosIds, Action<List<IAPProduct>> callback)
	{
		Debug.Log("IAP.requestProductData(" + (androidIds == null ? 0 : androidIds.Length) + " ids)");
		List<IAPProduct> products = new List<IAPProduct>();
		if (androidIds != null)
		{
			foreach (string id in androidIds)
			{
				IAPProduct product = new IAPProduct();
				product.productId = id;
				product.title = id;
				product.price = "";
				products.Add(product);
			}
		}
		if (callback != null)
			callback(products);
	}
}
