/*
 * Shows a CG by assigning the sprite to the Image on this object, with no resizing or scrolling.
 */
using UnityEngine;
using UnityEngine.UI;


public class FixedCGView : CGViewBase
{
	public override void SetImage (Sprite sprite)
	{
		GetComponent<Image>().sprite = sprite;
	}
}
