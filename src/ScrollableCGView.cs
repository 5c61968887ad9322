/*
 * Sizes the child image to cover the root rect while keeping the sprite's aspect ratio, and
 * scrolls only along the axis that overflows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollableCGView : CGViewBase
{
	public override void SetImage (Sprite sprite)
	{
		GetComponentInChildren<Image>().sprite = sprite;
		
		var rect = sprite.rect;
		
		float rateWH = rect.width / rect.height;
		
		var pRect = ralviRen.ralviRenRoot.Root.GetComponent<RectTransform>().rect;
		float pRatioWH = pRect.width / pRect.height;
		
		// For a 2000 by 1000 sprite (ratio 2.0) on a 1920 by 1080 root (about 1.78), the sprite is
		// wider, so it becomes 2160 by 1080 and scrolls horizontally. Equal ratios turn off both
		// axes.
		GetComponentInChildren<Image>().GetComponent<RectTransform>().sizeDelta = rateWH > pRatioWH ? 
			new Vector2(pRect.height * rateWH, pRect.height) : new Vector2(pRect.width, pRect.width / rateWH);
		
		GetComponent<ScrollRect>().horizontal = rateWH > pRatioWH;
		GetComponent<ScrollRect>().vertical   = rateWH < pRatioWH;
	}
}
