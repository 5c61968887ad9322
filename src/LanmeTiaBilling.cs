/*
 * Unity-side entry point for in-app billing. It chooses a store implementation from the settings
 * and passes requests on to it. Init must run first: it stores the catalog and then starts the
 * implementation. The implementation can report available items back through setAvailableItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanmeTia;
using LanmeTia.Billing;

public class LanmeTiaBilling : MonoBehaviour, BillingParent {

	private BillingImpl impl;
	
	public static LanmeTiaBilling Instance {
		get {
			return LanmeTia.SingletonAutoNew<LanmeTiaBilling>.Instance;
		}
	}
	
	public Catalog Catalog { get; private set; }
	public List<Item> AvailableItems { get; private set; }
	public List<string> UnavailableIds { get; private set; }

	/// <summary>
	/// アプリを使用するユーザーのID。デフォルトではデバイスIDが使用される
	/// </summary>
	public string UserId { get; private set; }

	public void setAvailableItems(List<Item> availableItems) {
		this.AvailableItems = availableItems;
		if (this.Catalog.Items != null) {
			// Catalog ids with no matching available item: catalog a, b, c with a and c available
			// gives [b].
			this.UnavailableIds = this.Catalog.Items.Where(z => !availableItems.Any(it => it.Id == z.Id)).Select(z => z.Id).ToList();
		}
	}

	// BillingParent
	public void setUserName(string userName) {
		UserId = userName;
	}
	
	public void Init(Catalog catalog) {
		UserId = string.Empty;
		// Catalog is set before onStart because the implementation may call setAvailableItems,
		// which reads it.
		Catalog = catalog;
		AvailableItems = null;

		var setting = LanmeTiaSetting.Load();
		
		if (setting.AndroidType == LanmeTiaSetting.ANDROID_TYPE.GOOGLEPLAY) {
			impl = BillingGoogleImpl.Instance;
		} else {
			// Only Google Play is supported; any other setting throws and impl stays unset.
			throw new Exception("Unknown platform: " + setting.AndroidType);
		}
		impl.onStart(this, Catalog);

	}
	
	#region callback

	void OnEnable() {
		// Before Init there is no implementation, so these hooks do nothing.
		if (impl != null) {
			impl.onEnabled(this);
		}
	}
	
	void OnDisable() {
		if (impl != null) {
			impl.onDisabled(this);
		}
	}

	#region API

	public void RequestPurchase(Item item, Action<Result> act) {
		// The wrapper lets callers pass a null callback.
		impl.requestPurchase(this, item, resultParam => { 
			if (act != null) {
				act(resultParam);
			}
		});
	}

	public void RequestConsume(String product_id) {
		// This and the calls below must follow Init, since impl is assigned only there.
		impl.requestConsume(this, product_id);
	}
	/// <summary>
	/// 購入済みのアイテムを取得する
	/// </summary>
	public List<Result> GetPurchasedItems() {
		return impl.getPurchasedItems();
	}
	/// <summary>
	/// リストアを実行する
	/// </summary>
	public void Restore(Action<Result> act) {
		impl.restore(resultParam => {
			if (act != null) {
				act (resultParam);
			}
		});
	}
	#endregion API
	#endregion callback
}
