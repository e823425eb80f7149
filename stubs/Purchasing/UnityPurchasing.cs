// Stand-in for Unity IAP (UnityEngine.Purchasing): the app store's billing, answering unpaid.
// Initialize answers on the next frame with the products asked for, priced as asked. A purchase
// answers on the next frame and fails unless a test has set PurchasesSucceed; a paid product gets
// a Google Play receipt in Unity IAP's form: {"Store","TransactionID","Payload"}, where Payload
// holds {"json","signature"} (the signature is not a real one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		// Test switch: false (the default) makes every purchase fail; true makes purchases succeed.
		public static bool PurchasesSucceed;

		private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
		};

		public static void Initialize(IDictionary<string, decimal> prices, string isoCurrencyCode, Action<List<Product>> onInitialized)
		{
			List<Product> products = new List<Product>();
			foreach (KeyValuePair<string, decimal> price in prices)
			{
				string priceString = isoCurrencyCode + " " + price.Value.ToString("0.00", CultureInfo.InvariantCulture);
				products.Add(new Product(price.Key, new ProductMetadata(priceString, isoCurrencyCode, price.Value)));
			}
			EngineHost.Later(() => onInitialized(products));
		}

		public static void InitiatePurchase(Product product, Action<Product> onPurchased, Action<Product> onFailed)
		{
			bool paid = PurchasesSucceed;
			EngineHost.Later(() =>
			{
				if (!paid)
				{
					onFailed(product);
					return;
				}
				product.receipt = MakeReceipt(product.id);
				onPurchased(product);
			});
		}

		private static string MakeReceipt(string productId)
		{
			string token = Guid.NewGuid().ToString("N");
			string purchase = JsonSerializer.Serialize(new
			{
				orderId = "GPA." + token.Substring(0, 16),
				productId = productId,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseState = 0,
				purchaseToken = token
			}, s_json);
			string payload = JsonSerializer.Serialize(new { json = purchase, signature = "unsigned" }, s_json);
			return JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = token, Payload = payload }, s_json);
		}
	}
}
