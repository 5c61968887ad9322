/*
 * Loads a sprite for an image asynchronously and, when this image is replaced by another of the
 * same class, cross-fades between them using three layered graphics instead of the plain
 * fade-out/fade-in. Create attaches the graphic and registers a load callback that sets the
 * sprite, refreshes variables and signals readiness. Transition builds the replacement through
 * SpriteAttribute and uses the layered cross-fade only when that replacement is also a
 * BravonexActorImage. The cross-fade waits for both images to load and for any running transition
 * to finish, drives the old graphic, a copy of it and the new graphic with the same t, and
 * destroys this image at the end.
 */
using System;
using System.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

public class BravonexActorImage : BravonexImage, IImageController {

	AssetInstance<Sprite> instance;

	public void Create(AssetFactory<Sprite> factory){
		BravonexActorGraphic graphic = gameObject.AddComponent<BravonexActorGraphic>();
		instance = factory.Create();
		instance.AddLoadCallback((sprite) => {
			// The graphic is checked again because the component can be destroyed before loading
			// finishes; imageReady leads to onLoad only once variables are also ready.
			if(graphic != null)
				graphic.Sprite = sprite;
			if(Variables != null)
				Variables.Refresh();
			imageReady.Call();
		});
	}
	public override ICounter Transition (ObjectModel.ImageInterface other) {
		// `this == null` is Unity's destroyed-object test, so a destroyed or detached image gives
		// no transition.
		if (this == null || transform.parent == null)
			return null;
		var p = new SpriteAttribute (GetTransitionName (), Variables, Parent);
		var image = p.Create (other);

		if (image == null)
			return null;
		if (image is BravonexActorImage)
			return Transition(image as BravonexActorImage, other);
		return TransitionBase(image);
	}
	ICounter Transition (BravonexActorImage image, ObjectModel.ImageInterface other) {
		var beforeGraphic = this.gameObject.GetComponent<BravonexActorGraphic>();
		var idx = beforeGraphic.Index;
		var name_ = beforeGraphic.name;
		BravonexActorGraphic front2 = null;
		BravonexActorGraphic backGraphic = null;
		var transition = new SyncedCounter();
		// Disposing the sync scope closes the set of waits, so the counter starts only after both
		// loads and the skipped earlier transition have finished.
		using (var sync = transition.Sync()) {
			AddOnLoad (sync.Add ());
			image.AddOnLoad (sync.Add ());
			if (PlayingTransition != null) {
				PlayingTransition.AddCallBack(sync.Add ());
				PlayingTransition.Skip ();
			}
		}
		transition.CallFront = () => {
			backGraphic = image.Graphic as BravonexActorGraphic;
			if(backGraphic != null && beforeGraphic != null){
				beforeGraphic.SetBefore1();
				beforeGraphic.T = 0;
				front2 = Prefab<BravonexActorGraphic>.Create("__front2__", this.gameObject);
				front2.Sprite = beforeGraphic.Sprite;
				front2.SetBefore2();
				front2.T = 0;
				// The layers stack as old graphic at Index, new at Index+1 and the copy at
				// Index+2; for example 5, 6 and 7.
				front2.Index = beforeGraphic.Index+2;
				front2.gameObject.layer = this.gameObject.layer;
				backGraphic.SetAfter();
				backGraphic.T = 0;
				backGraphic.Index = beforeGraphic.Index + 1;
				backGraphic.FadeOpacity = 1;
				// The new image takes over the old name, and the outgoing graphic is renamed so
				// the name is not held by both.
				image.Name = name_;
				beforeGraphic.name = "__fading_out__";
			}
			if(Variables != null)
				Variables.InvokeUpdateEvent();
		};

		transition.CallUpdate = (t) => {
			if(beforeGraphic != null)
				beforeGraphic.T = t;
			if(front2 != null)
				front2.T = t;
			if(backGraphic != null)
				backGraphic.T = t;
			if(Variables != null)
				Variables.InvokeUpdateEvent();
		};

		transition.CallBack = ()=>{
			if(backGraphic != null){
				backGraphic.Unset();
				// The new graphic gets back the index that was saved before the transition
				// started.
				backGraphic.Index = idx;
			}
			if(this != null){
				GetComponent<SpriteRenderer>().enabled = false;
				DestroySelf();
			}
			if(front2 != null){
				front2.gameObject.SetActive(false);
				BravonexBehaviour.Destroy(front2.gameObject);
			}
			if(Variables != null)
				Variables.InvokeUpdateEvent();
		};
		PlayingTransition = transition;
		// Clearing the field when the transition finishes means a later transition does not wait
		// on it.
		PlayingTransition.AddCallBack (() => {
			PlayingTransition = null;
		});
		return transition;
	}

	public void OnCreate ()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
	protected override void OnDestroy ()
	{
		if (instance != null)
			instance.Release ();
		base.OnDestroy ();
	}
}
