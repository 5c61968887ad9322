/*
 * BillingType marks items consumable, persistent or unknown, numbered 0 to 2. BillingImpl is an
 * internal backend contract: start with a catalog, purchase and restore through Result callbacks,
 * consume by sku, list purchases, enable or disable.
 */
using System;
using System.Collections.Generic;
namespace LanmeTia.Billing
{
	public enum BillingType
	{
		CONSUMABLE = 0,
		PERSISTENT = 1,
		UNKNOWN    = 2
	}

	interface BillingImpl
	{
        // バックエンドが立ち上がった
        void onStart(BillingParent parent, Catalog catalog);

        // アイテムを購入
		void requestPurchase(BillingParent parent, Item item, Action<Result> act);

        // 残りは使う
		void requestConsume(BillingParent parent, string sku);

        // 購入したアイテム一覧
		List<Result> getPurchasedItems();

        // disable to enable
        void onEnabled(BillingParent parent);

        // to enable disable 
        void onDisabled(BillingParent parent);

        // 復元する
		void  restore(Action<Result> act);
	}
}
