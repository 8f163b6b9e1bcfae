// Stand-in for Prime31 in-app billing (IAP, GoogleIABManager): there is no store, so every purchase answers unpaid; only a test's own call may make one purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IAP
{
	private const string NoStore = "Purchase failed: no billing service here";

	private static bool payNextPurchase;

	// Nothing is ever owned, so nothing is left to consume.
	public static List<GooglePurchase> androidPurchasedItems { get { return new List<GooglePurchase>(); } }

	public static void init(string androidPublicKey)
	{
		Debug.Log("Billing: init");
	}

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		var products = new List<IAPProduct>();
		foreach (string sku in androidSkus)
		{
			products.Add(new IAPProduct());
		}
		completionHandler(products);
	}

	/// <summary>
	/// Answers (success, productId, error) a second later, as a store takes a moment: unpaid with
	/// an error, unless a test called PayNextPurchaseForTests just before.
	/// </summary>
	public static void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler)
	{
		bool paid = payNextPurchase;
		payNextPurchase = false;
		new GameObject("BillingAnswer").AddComponent<BillingAnswer>().Answer = () => {
			Debug.Log("Billing: " + productId + (paid ? " paid (test)" : " not paid"));
			completionHandler(paid, productId, paid ? null : NoStore);
		};
	}

	public static void consumeProduct(string productId, Action<bool, string, string> completionHandler)
	{
		completionHandler(false, productId, "Consume failed: " + productId + " is not owned");
	}

	/// <summary>
	/// For tests only (the game never calls it): the next purchase answers paid.
	/// </summary>
	public static void PayNextPurchaseForTests()
	{
		payNextPurchase = true;
	}
}

/// <summary>
/// The store's answer, given after a second.
/// </summary>
class BillingAnswer : MonoBehaviour
{
	internal Action Answer;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(1);
		Destroy(gameObject);
		Answer();
	}
}

public class IAPProduct
{
}

public class GooglePurchase
{
	public string productId { get; private set; }
}

public class GoogleIABManager
{
	// Receipt verification needs a network store: nothing raises it.
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
}
