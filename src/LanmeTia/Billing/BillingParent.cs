/*
 * Internal contract handed to billing backends, which gives it the purchasable item list and user
 * name.
 */
using System.Collections.Generic;

namespace LanmeTia.Billing
{
	/// <summary>
	/// LinkUを内包するクラスのインターフェイス
	/// LanmeTiaManager
	/// </summary>
	interface BillingParent
	{
        // 購入可能アイテムの一覧を登録する
		void setAvailableItems (List<Item > availableItems);

		void setUserName (string userName);
	}
}
