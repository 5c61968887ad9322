/*
 * Coordinates load readiness and opacity transitions as the base of the concrete images. An image
 * counts as loaded once both imageReady (asset side) and variablesReady (variables refreshed) have
 * fired, in either order, and onLoad then runs. FadeIn and FadeOut build counters that drive
 * Graphic.FadeOpacity; each first skips any transition already playing and waits for it.
 * TransitionBase runs this image's fade-out and a replacement's fade-in together, and
 * PlayingTransition lets subclasses chain onto the same field.
 */
using System;
using System.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

public class BravonexImage : BravonexImageBase, IImageController{

	ICounter transition;
	protected Callback onLoad;
	protected Callback imageReady;
	protected Callback variablesReady;

	static int transitionNumber = 0;

	protected static string GetTransitionName () {
		// The static counter gives unique names, for example "__Transition_1__", then
		// "__Transition_2__".
		return "__Transition_" + (++transitionNumber) + "__";
	}

	public ICounter PlayingTransition{
		get {
			return transition;
		}
		set {
			transition = value;
		}
	}

	public void AddOnLoad(System.Action action){
		onLoad.AddAction (action);
	}

	protected override void VariablesRefresh ()
	{
		base.VariablesRefresh ();
		variablesReady.Call ();
	}
	public ICounter FadeIn () {
		var counter = new SyncedCounter ();
		// The fade waits for this image's load and for the skipped prior transition before it
		// starts.
		using (var sync = counter.Sync()) {
			this.AddOnLoad(sync.Add());
			if(transition != null){
				transition.AddCallBack (sync.Add());
				transition.Skip ();
			}
		}
		// Opacity runs 0, then t, then 1.
		counter.CallFront = () => {
			if(Graphic != null)
				Graphic.FadeOpacity = 0;
			Variables.InvokeUpdateEvent();
		};
		counter.CallUpdate = (t) => {
			if(Graphic != null)
				Graphic.FadeOpacity = t;
			Variables.InvokeUpdateEvent();
		};
		counter.CallBack = () => {
			if(Graphic != null)
				Graphic.FadeOpacity = 1.0f;
			Variables.InvokeUpdateEvent();
		};
		transition = counter;
		transition.AddCallBack(()=>{
			transition = null;
		});
		return counter;
	}
	
	public ICounter FadeOut () {
		IEventCounter counter = null;
		if (transition != null) {
			counter = new SyncedCounter ();
			var sync = (counter as SyncedCounter).Sync ();
			using (sync) {
				transition.AddCallBack (sync.Add ());
				transition.Skip ();
			}
		} else {
			// With nothing to wait for, a plain UpdateCounter is used.
			counter = new UpdateCounter ();
		}
		counter.CallFront = () => {
			if(Graphic != null)
				Graphic.FadeOpacity = 1;
			Variables.InvokeUpdateEvent();
		};
		counter.CallUpdate = (t) => {
			if(Graphic != null)
				Graphic.FadeOpacity = 1 - t;
			Variables.InvokeUpdateEvent();
		};
		counter.CallBack = () => {
			if(Graphic != null)
				Graphic.FadeOpacity = 0.0f;
			Variables.InvokeUpdateEvent();
			transition = counter;
			// Once opacity reaches zero, the image destroys itself.
			DestroySelf();
		};
		transition = counter;
		return counter;
	}

	protected ICounter TransitionBase(IImageController image) {
		var list = new System.Collections.Generic.List<ICounter>();
		list.Add (FadeOut ());
		list.Add (image.FadeIn ());
		var counter = new SimultaneousCounter ();
		var name = Name;
		counter.Counters = list;
		// After both fades finish, the replacement inherits this image's name.
		counter.AddCallBack (() => {
			image.Name = name;
		});

		return counter;
	}
	
	public virtual ICounter Transition (ObjectModel.ImageInterface other) {
		var p = new SpriteAttribute (GetTransitionName (), Variables, Parent);
		var image = p.Create (other);
		if (image == null)
			return null;
		
		return TransitionBase(image);
	}
	public ICounter Show(ObjectModel.ImageInterface model) {
		return Transition (model);
	}
	public ICounter Hide() {
		return FadeOut ();
	}

	protected override void Awake ()
	{
		base.Awake ();
		onLoad = new Callback ();
		imageReady = new Callback ();
		variablesReady = new Callback ();
		// Each callback checks the other's Status, so onLoad fires on whichever of the two arrives
		// last.
		imageReady.AddAction (() => {
			if (variablesReady.Status)
				onLoad.Call ();
		});
		variablesReady.AddAction (() => {
			if (imageReady.Status)
				onLoad.Call ();
		});
	}

	protected override void OnDestroy ()
	{
		// Calling onLoad on destroy means transitions waiting on this image's load are not left
		// waiting.
		onLoad.Call ();
		base.OnDestroy ();
	}
	Vector2 IImageController.Offset{set{Offset = value;}}
	Vector2 IImageController.Scale{set{Scale = value;}}
	Vector3 IImageController.Rotate{set{Rotate = value;}}
	float IImageController.WindowOpacity{set{WindowOpacity = value;}}
	string SpriteInterface.Name{get{return Name;} set{Name = value;}}
	int SpriteInterface.Index{get{return Index;}}

	int SpriteInterface.SortingIndex{ set{SortingIndex = value;} get{return SortingIndex;}}
	Callback SpriteInterface.OnDestroyCallback{get{return OnDestroyCallback;} set{OnDestroyCallback = value;}}
}
