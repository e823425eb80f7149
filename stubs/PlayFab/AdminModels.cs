// Stand-in for the PlayFab admin SDK models (PlayFab.AdminModels): the drop-table types that
// InventoryManager fills. CatalogItem and ItemInstance live only in PlayFab.ClientModels.
using System.Collections.Generic;

namespace PlayFab.AdminModels
{
	public enum ResultTableNodeType
	{
		ItemId,
	}

	public class ResultTableNode
	{
		public ResultTableNodeType ResultItemType;
		public string ResultItem;
		public int Weight;
	}

	public class RandomResultTable
	{
		public List<ResultTableNode> Nodes = new List<ResultTableNode>();
	}
}
