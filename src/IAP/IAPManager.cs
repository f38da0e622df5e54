/*
 * Wraps Android billing and iOS StoreKit purchases behind one lazily created singleton that
 * reports results through plain delegate fields. InitIAP registers the Android SKUs, subscribes to
 * the plugin events and connects. A successful billing connection triggers a product retrieval,
 * and only when that succeeds is the manager marked initialized, OnIAPInitializedEvent raised and
 * each owned Android purchase replayed through OnAndroidInventoryLoadedEvent. Purchases go to the
 * current platform's store, and their outcomes come back through OnProductPurchasedEvent. In the
 * editor a purchase succeeds at once without any store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Models;
using SA.IOSNative.StoreKit;

namespace IAP
{
	/*
	 * This class is wrapper of IOS Native: Advanced InApps and Android Native: InApp Purchases
	 */
	public class IAPManager
	{	
		public Action	 						OnIAPInitializedEvent;
		/// <summary>
		/// Arguments are product id, success, error message (empty on success) and whether the
		/// product went through the consumable path.
		/// </summary>
		public Action<string, bool, string, bool>	OnProductPurchasedEvent;
		public Action<string>					OnAndroidInventoryLoadedEvent;

		//===================================================================================
		private	bool		m_isInit;
		/// <summary>
		/// Holds Android SKUs bought through the consumable path and not yet consumed; the purchase
		/// callback checks it to decide whether to consume. It is created only in InitIAP, after
		/// the Android argument check.
		/// </summary>
		private List<string>	pendingConsumables;

		//===================================================================================
		private static IAPManager _instance;
		
		//-----------------------------------------------------------------------------------
		private IAPManager()
		{
			m_isInit = false;
		}
		
		//-----------------------------------------------------------------------------------
		public static IAPManager SharedInstance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new IAPManager();
				}
				return _instance;
			}
		}
		
		//===================================================================================
		public void InitIAP(List<string> iOSProductIDs, List<string> androidSKUs, string androidIAPSecret)
		{
			// Only logs; the rest of the method still runs.
			if(m_isInit)
			{
				Debug.Log("IAP already initialized...");
			}


			// Without SKUs or the key nothing is subscribed, not even the Apple transaction
			// handler, and pendingConsumables stays null, so this check gates both platforms.
			if(androidSKUs == null || androidSKUs.Count == 0 || androidIAPSecret == null || androidIAPSecret.Equals(string.Empty))
			{
				Debug.Log("Android Product Identifiers or Secret key couldn't be found.");
				return;
			}

			pendingConsumables = new List<string>();
			AndroidNativeSettings.Instance.base64EncodedPublicKey = androidIAPSecret;

			foreach( var identifier in androidSKUs ) { AndroidInAppPurchaseManager.Client.AddProduct(identifier); } 

			AndroidInAppPurchaseManager.ActionProductPurchased	+= OnAndroidProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed	+= OnAndroidProductConsumed;
			AndroidInAppPurchaseManager.ActionBillingSetupFinished 	+= OnBillingConnected;
			PaymentManager.OnTransactionComplete				+= OnAppleTransactionComplete;

			// The result arrives through OnBillingConnected, which continues the initialization
			// chain.
			AndroidInAppPurchaseManager.Client.Connect ();
		}

		//-----------------------------------------------------------------------------------
		public bool IsInAppInitialized()
		{
			// True only once a store-ready handler has reported success; a failed billing setup or
			// product retrieval leaves it false.
			return m_isInit;
		}
		
		//===================================================================================
		public void PurchaseConsumableItem(string productID)
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				// Recording the SKU before buying lets OnAndroidProductPurchased recognise the
				// result as consumable and consume it.
				pendingConsumables.Add( productID );
				AndroidInAppPurchaseManager.Client.Purchase(productID);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{								
				PaymentManager.Instance.BuyProduct(productID);
				// The preloader stays up until OnAppleTransactionComplete hides it.
				IOSNativeUtility.ShowPreloader();
			}
			else if(Application.isEditor)
			{
				// The editor has no store, so the purchase is reported as an immediate success
				// with the consumable flag true; the non-consumable path below passes false.
				if(OnProductPurchasedEvent != null)
					OnProductPurchasedEvent(productID, true, string.Empty, true);
			}
		}
		
		//-----------------------------------------------------------------------------------
		public void PurchaseNonConsumableItem(string productID)
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				AndroidInAppPurchaseManager.Client.Purchase(productID);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				PaymentManager.Instance.BuyProduct(productID);
				IOSNativeUtility.ShowPreloader();
			}
			else if(Application.isEditor)
			{
				if(OnProductPurchasedEvent != null)
					OnProductPurchasedEvent(productID, true, string.Empty, false);
			}
		}
		
		//===================================================================================
		public IAPProduct GetProductDetails(string produceID)
		{
			// Searches only the Android inventory, even when called for an iOS transaction. If the
			// SKU is absent, the returned product keeps its defaults: null strings and zero price.
			// isConsumable is never filled in here, so it is always false.
			GoogleProductTemplate _product = null;

			foreach(var item in AndroidInAppPurchaseManager.Client.Inventory.Products)
			{
				if(item.SKU.Equals(produceID))
				{
					_product = item;
					break;
				}
			}
			
			IAPProduct iapProduct = new IAPProduct();
			if(_product != null)
			{
			iapProduct.productId = produceID;
			iapProduct.title = _product.Title;
			iapProduct.description = _product.Description;
			iapProduct.price = _product.Price;
			iapProduct.localizedPrice = _product.LocalizedPrice;
			iapProduct.currencyCode = _product.PriceCurrencyCode;
			}

			return iapProduct;
		}

		//-----------------------------------------------------------------------------------
		public void RestoreNonConsumableItems()
		{
			// Restore goes only to the iOS payment manager. Restored items arrive in
			// OnAppleTransactionComplete with state Restored and are reported as successful
			// purchases.
			PaymentManager.Instance.RestorePurchases();
		}
		
		//===================================================================================
		private void OnBillingConnected(BillingResult result)
		{
			// Unsubscribing first makes this a one-shot step of initialization. On failure nothing
			// further runs and the manager stays uninitialized.
			AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
			
			if(result.IsSuccess) 
			{
				AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveAndroidProductsFinised;
				AndroidInAppPurchaseManager.Client.RetrieveProducDetails ();
			} 
		}
		
		//-----------------------------------------------------------------------------------
		private void OnRetrieveAndroidProductsFinised(BillingResult result) 
		{
			// Same one-shot pattern: only a successful retrieval marks the manager initialized.
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveAndroidProductsFinised;
			
			if(result.IsSuccess) 
			{
				m_isInit = true;
				if(OnIAPInitializedEvent != null)
					OnIAPInitializedEvent();

				// Each owned purchase is announced again by SKU on every successful
				// initialization, so whatever listeners grant must be safe to grant twice.
				for(int i = 0; i < AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count; i++)
				{
					if(OnAndroidInventoryLoadedEvent != null)
						OnAndroidInventoryLoadedEvent(AndroidInAppPurchaseManager.Client.Inventory.Purchases[i].SKU);
				}
			}
		}
		
		//-----------------------------------------------------------------------------------
		private void OnStoreKitInitCompleteHandler(Result result) 
		{
			PaymentManager.OnStoreKitInitComplete -= OnStoreKitInitCompleteHandler;
			
			if(result.IsSucceeded) 
			{
				m_isInit = true;
				if(OnIAPInitializedEvent != null)
					OnIAPInitializedEvent();
			} 
			else 
			{
				Debug.Log("Init Failed:" + result.Error.Code + " / " + result.Error.Message);
			} 
		}
		
		//-----------------------------------------------------------------------------------
		private void OnAndroidProductPurchased(BillingResult result)
		{
			// Decided before the SKU is removed, so the event below still reports it as
			// consumable. A failed consumable purchase leaves its SKU in the list.
			bool isConsumable = pendingConsumables.Contains (result.Purchase.SKU);

			if (result.IsSuccess && isConsumable) 
			{
				AndroidInAppPurchaseManager.Client.Consume (result.Purchase.SKU);
				pendingConsumables.Remove(result.Purchase.SKU);
			}

			if(OnProductPurchasedEvent != null)
					OnProductPurchasedEvent(result.Purchase.SKU, result.IsSuccess, result.Message, isConsumable);
		}

		private static void OnAndroidProductConsumed(BillingResult result)
		{
			Debug.Log ("OnAndroidProductConsumed " + result.Purchase.SKU);
		}
		
		//-----------------------------------------------------------------------------------
		private void OnAppleTransactionComplete(PurchaseResult response) 
		{
			// Hidden first, so the preloader shown by a purchase call is cleared whatever the
			// outcome, including Deferred.
			IOSNativeUtility.HidePreloader();

			IAPProduct iapProduct = GetProductDetails(response.ProductIdentifier);
			
			switch(response.State) 
			{
				// Restored transactions fall through and are reported exactly like new purchases.
				case PurchaseState.Purchased:
				case PurchaseState.Restored:
				if(OnProductPurchasedEvent != null)
					OnProductPurchasedEvent(response.ProductIdentifier, true, string.Empty, iapProduct.isConsumable);
				break;	
				
				// Deferred raises no event, so listeners get nothing for this transaction here.
				case PurchaseState.Deferred:
				Debug.Log("Purchase Deffered.");
				break;
				
				case PurchaseState.Failed:
				if(OnProductPurchasedEvent != null)
					OnProductPurchasedEvent(response.ProductIdentifier, false, response.Error.Message, iapProduct.isConsumable);
				break;
			}
		} 
	}
}
