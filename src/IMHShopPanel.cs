/*
 * Fetches the purchase list from the API and builds a billing catalog from it. Once billing
 * reports available items, it fills the shop buttons with prices, discount badges and bought
 * states. Buying, or restoring, runs through OnStorePurchaseSucceeded, which records "passport"
 * plus the button index in nonConsumableItems after the API confirms; the bought checks read these
 * same entries.
 */
using NovelData;
using NovelUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ralviRen;

public class IMHShopPanel : MonoBehaviour
{
	[SerializeField] GameObject shopItemsRoot;
	[SerializeField] List<IMHShopItemButton> itemButtons;

	[SerializeField] Sprite discount33;
	[SerializeField] Sprite discount66;
	[SerializeField] Sprite discountSP;

	class APIShopDataCache
	{
		internal APIShopDataCache (LanmeTia.Json.DataPurchase data)
		{
			this.data = data;
			this.cachedDate = DateTime.Now;
		}

		internal LanmeTia.Json.DataPurchase data{ get; private set; }

		internal DateTime cachedDate{ get; private set; }
	}

	/// <summary>
	/// Static, so it outlives the panel; it is replaced on each successful fetch.
	/// </summary>
	static APIShopDataCache dataCache;

	/// <summary>
	/// Polls the condition once per frame and runs the action on the first frame it is true, which
	/// may be the very first check.
	/// </summary>
	IEnumerator WaitUntil (System.Action action, Func<bool> condition)
	{
		while (!condition()) {
			yield return null;
		}
		action ();
	}

	void Start ()
	{
		LanmeTia.Networking.NovelAPI.SendPurchaseList (
			(s) => {
				dataCache = new APIShopDataCache (s);
				// initialize billing
				LanmeTia.Billing.Catalog catalog = new LanmeTia.Billing.Catalog ();
				// Only an item_type of exactly "consumable" becomes CONSUMABLE; any other value
				// becomes PERSISTENT.
				foreach (var ite in s.items) {
					catalog.Items.Add (new LanmeTia.Billing.Catalog.Item (ite.product_id, 
					                                                   ite.item_type == "consumable" 
							? LanmeTia.Billing.BillingType.CONSUMABLE 
							: LanmeTia.Billing.BillingType.PERSISTENT));
				}
				var billing = LanmeTiaBilling.Instance;
				DontDestroyOnLoad (billing);
				billing.Init (catalog);
				// A null AvailableItems is treated as billing not being ready yet, so the
				// presentation waits for it.
				StartCoroutine (WaitUntil (() => {InitPresentation (dataCache.data);},
				                           () => LanmeTiaBilling.Instance.AvailableItems != null));
		},
	(e) => {
			new ralviRenDialogBuilder ().SetTitle (Language.Current.LocalizedText ("network_error"))
					.SetBody (Language.Current.LocalizedText ("shopitem_fetch_error"))
					.AddCancelButton (Language.Current.LocalizedText ("OK")).Build ();
		});
	}

	Sprite DiscountSprite (int purchaseValue)
	{
		// For example, 0 gives no badge, 33 and 66 get their own sprites, and any other value such
		// as 50 gets the special sprite.
		switch (purchaseValue) {
		case 0:
			return null;
		case 33:
			return discount33;
		case 66:
			return discount66;
		default:
			return discountSP;
		}
	}

	void InitPresentation (LanmeTia.Json.DataPurchase data)
	{
		foreach (var ap in data.items) {
			Debug.Log (ap.product_id);
		}
		foreach (var ap in LanmeTiaBilling.Instance.AvailableItems) {
			Debug.Log (ap.Price);
		}
		shopItemsRoot.SetActive (true);
		var purchasedNonConsumableItems = SaveManager.Instance.nonConsumableItems;
		foreach (IMHShopItemButton button in this.itemButtons) {
			try {
				// First throws when nothing matches, so a button with no active API item or no
				// matching store item ends up in the catch.
				var apiItem = data.items.First (p => IdToIndex (p.product_id) == button.InnerId && p.status);
				var item = LanmeTiaBilling.Instance.AvailableItems.First (p => p.Id == apiItem.product_id);

				bool isBought;
				// Index 100 counts as bought if passport0, passport1 and passport2 are all owned,
				// or if passport100 is. A single index such as 1 counts as bought if passport1 or
				// passport100 is owned.
				if (button.InnerId == 100) {
					isBought = new[] {
						"0",
						"1",
						"2"
					}.Select (s => "passport" + s).All (p => purchasedNonConsumableItems.Contains (p))
							|| purchasedNonConsumableItems.Contains ("passport100");
				} else {
					isBought = new[] {
						button.InnerId.ToString (),
						"100"
					}.Select (s => "passport" + s).Any (p => purchasedNonConsumableItems.Contains (p));
				}
				button.Set (isBought, item, DiscountSprite (apiItem.discount));
				if (!isBought) {
					button.OnClick = this.OnButtonClick;
				}
			} catch (Exception e) {
				Debug.Log ("wrong: " + e.ToString ());
				// The first failure stops the loop, so the remaining buttons stay unset.
				break;
			}
		}
	}

	IEnumerator Delay (System.Action delayedAction, Func<bool> condition)
	{
		while (!condition ()) {
			yield return 0;
		}
		delayedAction.Invoke ();
	}

	void OnButtonClick (int innerId)
	{
		Debug.Log (innerId);
		// This is the reverse lookup from index to store item. For index 100 it picks the first
		// item whose ID matches none of the three keywords.
		var ite = LanmeTiaBilling.Instance.AvailableItems.FirstOrDefault (p => IdToIndex (p.Id) == innerId);
		Debug.Log (ite);

		System.Action show = delegate {
					LanmeTiaBilling.Instance.RequestPurchase (ite, result => OnStorePurchaseSucceeded (result, innerId, delegate {}));
		};
		if (innerId == 100) {
			// Buying the index-100 item while any passport is already owned requires confirming a
			// warning. OK starts the purchase; Cancel drops it.
			if (NovelData.SaveManager.Instance.nonConsumableItems.Any (
				item => item.Contains ("passport"))) {
				new ralviRenDialogBuilder ().SetTitle (Language.Current.LocalizedText ("Warning!"))
						.SetBody (Language.Current.LocalizedText ("purchase_already_warn"))
						.AddButton (Language.Current.LocalizedText ("OK"), delegate {show();return true;})
						.AddCancelButton (Language.Current.LocalizedText ("Cancel"))
						.SetHorizontalButtonStyle ().Build ();
				return;
			}			
		}
		show();
	}

	public void OnRestoreButton ()
	{
		// The index is recomputed from each restored item's ID, so a restore records the same
		// passport key a direct purchase would.
		LanmeTiaBilling.Instance.Restore (result => OnStorePurchaseSucceeded (result, IdToIndex (result.Item.Id), delegate {}));
	}

	/// <summary>
	/// Raises the store purchase succeeded event.
	/// </summary>
	void OnStorePurchaseSucceeded (LanmeTia.Billing.Result result, int innerId, System.Action<bool> completion)
	{
		Debug.Log (innerId);
		if (result.State == LanmeTia.Billing.Result.BillingState.SUCCESS) {
			// A null store signature is sent as an empty string. The passport is recorded only
			// inside the API success callback.
			LanmeTia.Networking.NovelAPI.SendPurchase (result.Item.Id, 0, result.Token, result.Signature ?? string.Empty, s => {
				NovelData.SaveManager.Instance.nonConsumableItems.Add ("passport" + innerId);
				NovelData.SaveManager.Instance.GainLife (0);
				new ralviRenDialogBuilder ().SetTitle (Language.Current.LocalizedText ("Success"))
						.SetBody (Language.Current.LocalizedText ("purchase_success"))
						.AddCancelButton (Language.Current.LocalizedText ("OK")).Build ();
				completion (true);
			}, e => {
				new ralviRenDialogBuilder ().SetTitle (Language.Current.LocalizedText ("Error"))
						.SetBody (e).AddCancelButton (Language.Current.LocalizedText ("OK")).Build ();
						completion (false);
			});
		} else {
			new ralviRenDialogBuilder ().SetTitle (Language.Current.LocalizedText ("Error"))
					.SetBody (result.Reason).AddCancelButton (Language.Current.LocalizedText ("OK")).Build ();
			completion (false);
		}
	}

	int IdToIndex (string productId)
	{
		// Only lowercase and capitalized spellings match. Checks run in order, so an ID containing
		// two keywords gets the earlier index.
		if (productId.Contains ("bravonex") || productId.Contains ("Bravonex")) {
			return 0;
		}
		if (productId.Contains ("amane") || productId.Contains ("Amane")) {
			return 1;
		}
		if (productId.Contains ("others") || productId.Contains ("Others")) {
			return 2;
		}
		return 100;
	}
}
