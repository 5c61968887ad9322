// Stand-in for the Google Play store's billing, written for this repository and built with the
// game like a plug-in script: the store offers the catalog's items at the prices set in
// StorePrices, answers every purchase unpaid and holds no purchases, so consume and restore find
// nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanmeTia.Billing
{
	internal class BillingGoogleImpl : BillingImpl
	{
		public static readonly BillingGoogleImpl Instance = new BillingGoogleImpl();

		public void onStart(BillingParent parent, Catalog catalog)
		{
			parent.setAvailableItems(catalog.Items.Select(item => new Item(item.Type, item.Id, item.Id, string.Empty, StorePrices.Of(item.Id))).ToList());
		}

		public void requestPurchase(BillingParent parent, Item item, Action<Result> act)
		{
			act(new Result(Result.BillingState.FAILED, item, null, "unpaid"));
		}

		public void requestConsume(BillingParent parent, string sku) {}

		public List<Result> getPurchasedItems()
		{
			return new List<Result>();
		}

		public void onEnabled(BillingParent parent) {}

		public void onDisabled(BillingParent parent) {}

		public void restore(Action<Result> act) {}
	}

	// The store's price of each product, as its console sets them; a test sets them here.
	public static class StorePrices
	{
		public static readonly Dictionary<string, string> ById = new Dictionary<string, string>();

		internal static string Of(string id)
		{
			return ById.TryGetValue(id, out var price) ? price : string.Empty;
		}
	}
}
