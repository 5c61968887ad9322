/*
 * Modal viewer that moves one step on each ShowNextCG call. In variant mode, set through
 * AvailableDifference, each step downloads the next unlocked variant and adds a fixed or
 * scrollable view chosen by aspect ratio. It then fades the previous view out, and it closes the
 * panel after the last variant. In raw mode, set through RawTexture, the same texture is shown
 * fixed, then scrollable, and the next step closes the panel. Either setter starts the first step
 * at once, so assetManager and DifferenceNumber must already be set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using uLU = ralviRen.ralviRenTools;

using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;

/// <summary>
/// One variant to view: Tag is its asset key and Index its position among all variants of the
/// thumbnail, used for the counter label.
/// </summary>
public class CGInformation
{
	public string Tag;
	public int Index;
	
	public CGInformation(string tag, int index)
	{
		this.Tag   = tag;
		this.Index = index;
	}
}

public class CGViewPanel : MonoBehaviour
{
	[SerializeField] GameObject fixedCGViewPrefab;
	[SerializeField] GameObject scrollableCGViewPrefab;
	[SerializeField] float ordinaryRate = 0.75f; //3:4
	[SerializeField] UnityEngine.UI.Text indexText;
	
	public int DifferenceNumber { get; set; }
	public BravonexAssetManager assetManager { get; set; }
	
	List<CGInformation> availableDifference;
	public List<CGInformation> AvailableDifference { set {
		availableDifference = value;
		ShowNextCG();
	} }
	
	Sprite rawSprite;
	public Texture2D RawTexture { set {
		// The sprite covers the whole texture with its pivot at the bottom-left. A non-null
		// rawSprite routes ShowNextCG to raw mode, and index 0 selects the fixed view.
		rawSprite = Sprite.Create(value, new Rect(0, 0, value.width, value.height), Vector2.zero);
		currentIndexInList = 0;
		ShowNextCG();
	} }
	
	List<AssetInstance<Sprite>> releasingList = new List<AssetInstance<Sprite>>();
	
	/// <summary>
	/// Starts at -1 so the first increment in ShowNextDifference lands on entry 0.
	/// </summary>
	int currentIndexInList = -1;
	
	public void ShowNextCG()
	{
		if(rawSprite == null)
			ShowNextDifference();
		else
			ShowInNextViewingMode();
	}
	
	void ShowNextDifference()
	{
		currentIndexInList++;
		
		// Reaching Count means every variant has been shown; a clear block screen stops touches
		// during the close and is destroyed in the close callback.
		if(currentIndexInList == availableDifference.Count) {
			GameObject _block = ralviRenTouchBlockScreen.Create(ralviRen.ralviRenRoot.Root, Color.clear);
			GetComponent<ModalPanelBase>().Close(() => {GameObject.Destroy(_block);});
			return;
		}
		
		// Blocks touches until the sprite loads or the download fails; both paths destroy it.
		GameObject block = ralviRenTouchBlockScreen.Create(ralviRen.ralviRenRoot.Root, Color.clear);
		var assetInfo = assetManager.GetImage(availableDifference[currentIndexInList].Tag);
		// On download failure the view still advances, with a null sprite.
		assetInfo.Download(true,
		() => { },
		() => {
			GameObject.Destroy(block);
			ChangeToNextDifferenceView(null);
			}
		);
	
		var loader = assetInfo.Create();

		releasingList.Add(loader);
		loader.AddLoadCallback((sprite) => {
			GameObject.Destroy(block);
			ChangeToNextDifferenceView(sprite);
		});
	}
	
	void ChangeToNextDifferenceView(Sprite sprite)
	{
		if(indexText != null) 
			indexText.text = (availableDifference[currentIndexInList].Index + 1).ToString() + "\r\n/" + DifferenceNumber.ToString();
	
		bool isOrdinaryRate = true;
		// A 768-high, 1024-wide sprite gives 0.75, within 0.005 of the default, so it gets the
		// fixed view; a 1080 by 1920 one gives 0.5625 and scrolls. A null sprite counts as
		// ordinary.
		if(sprite != null)
			isOrdinaryRate = Mathf.Abs(sprite.rect.height / sprite.rect.width - ordinaryRate) < 0.005f;
		
		var previousView = currentView;
		currentView = uLU.AddChild(gameObject, isOrdinaryRate ? fixedCGViewPrefab : scrollableCGViewPrefab);
		currentView.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		if(sprite != null)
				currentView.GetComponent<CGViewBase>().SetImage(sprite);
		
		// The first view has nothing to fade out, so the method ends here.
		if(previousView == null) return;
		
		// Moving the old view to the last sibling draws it over the new one, so the new view shows
		// through as it fades over 0.5 seconds before being destroyed.
		previousView.transform.SetAsLastSibling();
		TweenAlpha.Begin(previousView, 0.5f, 0f).OnFinish = () => { GameObject.Destroy(previousView); };
		
		if(sprite == null)
			new ralviRen.ralviRenDialogBuilder()
				.SetTitle(Language.Current.LocalizedText("Error"))
				.SetBody(Language.Current.LocalizedText("gallery_download_error"))
				.AddCancelButton(Language.Current.LocalizedText("OK"))
				.Build();
	}
	
	GameObject currentView;
	
	void ShowInNextViewingMode()
	{
		// Case 0 shows the fixed view; case 1 swaps in the scrollable view and blocks touches
		// until the fade ends; any later step closes the panel.
		switch(currentIndexInList) {
		case 0:
			currentView = uLU.AddChild(gameObject, fixedCGViewPrefab);
			currentView.GetComponent<FixedCGView>().SetImage(rawSprite);
			break;
		case 1:
			var previousView = currentView;
			
			currentView = uLU.AddChild(gameObject, scrollableCGViewPrefab);
			currentView.GetComponent<ScrollableCGView>().SetImage(rawSprite);
			
			previousView.transform.SetAsLastSibling();
			GameObject block = ralviRenTouchBlockScreen.Create(ralviRen.ralviRenRoot.Root, Color.clear);
			TweenAlpha.Begin(previousView, 0.5f, 0f).OnFinish = () => { GameObject.Destroy(previousView); GameObject.Destroy(block); };
			
			break;
		default:
			GetComponent<ModalPanelBase>().Close();
			break;
		}
		currentIndexInList++;
	}
	
	void OnDestroy( )
	{
		// Releases every loader this panel created.
		foreach(var asset in releasingList)
			asset.Release();
	}
}
