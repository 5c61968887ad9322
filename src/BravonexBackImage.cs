/*
 * Handles a background image whose switch to another background fades the new image in over this
 * one, instead of fading both. When the fade ends the new image takes this name and this image
 * destroys itself; other image kinds use the base cross-fade.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using UnityEngine;

public class BravonexBackImage : BravonexGenericImage {
	public override ICounter Transition (ObjectModel.ImageInterface model) {
		var newImage = new SpriteAttribute (GetTransitionName (), Variables, Parent).Create (model);

		if (newImage == null)
			return null;
		if (newImage is BravonexBackImage) {
			var transition = newImage.FadeIn();
			var name = this.Name;
			transition.AddCallBack(()=>{
				newImage.Name = name;
				DestroySelf();
			});
			return transition;
		}
		else
			return TransitionBase (newImage);
	}
}
