// Stand-in for Unity IAP (UnityEngine.Purchasing): the store's price details for a product.
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string currencyCode, decimal price)
		{
			localizedPriceString = priceString;
			isoCurrencyCode = currencyCode;
			localizedPrice = price;
		}

		public string localizedPriceString { get; private set; }

		public string isoCurrencyCode { get; private set; }

		public decimal localizedPrice { get; private set; }
	}
}
