/*
 * Auto-saves on start, then chooses the end message and whether to offer the shop. The choice
 * depends on RouteSelectPanel.ProgressLimit, the save's nonConsumableItems and the sum of five
 * route-clear flags in the global variable table. The showRouteSelectButton flag is checked last
 * and swaps the shop button for the route select button.
 */
using NovelUI;
using UnityEngine;
using System.Linq;
using Bravonex.Lib.Xkomachi;
using NovelData;
using ralviRen;

public class WaitForUpdatePanel
	: MonoBehaviour
{
	[SerializeField] GameObject saveLoadPanelPrefab;
	[SerializeField] GameObject waitForUpdateTextObject;
	[SerializeField] GameObject shopButtonObject;
	[SerializeField] GameObject routeSelectButtonObject;

	[SerializeField] Texture2D specialTexture;

	[SerializeField] UnityEngine.UI.Text text;
	public bool showRouteSelectButton;

	void Start ()
	{
		SaveManager.Instance.AutoSave (MultiLanguageNovelController.Instance.Novel.Save ());

		// At a ProgressLimit of 3 or below, the text keeps its authored content and this branch
		// shows no shop button.
		if (RouteSelectPanel.ProgressLimit > 3) {
			// All returns true for an empty list, so a save with no items takes this shop branch.
			if (SaveManager.Instance.nonConsumableItems.All (i => i.Contains ("passport"))) {
				text.text = "Thank you for playing!\r\n\r\nAdditional heroines are available\r\nfrom the store.\r\n" +
				"Choose another heroine to enjoy\r\nnew stories and events!\r\n" +
				"Open the store to buy.";
				shopButtonObject.SetActive (true);
			} else {
				byte[] rawVarTable = SaveManager.Instance.GlobalVarTable;
				VarTable vt = new VarTable (SaveManager.Instance.GlobalVarTable);
				//Route Clear
				int temp = ((IIntType)vt ["小鳥ルートクリアフラグ"]).ToInt ();
				temp += ((IIntType)vt ["あげはルートクリアフラグ"]).ToInt ();
				temp += ((IIntType)vt ["天音ルートクリアフラグ"]).ToInt ();
				temp += ((IIntType)vt ["亜紗ルートクリアフラグ"]).ToInt ();
				temp += ((IIntType)vt ["夜瑠ルートクリアフラグ"]).ToInt ();

				// The sum must exceed 4, for example all five flags set to 1.
				if (temp > 4) {
					if (RouteSelectPanel.ProgressLimit > 6) {

						text.text = "Thank you for playing!\r\n\r\nAnd thank you for loving and\r\nsupporting all of the Soaring\r\nClub's members.\r\n" + 
							"May your heart never lose its\r\nbeautiful wings!";
					} else {
						text.text = "Thank you for playing!\r\n\r\nNew scenario will be available soon,\r\nso please check back regularly!";
					}
				} else {
					text.text = "Thank you for playing!\r\n\r\nAdditional heroines are available\r\nfrom the store.\r\n" +
						"Choose another heroine to enjoy\r\nnew stories and events!\r\n" +
						"Open the store to buy.";
					shopButtonObject.SetActive (true);
				}
			}
		}
		// This check is independent of the branches above: above 6, the waiting text is hidden.
		if (RouteSelectPanel.ProgressLimit > 6) {
			waitForUpdateTextObject.SetActive(false);
		}

		if (showRouteSelectButton) {
			shopButtonObject.SetActive(false);
			routeSelectButtonObject.SetActive(true);
		}
	}

	public void OnTitleButton ()
	{
		ralviRenScreenFading.Create (ralviRenRoot.Root).ScreenColor (Color.white).SkipOnClick ().OnFadingFinish (delegate {
			Application.LoadLevel ("Title");
		}).FadeOut (0.5f);
	}
	
	public void OnSaveButton ()
	{
		var panel = IMHModalPanelShower.Show (saveLoadPanelPrefab, "Save");
		var viewer = panel.GetComponentInChildren<IMHSaveDataScrollViewItemFeeder> ();
		viewer.isSaving = true;
		viewer.specialTexture = specialTexture;
	}
}
