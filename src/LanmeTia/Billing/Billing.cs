/*
 * Billing data types and a catalog loaded from an XML text asset in Resources. Catalog.LoadXML
 * reads the element named after the current platform, then the common element, and takes id and
 * type from each item child. BillingDummyImpl reports every catalog entry as available. It answers
 * purchases with a success after a delay, without contacting a store.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using UnityEngine;
using System.Linq;
using LanmeTia;
using LanmeTia.Billing;

namespace LanmeTia.Billing {
	public class Item {
		public readonly BillingType Type;
		public readonly string Id;
		public readonly string Name;
		public readonly string Description;
		public readonly string Price;

		public Item(BillingType type, string id, string name, string description, string price) {
			this.Type = type;
			this.Id = id;
			this.Name = name;
			this.Description = description;
			this.Price = price;
		}
	}

	public class Result {
		public enum BillingState {
			 SUCCESS
			,FAILED
		}

		public readonly BillingState State;
		public readonly Item Item;
		public readonly string Token;
		public readonly string Reason;
		/// <summary>
		/// Signature is the only field that is not readonly, so it can be set after the result is
		/// built.
		/// </summary>
		public string Signature;

		public Result(BillingState state, Item item, string token, string reason) {
			this.State = state;
			this.Item = item;
			this.Token = token;
			this.Reason = reason;
		}

		public bool IsSuccess {
			get { return this.State == BillingState.SUCCESS; }
		}
	}

	public class Catalog {
		const string CONFIG_PATH = "/Resources/catalog";
		public readonly List<Item> Items = new List<Item>();


		public Catalog() {
		}

		/// <summary>
		/// Inside Catalog the name Item means this id-and-type pair, not the outer Item, so Items
		/// holds these.
		/// </summary>
		public class Item {
			public readonly string Id;
			public readonly BillingType Type;

			public Item(string id, BillingType type) {
				this.Id = id;
				this.Type = type;
			}
		}

		#region XML入出力プライベートメソッド
		public void LoadXML() {
			var xmlDoc = new XmlDocument();
			// A null resolver keeps XmlDocument from fetching external resources the XML refers
			// to.
			xmlDoc.XmlResolver = null;
			TextAsset text = Resources.Load<TextAsset>("catalog");
			xmlDoc.LoadXml(text.text);
			
			// Android
			var platform = Application.platform.ToString();
			// Items under the element named after Application.platform, such as Android, are added
			// before the common ones, so a common entry with a duplicate id is skipped and the
			// platform entry wins.
			addItems(Items, xmlDoc.DocumentElement, platform);
			addItems(Items, xmlDoc.DocumentElement, "common");
		}

		private void addItems(List<Item> items, XmlElement nodes, string name) {
			foreach (XmlNode node in nodes.ChildNodes) {
				if (node.NodeType == XmlNodeType.Element && node.Name == name) {
					foreach (XmlNode node2 in node.ChildNodes) {
						if (node2.NodeType == XmlNodeType.Element && node2.Name == "item") {
							var item = parseItem((XmlElement)node2);
							// Ids stay unique in the list; each check scans the whole list.
							if (items.All(x => x.Id != item.Id)) {
								items.Add(item);
							}
						}
					}
				}
			}
		}

		private Item parseItem(XmlElement elem) {
			var id = elem.GetAttribute("id");
			var type = elem.GetAttribute("type");

			if (id == null || type == null) {
				throw new Exception("Invalid purchase catalog!");
			}
			// Only the exact strings consumable and persistent are accepted; any other type
			// throws.
			if (type == "consumable") {
				return new Item(id, BillingType.CONSUMABLE);
			} else if (type == "persistent") {
				return new Item(id, BillingType.PERSISTENT);
			} else {
				throw new Exception("Item type must be consumable/persistent.");
			}
		}

		#endregion XML入出力プライベートメソッド
	}

	/// <summary>
	/// APIをUnityに 橋渡し します
	/// </summary>
	internal class BillingDummyImpl : BillingImpl {
		public void onStart(BillingParent parent, Catalog catalog) {
			var list = new List<Item>();
			foreach (var item in catalog.Items) {
				// Name, description and price are empty because only the catalog's id and type are
				// known here.
				list.Add(new Item(item.Type, item.Id, string.Empty, string.Empty, string.Empty));
				Debug.Log(item.Id);
			}
			parent.setAvailableItems(list);
		}

		public void requestPurchase(BillingParent parent, Item item, Action<Result> act) {
			// The dispatcher hosts the coroutine because this class is not a MonoBehaviour.
			LanmeTiaEventDispatcher.Instance.StartCoroutine(hoge(item, act));
		}

		IEnumerator hoge(Item item, Action<Result> act) {
			yield return new WaitForSeconds(1.0f);
			// Every purchase succeeds after one second, with fixed token and reason strings.
			act(new Result(Result.BillingState.SUCCESS, item, "hoge", "fuga"));
		}

		public void onEnabled(BillingParent parent) {}
		
		public void onDisabled(BillingParent parent) {}
		
		public List<Result> getPurchasedItems() {
			// No purchases are tracked, so each call returns a new empty list.
			return new List<Result>();
		}
		
		public void requestConsume(BillingParent parent, string sku) {}
		
		/// <summary>
		/// The restore callback is never invoked.
		/// </summary>
		public void restore(Action<Result> act) {}
	}
}
