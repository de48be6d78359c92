/*
 * Connects the product catalogue in Purchases.list to Unity IAP. On Start it registers every
 * catalogue entry under its title, with its Apple and Google ids, and starts Unity Purchasing with
 * itself as the listener. The store controller and extension provider are kept in static fields,
 * so one start-up serves later instances. IsInitialized needs both of them. Store callbacks go
 * back to catalogue entries by comparing the product id with each title, then call Success, Fail
 * or FailInit.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Dordevel.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;
	private static Purchaser m_Instance;

	/// <summary>
	/// Finds the Purchaser in the scene the first time it is read. It stays null if the scene has
	/// none.
	/// </summary>
	public static Purchaser instance
	{
		get
		{
			if(m_Instance == null)
			{
				m_Instance = FindObjectOfType<Purchaser>();
			}

			return m_Instance;
		}
	}
	
	private void Start()
	{
		// Because the controller is static, a later Purchaser skips starting the store again once
		// it has succeeded.
		if (m_StoreController == null) { InitializePurchasing(); }
	}
	
	public void InitializePurchasing() 
	{
		if (IsInitialized()) { return; }
		
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (var purchase in Purchases.list)
			builder.AddProduct(purchase.title, purchase.consumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs()
			{
				{ purchase.appstore_id, AppleAppStore.Name},
				{ purchase.gplay_id, GooglePlay.Name}
			});
		
		UnityPurchasing.Initialize(this, builder);
	}
	
	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	
	public bool CanBuyProduct(string productId)
	{
		try
		{
			if (IsInitialized())
			{
				Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase)
				{
					return true;
				}
			}
		}
		catch(Exception)
		{
			return true;
		}

		return true;
	}
	
	/// <summary>
	/// If the store isn't ready, or the product is unknown or can't be bought, each entry whose
	/// title equals productId gets Fail at once. Otherwise the result comes later through
	/// ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public void BuyProductID(string productId)
	{
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log("BuyProductID: " + productId);
				m_StoreController.InitiatePurchase(product);
				return;
			}
		}
		Debug.Log("BuyProductID FAIL. Product: " + productId);
		foreach (Purchases.Purchase purchase in Purchases.list)
		{
			if (String.Equals(productId, purchase.title, StringComparison.Ordinal))
			{
				purchase.Fail();
			}
		}
	}
	
	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// Restores only on Apple platforms. The callback here only logs the result flag.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	
	// IStoreListener
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		
		// Non-consumable entries get Success when the store holds a receipt and Fail when it
		// doesn't, so ownership is applied again each time the store starts. Every entry,
		// consumable or not, then gets its localized price.
		foreach (Purchases.Purchase purchase in Purchases.list)
		{
			if (!purchase.consumable)
			{
				if(controller.products.WithID(purchase.title).hasReceipt)
				{
					Debug.Log("Purchase YES " + purchase.title);
					purchase.Success();
				}
				else
				{
					Debug.Log("Purchase NO " + purchase.title);
					purchase.Fail();
				}
			}	
			
			purchase.SetPrice(controller.products.WithID(purchase.title).metadata.localizedPriceString);
		}
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		// Every entry's FailInit runs. Entries with no handler ignore it.
		foreach (Purchases.Purchase purchase in Purchases.list)
		{
			purchase.FailInit();
		}
	}
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		foreach (Purchases.Purchase purchase in Purchases.list)
		{
			if(String.Equals(args.purchasedProduct.definition.id, purchase.title, StringComparison.Ordinal))
			{
				Debug.Log("ProcessPurchase: PASS. Product: " + args.purchasedProduct.definition.id);
				
				purchase.Success();
			}
		}
		
		// Returns Complete even when no entry matched, so the store treats the transaction as
		// finished.
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// The log shows the store-specific id, but the match below uses definition.id, which is
		// the title.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		foreach (Purchases.Purchase purchase in Purchases.list)
		{
			if(String.Equals(product.definition.id, purchase.title, StringComparison.Ordinal))
			{
				Debug.Log("ProcessPurchase: FAIL. Product: " + product.definition.id);
				purchase.Fail();
			}
		}
	}
}
