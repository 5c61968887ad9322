/*
 * Builds the CG gallery grid from the gallery XML. Each thumb element becomes one item, and its
 * child elements are variants whose key names a bool in the global var table. After the remote
 * asset index loads, each item opens a CG view panel with its unlocked variants. Items with any
 * unlocked variant load their thumbnail and are unlocked. Loaded thumbnails are kept and released
 * on destroy. Offline, a warning is shown; online, the grid's top padding is set to zero.
 */
using Bravonex.Lib.Asset;
using LanmeTia.Json;
using LanmeTia.Networking;
using NovelData;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using MobileVarTable = Bravonex.Lib.Xkomachi.VarTable;

public class IMHGalleryPanel : GalleryPanelBase
{
	[SerializeField] private GameObject cgItemPrefab;
	[SerializeField] private GameObject cgViewPanelPrefab;
	[SerializeField] private TextAsset galleryXML;
	[SerializeField] private GameObject content;
	[SerializeField] private GameObject offlineWarning;

	private BravonexAssetManager assetManager;
	private List<AssetInstance<Sprite>> releasingList = new List<AssetInstance<Sprite>>();

	void Start()
	{
		var xdoc = XDocument.Parse(galleryXML.text);
		// With no stored global table, an empty table is used instead of the null value.
		var gvt = SaveManager.Instance.GlobalVarTable == null
			? new MobileVarTable()
			: new MobileVarTable(SaveManager.Instance.GlobalVarTable);

		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			this.offlineWarning.SetActive(false);
			var padding = GetComponent<GridLayoutGroup>().padding;
			padding.top = 0;
			GetComponent<GridLayoutGroup>().padding = padding;
		}
		// Warning visibility follows reachability as it is when the panel starts.
		this.offlineWarning.SetActive(Application.internetReachability == NetworkReachability.NotReachable);

		BravonexAssetManager.New(NovelConstants.Instance.NovelResourceRemoteRoot,
			"/xml/" + (Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android") + "/index.gallery.xml", true,
			(manager) =>
		{
			this.assetManager = manager;
			foreach (var thumb in xdoc.Descendants("thumb"))
			{
				// Counts every child node, including any text or comment nodes, as a variant. The
				// indexes below are positions among these nodes.
				var count = thumb.Nodes().Count();

				// unlockedDifs below is a deferred LINQ query, so the flags are read again from
				// gvt each time it is enumerated: at Count() and on every click.
				var cgItem = content.AddChild(cgItemPrefab);

				// unlock
				var unlockedDifs = thumb.Nodes().Select((XNode dif, int index) => new { dif = dif, index = index })
					.Where(pair => (gvt[(pair.dif as XElement).Attribute("key").Value] as Bravonex.Lib.Xkomachi.IBoolType).ToBool());

				// behaviour
				cgItem.GetComponent<Button>().onClick.AddListener(() =>
				{
					var cgViewPanel = ralviRenRoot.Root.AddChild(cgViewPanelPrefab);
					// A zero sizeDelta makes the view panel exactly the size of its anchor
					// rectangle.
					cgViewPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					cgViewPanel.GetComponent<CGViewPanel>().assetManager = manager;
					cgViewPanel.GetComponent<CGViewPanel>().DifferenceNumber = count;
					cgViewPanel.GetComponent<CGViewPanel>().AvailableDifference = unlockedDifs.Select(pair =>
						new CGInformation((pair.dif as XElement).Attribute("key").Value, pair.index)).ToList();
				});
				// FixSize runs once per thumb, so the reported size is refreshed as items are
				// added.
				FixSize();

				if (unlockedDifs.Count() > 0)
				{
					var factory = assetManager.GetImage(thumb.Attribute("key").Value);
					var asset = factory.Create();
					this.releasingList.Add(asset);
					cgItem.GetComponent<CGItem>().Activate();
					// Unlock receives the texture, the unlocked count and the total, for example 2
					// of 3 variants.
					asset.AddLoadCallback((texture) => cgItem.GetComponent<CGItem>().Unlock(texture, unlockedDifs.Count(), count));
				}
			}
		});
	}

	void OnDestroy()
	{
		foreach (var asset in this.releasingList)
		{
			asset.Release();
		}
	}
}
