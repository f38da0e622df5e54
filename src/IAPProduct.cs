/*
 * Plain serializable record of one store product, filled from the Android inventory by
 * IAPManager.GetProductDetails.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPProduct
{
	public string productId;
	public string title;
	public string description;
	public float price;
	public string localizedPrice;
	public string currencyCode;
	public bool	isConsumable;
}
