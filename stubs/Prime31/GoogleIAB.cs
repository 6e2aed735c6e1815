// Stand-in for the Prime31 Google Play billing plug-in (GoogleIAB, GoogleIABManager's events,
// GooglePurchase, GoogleSkuInfo), a billing service that answers unpaid: billing is supported, the
// inventory holds no purchases and no prices, and a purchase fails unless a test's own call to
// PayFor has set this stand-in to pay for that product.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public string priceCurrencyCode;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<string, int> purchaseFailedEvent;

		internal static void BillingSupported()
		{
			if (billingSupportedEvent != null)
				billingSupportedEvent();
		}

		internal static void QueryInventorySucceeded()
		{
			if (queryInventorySucceededEvent != null)
				queryInventorySucceededEvent(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
		}

		internal static void Purchased(string productId, bool paid)
		{
			if (paid && purchaseSucceededEvent != null)
				purchaseSucceededEvent(new GooglePurchase { productId = productId });
			else if (!paid && purchaseFailedEvent != null)
				purchaseFailedEvent("Unpaid: no payment was made for " + productId, 7);
		}

		internal static void ProcessEnded()
		{
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null;
			purchaseFailedEvent = null;
			GoogleIAB.paying.Clear();
		}
	}

	public static class GoogleIAB
	{
		internal static HashSet<string> paying = new HashSet<string>();

		// For a test's own use only: makes the next purchases of this product succeed.
		public static void PayFor(string productId)
		{
			paying.Add(productId);
		}

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
		}

		public static void init(string publicKey)
		{
			GoogleIABManager.BillingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.QueryInventorySucceeded();
		}

		public static void purchaseProduct(string sku)
		{
			Console.WriteLine("GoogleIAB.purchaseProduct: " + sku);
			GoogleIABManager.Purchased(sku, paying.Contains(sku));
		}

		public static void consumeProduct(string sku)
		{
			Console.WriteLine("GoogleIAB.consumeProduct: " + sku);
		}
	}
}
