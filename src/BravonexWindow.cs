/*
 * BravonexWindow shows a sprite in an Image that is enabled only when the window is visible, the
 * image is visible and a sprite is set. Open returns a counter that waits for any pending sprite
 * load, shows the image, and grows the vertical scale as t squared up to 1. Close shrinks the
 * vertical scale as (1-t) squared and hides the image at the end. Action variables are held in a
 * ref counter, and only the position and rotation setters change the transform.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

[ RequireComponent( typeof( Image ) ) ]
public class BravonexWindow : BravonexBehaviour, ActionVariables.Setter, Prefabable
{
	private RefCounter< ActionVariables > variables;

	bool windowVisible;
	bool imageVisible;
	Image image;

	Image Image {
		get {
			if( image == null ) {
				image = GetComponent< Image >();
			}
			return image;
		}
	}
	bool ImageVisible {
		get {
			return imageVisible;
		}
		set {
			imageVisible = value;
			Image.enabled = windowVisible && imageVisible && Image.sprite != null;
		}
	}
	public bool WindowVisible {
		get {
			return windowVisible;
		}
		set {
			windowVisible = value;
			Image.enabled = windowVisible && imageVisible && Image.sprite != null;
		}
	}
	public float Opacity {
		get {
			return Image.color.a;
		}
		set {
			Image.color = new Color( 1, 1, 1, value );
		}
	}

	AssetInstance< Sprite > instance;

	public void SetSprite( AssetFactory< Sprite > factory )
	{
		if( instance != null ) {
			// The same asset id keeps the current instance rather than reloading it.
			if( factory.Id == instance.Id ) {
				return;
			}

			instance.Release();
		}

		instance = factory.Create();
		// The sprite is applied and natively resized only once it loads.
		instance.AddLoadCallback( sprite => {
			Image.sprite = sprite;
			Image.SetNativeSize();
		} );
	}

	public ICounter Open()
	{
		IEventCounter counter;
		SyncedCounter synced = new SyncedCounter();
		
		// 画像読み込み作業
		if( instance != null ) {
			// The synced counter completes its wait only after the sprite's load callback fires.
			using( Synchronize.Members s = synced.Sync() ) {
				Action onFinish = s.Add();

				instance.AddLoadCallback( sprite => onFinish.Call() );
			}

			counter = synced;
		} else {
			counter = new UpdateCounter();
		}

		counter.CallFront = () => ImageVisible = true;
		counter.CallUpdate = delegate(float t) {

			if( this != null && gameObject != null ) {
				// For example, t = 0.5 gives a y scale of 0.25.
				transform.AssignScale( new Vector2( 1, t * t ) );
			}
		};
		counter.CallBack = () => {
			transform.AssignScale( Vector2.one );
		};

		return counter;
	}
	public ICounter Close() {
		return new UpdateCounter() {
			CallFront = () => transform.AssignScale( Vector2.right ),
			CallUpdate = delegate(float t) {

				if( this != null && gameObject != null ) {
					// For example, t = 0.5 gives a y scale of 0.25, and t = 1 collapses the window
					// to zero height.
					transform.AssignScale( new Vector2( 1, (1.0f - t) * (1.0f - t) ) );
				}
			},
			CallBack = () => ImageVisible = false
		};
	}


	#region ActionVariables.Setter implementation
	public int Identifier {
		get {
			return GetInstanceID();
		}
	}
	public ActionVariables Variables {
		get {
			return variables.Item;
		}
		set {
			variables.Item = value;
			// Assigning registers this window as the variables' callback and then refreshes them.
			Variables.SetCallback( this );
			Variables.Refresh();
		}
	}
	public bool SetPosition( Vector2 pos ) {
		// Positions are scaled by 100, so (0.5, 0.2) becomes (50, 20).
		transform.AssignPosition( pos * 100 );
		return false;
	}
	public bool SetScale( Vector2 size ) {
		return false;
	}
	public bool SetRotate( Vector3 angle ) {
		Quaternion q = Quaternion.identity;
		q.eulerAngles = angle;
		transform.localRotation = q;
		return false;
	}
	public bool SetColor( Color col ) {
		return false;
	}
	public bool SetIndex( int index ) {
		return false;
	}

	public void OnVariablesUpdate() {
	}
	#endregion
	#region Prefabable implementation
	public void OnCreate ()
	{
		imageVisible = false;
		windowVisible = true;
		Image.enabled = false;
		// The Variables property and OnDestroy both depend on this counter being created here.
		variables = new RefCounter< ActionVariables >();
	}
	#endregion

	void OnDestroy()
	{
		if( instance != null ) {
			instance.Release();
		}
		if( variables != null ) {
			// Clearing Item on destroy drops this window's reference to the variables.
			variables.Item = null;
		}
	}
}
