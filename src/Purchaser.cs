using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP. The store is initialised with the product ids and catalogue
/// prices set here; the receipts of paid products are kept so that a VIP subscription's expiry can
/// be read from them.
/// </summary>
public class Purchaser : MonoBehaviour
{
	[SerializeField] private List<string> m_productIds = new List<string>();
	// Catalogue price of each product, in the same order as m_productIds.
	[SerializeField] private List<float> m_prices = new List<float>();
	[SerializeField] private string m_currencyCode = "USD";
	// Products that are VIP subscriptions, and how long one purchase lasts.
	[SerializeField] private List<string> m_vipProductIds = new List<string>();
	[SerializeField] private int m_vipDays = 30;

	private List<Product> m_products;
	private List<string> m_receipts = new List<string>();

	private void Start()
	{
		Dictionary<string, decimal> prices = new Dictionary<string, decimal>();
		for (int i = 0; i < m_productIds.Count; i++)
		{
			prices[m_productIds[i]] = i < m_prices.Count ? (decimal)m_prices[i] : 0m;
		}
		UnityPurchasing.Initialize(prices, m_currencyCode, OnInitialized);
	}

	private void OnInitialized(List<Product> products)
	{
		m_products = products;
		RefreshReceipts();
	}

	public bool IsInitialized()
	{
		return m_products != null;
	}

	private Product Find(string id)
	{
		if (m_products == null)
		{
			return null;
		}
		return m_products.Find(p => p.id == id);
	}

	public string GetLocalisedPrice(string id)
	{
		Product product = Find(id);
		return product == null ? string.Empty : product.metadata.localizedPriceString;
	}

	public void BuyProductID(string id, Action<Product> onSuccess, Action onFailed)
	{
		Product product = Find(id);
		if (product == null)
		{
			Debug.Log("Purchaser --> Product not available: " + id);
			onFailed();
			return;
		}
		UnityPurchasing.InitiatePurchase(product, p =>
		{
			RefreshReceipts();
			onSuccess(p);
		}, p =>
		{
			Debug.Log("Purchaser --> Purchase failed: " + p.id);
			onFailed();
		});
	}

	/// <summary>
	/// Takes the receipts of the paid products again and lets PlayFab update the VIP expiry from
	/// them.
	/// </summary>
	public void RefreshReceipts()
	{
		m_receipts.Clear();
		if (m_products != null)
		{
			foreach (Product product in m_products)
			{
				if (product.hasReceipt)
				{
					m_receipts.Add(product.receipt);
				}
			}
		}
		if (Bootstrap.Instance != null && Bootstrap.Instance.PlayfabManager != null)
		{
			Bootstrap.Instance.PlayfabManager.UpdateVipExpiryDateFromReceipt();
		}
	}

	/// <summary>
	/// The latest expiry (UTC) of the VIP subscriptions in the receipts: purchase time plus
	/// m_vipDays. DateTime(0) when there is none.
	/// </summary>
	public DateTime GetExpiryForVipFromReceipts()
	{
		DateTime latest = new DateTime(0);
		foreach (string receipt in m_receipts)
		{
			// Unity IAP receipt: {"Store", "TransactionID", "Payload"}; the Google Play payload holds
			// the purchase as a JSON string in "json".
			using (JsonDocument unified = JsonDocument.Parse(receipt))
			using (JsonDocument payload = JsonDocument.Parse(unified.RootElement.GetProperty("Payload").GetString()))
			using (JsonDocument purchase = JsonDocument.Parse(payload.RootElement.GetProperty("json").GetString()))
			{
				string productId = purchase.RootElement.GetProperty("productId").GetString();
				if (!m_vipProductIds.Contains(productId))
				{
					continue;
				}
				long purchaseTime = purchase.RootElement.GetProperty("purchaseTime").GetInt64();
				DateTime expiry = DateTimeOffset.FromUnixTimeMilliseconds(purchaseTime).UtcDateTime.AddDays(m_vipDays);
				if (expiry > latest)
				{
					latest = expiry;
				}
			}
		}
		return latest;
	}
}
