// Stand-in for Unity IAP (UnityEngine.Purchasing): a product of the app store; it carries a
// receipt once it has been paid for.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		public Product(string id, ProductMetadata metadata)
		{
			this.id = id;
			this.metadata = metadata;
		}

		public string id { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public string receipt { get; internal set; }

		public bool hasReceipt
		{
			get { return receipt != null; }
		}
	}
}
