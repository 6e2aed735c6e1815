using System;
using System.Collections.Generic;
using Core;
using UnityEngine;
using Prime31;

/// <summary>
/// This class acts as a layer between the game, and the Google IAP plugin
/// </summary>
public class IAPManager : Singleton<IAPManager>
{
	#region delegates
	public delegate void PurchaseAction(Product product);
	public delegate void State();
	public delegate void StoreAction(string item);

	// Events tied to specific operations
	/// <summary>
	/// Occurs when initialising started.
	/// </summary>
	public static event State OnInitStart;
	/// <summary>
	/// Occurs when initialised.
	/// </summary>
	public static event State OnInitialised;
	/// <summary>
	/// Occurs when query products started.
	/// </summary>
	public static event State OnQueryProductsStart;
	/// <summary>
	/// Occurs when query products succeeded.
	/// </summary>
	public static event State OnQueryProductsSucceeded;
	/// <summary>
	/// Occurs when purchase started.
	/// </summary>
	public static event State OnPurchaseStart;

	// Events fired when an operation fails
	/// <summary>
	/// Occurs when initialisation failed.
	/// </summary>
	public static event StoreAction OnInitialisationFailed;
	/// <summary>
	/// Occurs when query products failed.
	/// </summary>
	public static event StoreAction OnQueryProductsFailed;
	/// <summary>
	/// Occurs when purchase cancelled.
	/// </summary>
	public static event StoreAction OnPurchaseCancelled;
	/// <summary>
	/// Occurs when purchase failed.
	/// </summary>
	public static event StoreAction OnPurchaseFailed;

	/// <summary>
	/// Occurs when purchase succeeded.
	/// </summary>
	public static event PurchaseAction OnPurchaseSucceeded;
	#endregion

	#region helper class
	/// <summary>
	/// Wrapper to the Google Store Product
	/// </summary>
	public class Product
	{
		public string id { get; private set; }
		public string name { get; private set; }
		public string description { get; private set; }
		public string price { get; private set; }
		public string currency { get; private set; }
		public ProductType type { get; private set; }
		
		public Product(string id, string name, string description, 
			string price, string currency, ProductType type)
		{
			this.id = id;
			this.name = name;
			this.description = description;
			this.price = price;
			this.currency = currency;
			this.type = type;
		}
		
		/// <summary>
		/// Updates the price of the product after fetching
		/// price info from the store 
		/// </summary>
		/// <param name="price"></param>
		/// <param name="currency"></param>
		public void UpdatePrice(string price, string currency)
		{
			this.price = price;
			this.currency = currency;
		}
	}
	#endregion
	
	/// <summary>
	/// isInitialised is driven by the billing callbacks. isInventoryQueried must be true before
	/// Purchase reaches the store.
	/// </summary>
	private bool isInitialised = false;
	private bool isInventoryQueried = false;
	/// <summary>
	/// Holds the product from the last Purchase call until the inventory query finishes. It is
	/// cleared on purchase success or failure.
	/// </summary>
	private Product pendingPurchase;

	private Dictionary<string, Product> products = new Dictionary<string, Product>();
	
	private void Awake()
	{
		// Handlers are subscribed before InitAsync so that any billing callback raised by init
		// reaches them.
		pendingPurchase = null;

		GoogleIABManager.billingSupportedEvent += Initialised;
		GoogleIABManager.billingNotSupportedEvent += InitialisationFailed;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerification;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailed;

		InitAsync();
	}
	
	private void Start()
	{
		// A missing key reads as 0, so OnGameFirstLaunch runs once per install. The flag is not
		// saved explicitly here.
		if (PlayerPrefs.GetInt("IAPManager.Installed", 0) == 0)
		{
			OnGameFirstLaunch();
			PlayerPrefs.SetInt("IAPManager.Installed", 1);
		}
	}
	
	/// <summary>
	/// Initialises related components
	/// </summary>
	private void InitAsync() 
	{
		// Once initialised this returns early. A failed init leaves the flag false, so later
		// QueryInventory calls try init again.
		if (isInitialised)
			return;

		if (OnInitStart != null)
			OnInitStart();

		GoogleIAB.setAutoVerifySignatures(true);
		GoogleIAB.init("GOOGLE_PLAY_LICENSE_KEY");
	}

	/// <summary>
	/// Called by the store after it's been successfully initialised
	/// </summary>
	private void Initialised() 
	{
		isInitialised = true;
		
		if (OnInitialised != null)
			OnInitialised();
		
		// Chains straight into the inventory query. That query does nothing until products have
		// been added.
		QueryInventory();
	}

	/// <summary>
	/// Called by the store if initialisation failed
	/// </summary>
	/// <param name="error">Error.</param>
	private void InitialisationFailed(string error) 
	{
		isInitialised = false;
		
		if (OnInitialisationFailed != null)
			OnInitialisationFailed(error);
	}
	
	/// <summary>
	/// Queries store inventory. An inventory must be successfuly
	/// fetched before any item purchases. 
	/// </summary>
	public void QueryInventory() 
	{
		// When not yet initialised, start init and return. Initialised calls back into
		// QueryInventory once billing is supported.
		if (!isInitialised) 
		{
			InitAsync();
			return;
		}

		// The inventory is queried only once. Replacing products through AddProducts afterwards
		// does not query again.
		if (isInventoryQueried)
			return;
		
		// With no products nothing is queried, and isInventoryQueried stays false.
		if (products.Count == 0) 
			return;
		
		// The store call takes an ID array. For example, three products give a three-element array
		// in dictionary order.
		string[] productIds = new string[products.Count];
		int i = 0;
		foreach (KeyValuePair<string, Product> entry in products) 
		{
			productIds[i] = entry.Key;
			++i;
		}
		
		if (OnQueryProductsStart != null)
			OnQueryProductsStart();
		
		GoogleIAB.queryInventory(productIds);
	}

	/// <summary>
	/// Called by the store if item query succeeded
	/// </summary>
	/// <param name="purchases">Purchases.</param>
	/// <param name="skus">Skus.</param>
	private void QueryInventorySucceeded (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) 
	{
		foreach (GooglePurchase purchase in purchases) 
		{
			// Every purchase and SKU ID must be a key in products, or the lookup throws. Owned
			// consumables are consumed so they can be bought again.
			if (products[purchase.productId].type == ProductType.Consumable) {
				GoogleIAB.consumeProduct(purchase.productId);
			}
		}
		
		foreach (GoogleSkuInfo sku in skus) {
			products[sku.productId].UpdatePrice(sku.price, sku.priceCurrencyCode);
		}
		
		// Set only after prices are updated, so OnQueryProductsSucceeded listeners see store
		// prices. Those listeners run before any pending purchase is retried.
		isInventoryQueried = true;

		if (OnQueryProductsSucceeded != null)
			OnQueryProductsSucceeded();
		
		// Buy if any was waiting for the inventory
		if (pendingPurchase != null)
			Purchase(pendingPurchase);
	}

	/// <summary>
	/// Called by the store if item query failed
	/// </summary>
	/// <param name="error">Error.</param>
	private void QueryInventoryFailed(string error) 
	{
		// pendingPurchase is left set, so the next successful query still buys it.
		isInventoryQueried = false;
		
		if (OnQueryProductsFailed != null)
			OnQueryProductsFailed(error);
	}
	
	/// <summary>
	/// Adds purchasable products to the local list
	/// </summary>
	/// <param name="newProductList">New product list.</param>
	public void AddProducts(Dictionary<string, Product> newProductList) 
	{
		// Replaces the product list rather than merging into it.
		products = newProductList;
		QueryInventory();
	}
	
	/// <summary>
	/// Purchases a product
	/// </summary>
	/// <param name="product">Product.</param>
	public void Purchase(Product product) 
	{
		// Recorded first so the purchase resumes automatically once the inventory query succeeds.
		pendingPurchase = product;
		
		if (!isInventoryQueried)
		{
			QueryInventory();
			return;
		}
		
		if (OnPurchaseStart != null)
			OnPurchaseStart();
		
		GoogleIAB.purchaseProduct(product.id);
	}

	/// <summary>
	/// Called by the store if purchase succeeded
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	private void PurchaseSucceeded(GooglePurchase purchase) 
	{
		pendingPurchase = null;
		
		// The purchased ID must be in products or this lookup throws.
		if (products[purchase.productId].type == ProductType.Consumable) 
		{
			GoogleIAB.consumeProduct(purchase.productId);
		}

		if (OnPurchaseSucceeded != null)
			OnPurchaseSucceeded(products[purchase.productId]);
	}

	/// <summary>
	/// Called by the store if purchase was either async or needs non-standard verification
	/// </summary>
	/// <param name="purchaseData">Purchase data.</param>
	/// <param name="signature">Signature.</param>
	private void PurchaseCompleteAwaitingVerification(string purchaseData, string signature) 
	{
		// We're side-stepping the verification step, but there are no
		// exploits we need to aware of, this step is stubbed out in
		// anticipation of potential exploits in the future.
	}
	
	/// <summary>
	/// Called by the store if purchase failed
	/// </summary>
	/// <param name="error">Error.</param>
	private void PurchaseFailed(String error, int response) 
	{
		// Cleared so a later inventory query does not retry the failed purchase.
		pendingPurchase = null;
		
		if (OnPurchaseFailed != null)
			OnPurchaseFailed(error);
	}

	/// <summary>
	/// This method should be called when restoring a previous purchase.
	/// However, since this game has no restore functionality, it does nothing.
	/// </summary>
	private void RestorePurchases() 
	{
	}
	
	/// <summary>
	/// Called by OnGameFirstLaunch
	/// </summary>
	private void OnGameFirstLaunch () 
	{
		RestorePurchases();
	}
}
