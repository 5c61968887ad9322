/*
 * Builds the gallery grid. It parses galleryXML and the saved global variable table, and after the
 * asset manager is created it adds one CGItem per "thumb" element. A child of a thumb counts as
 * unlocked when the global variable named by its "key" attribute is true. Only thumbs with an
 * unlocked child load their thumbnail image and call Unlock. Clicking an item opens a CGViewPanel
 * with that thumb's unlocked children, and OnDestroy releases every loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using ralviRen;

using uLU = ralviRen.ralviRenTools;

using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;

public class CGsScrollView : MonoBehaviour
{
	[SerializeField] GameObject cgItemPrefab;
	[SerializeField] GameObject cgViewPanelPrefab;
	[SerializeField] TextAsset galleryXML;
	[SerializeField] GameObject content;
	BravonexAssetManager assetManager;
	
	[SerializeField] string IndexPath = "index.gallery.xml";
	
	void Start()
	{
		var xdoc = System.Xml.Linq.XDocument.Parse(galleryXML.text);
		
		var varTableBytes = NovelData.SaveManager.Instance.GlobalVarTable;
		// With no saved table, an empty VarTable is used.
		VarTable globalVarTable = varTableBytes == null ?
			new VarTable() : new VarTable(NovelData.SaveManager.Instance.GlobalVarTable);
		
		BravonexAssetManager.New(NovelConstants.Instance.NovelResourceRemoteRoot, IndexPath, true, (manager) => {
			
			assetManager = manager;
			// Any later storage error reported by the manager shows a localized dialog.
			assetManager.OnCatchIOException += (e) => {
				new ralviRen.ralviRenDialogBuilder()
				.SetTitle(Language.Current.LocalizedText("Error"))
				.SetBody(Language.Current.LocalizedText("dialog_storageerror_body"))
				.AddCancelButton(Language.Current.LocalizedText("OK"))
				.Build();
			};
		
			foreach(var root in xdoc.Descendants("thumb")) {
				// Counts all child nodes, so this is the total number of variants, unlocked or
				// not.
				var count = root.Nodes().Count();
				
				GameObject cgItem = uLU.AddChild(content, cgItemPrefab);
				
				// index is the position among all children, kept after filtering. The query is
				// deferred, so each Count() and each click reads globalVarTable again.
				var difs = root.Nodes().Select((dif, index) => new {dif = dif, index = index})
					.Where(pair => (globalVarTable[(pair.dif as XElement).Attribute("key").Value] as IBoolType).ToBool());
				
				cgItem.GetComponent<Button>().onClick.AddListener(() => {
					GameObject cgViewPanel = uLU.AddChild(ralviRenRoot.Root, cgViewPanelPrefab);
					cgViewPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
					cgViewPanel.GetComponent<CGViewPanel>().assetManager = manager;
					// DifferenceNumber and assetManager are set before AvailableDifference because
					// that setter starts loading the first variant at once.
					cgViewPanel.GetComponent<CGViewPanel>().DifferenceNumber = count;
					cgViewPanel.GetComponent<CGViewPanel>().AvailableDifference = difs.Select(
						pair => new CGInformation((pair.dif as XElement).Attribute("key").Value, pair.index)
					).ToList();
				});
				
				// Thumbs with no unlocked variant never download a thumbnail and are never
				// unlocked.
				if(difs.Count() > 0) {
					var assetFactory = assetManager.GetImage(root.Attribute("key").Value);
					
					var loader = assetFactory.Create();
					releasingList.Add(loader);
					loader.AddLoadCallback((sprite) => 
						cgItem.GetComponent<CGItem>().Unlock(sprite, difs.Count(), count));
				}
			}
		});
	}
	
	List<AssetInstance<Sprite>> releasingList = new List<AssetInstance<Sprite>>();
	
	void OnDestroy()
	{
		foreach(var asset in releasingList)
			asset.Release();
	}
}
