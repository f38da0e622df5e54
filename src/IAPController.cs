/*
 * Scene-side entry point for purchases: a persistent singleton that passes the inspector-set
 * product lists and key to IAPManager in Start. It listens to the manager's events between
 * OnEnable and OnDisable and turns successful purchases or replayed Android inventory into in-game
 * rewards. OnEnable runs before Start, so the handlers are attached before initialization begins.
 * Index-based calls resolve against the Android SKU list on every platform.
 */
using System.Collections.Generic;
using IAP;
using UnityEngine;

public class IAPController : MonoBehaviour 
{
	//===================================================================================
	[SerializeField]
	private string 			androidSecretKey;

	[SerializeField]
	private List<string> 	androidSKU;

	[SerializeField]
	private List<string> 	iosProductID;

	//===================================================================================
	private static IAPController _controller;

	public static IAPController SharedController
	{
		get
		{
			return _controller;
		}
	}

	/// <summary>
	/// Forwards to the manager, so it reads false until the store's initialization chain has
	/// finished.
	/// </summary>
	public bool IsIAPInitialized
	{
		get
		{
			return IAPManager.SharedInstance.IsInAppInitialized();
		}
	}

	//===================================================================================
	void Awake()
	{
		if (_controller == null) 
		{
			_controller = this;
            DontDestroyOnLoad(gameObject);
		}
		else 
		{
			DestroyImmediate(gameObject);
		}
	}
	
	//===================================================================================
	void OnEnable()
	{
		IAPManager.SharedInstance.OnIAPInitializedEvent += OnIAPInitSuccess;
		IAPManager.SharedInstance.OnAndroidInventoryLoadedEvent += OnAndroidInventoryLoadedSuccess;
		IAPManager.SharedInstance.OnProductPurchasedEvent += OnProductPurchased;
	}
	
	//===================================================================================
	void Start ()
	{
		IAPManager.SharedInstance.InitIAP(iosProductID, androidSKU, androidSecretKey);
	}
	
	//===================================================================================
	void OnDisable()
	{
		IAPManager.SharedInstance.OnIAPInitializedEvent -= OnIAPInitSuccess;
		IAPManager.SharedInstance.OnAndroidInventoryLoadedEvent -= OnAndroidInventoryLoadedSuccess;
		IAPManager.SharedInstance.OnProductPurchasedEvent -= OnProductPurchased;
	}

	//===================================================================================
	public List<string> GetAllProductIDs()
	{
		// Returns the serialized list itself, not a copy, and AwardIAP relies on its order.
		return androidSKU;
	}

	public string GetProductID(int index)
	{
		// Throws ArgumentOutOfRangeException for an index outside the list.
		return androidSKU[index];
	}

	//-----------------------------------------------------------------------------------
	public IAPProduct GetProductDetails(int index)
	{
		return GetProductDetails( GetProductID(index) );
	}
	
	public IAPProduct GetProductDetails(string productID)
	{
		return IAPManager.SharedInstance.GetProductDetails(productID);
	}
	
	//-----------------------------------------------------------------------------------
	public void PurchaseConsumableProduct(int index)
	{
		PurchaseConsumableProduct( GetProductID(index) );
	}
	
	public void PurchaseConsumableProduct(string productID)
	{
		IAPManager.SharedInstance.PurchaseConsumableItem(productID);
	}

	//-----------------------------------------------------------------------------------
	public void PurchaseNonConsumableProduct(int index)
	{
		PurchaseNonConsumableProduct( GetProductID(index) );
	}
	
	public void PurchaseNonConsumableProduct(string productID)
	{
		IAPManager.SharedInstance.PurchaseNonConsumableItem(productID);
	}

	public void RestorePurchases()
	{
		IAPManager.SharedInstance.RestoreNonConsumableItems();
	}	

	//===================================================================================
	private void OnIAPInitSuccess()
	{
		Debug.Log("In App Purchase Manger Initialized!!!");
	}
	
	private void OnAndroidInventoryLoadedSuccess(string productID)
	{
		// Owned Android items are re-awarded on each successful initialization. The PlayerPrefs
		// writes below simply set the same flag again.
		AwardIAP(productID);
	}
	
	private void OnProductPurchased(string productID, bool result, string errorMessage, bool isConsumable)
	{
		// Failures are only logged, and isConsumable is not used here.
		if(result)
		{
			AwardIAP(productID);
		}
		else
		{
			Debug.Log("InApp Purchase Failed. Reason = "+errorMessage);
		}
	}

	private void AwardIAP(string productID)
	{
		List<string> products = GetAllProductIDs();
		
		// The position in the SKU list picks the reward: index 0 disables ads, index 1 sets the
		// PlayerPrefs key "_currentCar1" to 1, and index 2 sets "_currentCar2". Reaching the check
		// for index 1 needs at least two entries, and an id matching none of the first two needs
		// at least three.
		if(products[0] == productID)
		{
			AdsManager.SharedInstance.DisableAllAds();
		}
		else if(products[1] == productID)
		{
			PlayerPrefs.SetInt("_currentCar"+1, 1);
		}
		else if (products[2] == productID)
		{
			PlayerPrefs.SetInt("_currentCar"+2, 1);
		}

		Debug.Log("Award user against purchased item.");
	}
}
