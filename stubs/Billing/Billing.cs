// Stand-in for Prime31 in-app billing: purchases answer unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class IAP
{
	public static List<GooglePurchase> androidPurchasedItems { get; set; }
	public static void init(string androidPublicKey) { throw new NotImplementedException("issue 9"); }
	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler) { throw new NotImplementedException("issue 9"); }
	public static void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler) { throw new NotImplementedException("issue 9"); }
	public static void consumeProduct(string productId, Action<bool, string, string> completionHandler) { throw new NotImplementedException("issue 9"); }
}

public class IAPProduct
{
}

public class GooglePurchase
{
	public string productId { get; set; }
}

public class GoogleIABManager
{
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
}

