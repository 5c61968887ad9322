using System;
using System.Linq;
using Bravonex;
using Bravonex.Class;
using Bravonex.Record;
using Bravonex.Helper;
using UnityEngine;

/// <summary>
/// 全てのKotoriLayerの親になるクラスです。
/// </summary>
public class BravonexLayerSet : BravonexBehaviour, Prefabable
{
	public static readonly string MainLayerName = "__main__";
	
	/// <summary>
	/// 解像度。
	/// これ以上でフィールドの倍の大きさになるが、現在は外部から取れるようにしてある。
	/// </summary>
	/// <value>解像度</value>
	public Vector2 Resolution { get; set; }

	/// <summary>
	/// レンダー出力を含む先。
	/// 事前にセットしておく必要があります。
	/// </summary>
	/// <value>The target.</value>
	public RenderTexture Target
	{
		get { return target; }
		set { target = value; }
	}
	
	/// <summary>
	/// 子のレイヤー全てのカメラの矩形において、簡単に操作設定できる。
	/// 詳細はカメラの矩形部を参照してください。
	/// </summary>
	/// <value>子レイヤー全てのカメラで、矩形のみを操作可</value>
	public Rect CameraRect
	{
		set
		{
			foreach (var v in transform)
			{
				var l = ((Transform)v).GetComponent<BravonexLayer>();

				if (l != null)
				{
					l.Camera.rect = value;
				}
			}
		}
	}
	
	/// <summary>
	/// メインのレイヤー。
	/// Name=__main__のKotoriLayerを返します。子にない場合、nullを返します。
	/// </summary>
	/// <value>メインのレイヤー</value>
	public BravonexLayer MainLayer { get { return FindLayer(MainLayerName); } }
	
	/// <summary>
	/// 名前を得て、子のレイヤーを返します。
	/// 事前に子が生成されている必要があります。
	/// nullが引数にある場合、メインレイヤーを返します。
	/// </summary>
	/// <param name="name">Name.</param>
	public BravonexLayer FindLayer(string name)
	{
		// A null name means the main layer.
		name = name ?? MainLayerName;
		var layer = transform.Find(name);

		return layer != null
			? layer.GetComponent<BravonexLayer>() : null;
	}
	
	/// <summary>
	/// 新しくレイヤーを生成します。
	/// BravonexLayerSetの子に配置されます。
	/// </summary>
	/// <param name="name">名前。</param>
	/// <param name="enabled">カメラ状態。</param>
	/// <param name="force">事前の名前のparseを強制します。</param>
	public BravonexLayer AddLayer(string name, bool enabled, bool force=false)
	{
		if (!force && !Utility.IsStrictString(name))
		{
			throw new Exception("Invalid layerset name:" + name);
		}
		
		var layer = Prefab<BravonexLayer>.Create(name, gameObject);
		// Orders start at 1, and ReorderLayers runs when a layer destroys itself.
		layer.Init(++maxOrder, minDepth, depthGap, Resolution, target, enabled, ReorderLayers);
		
		return layer;
	}

	/// <summary>
	/// せっかくだから隙間も埋める。
	/// </summary>
	void ReorderLayers()
	{
		var layers =
			from l in GetComponentsInChildren<BravonexLayer>()
			where l.name != BravonexLayer.trashedObjectName
			select l;
			
		var count = 0;
		// Renumbers the remaining layers to 0,1,2… in their current order, closing gaps.
		foreach (var layer in layers.OrderBy((l) => l.Order).ToArray())
		{
			layer.Order = count++;
		}
		
		// With no layers left, the next one takes order 1, as in a new set.
		maxOrder = layers.Select((l) => l.Order).DefaultIfEmpty().Max();
	}

	/// <summary>
	/// Loads the specified layerSet.
	/// </summary>
	/// <param name="layerSet">Layer set.</param>
	/// <param name="onFinish">On finish.</param>
	public virtual void Load(LayerSet layerSet, ConstantValueTable table, Action onFinish)
	{
		// Existing layers and the text window are cleared before rebuilding. The text window is the
		// live screen's: only the manager's own set rebuilds it, never SnapState's throwaway set.
		Utility.DestroyChildren(gameObject);

		if (Manager.TextContainer != null && Manager.LayerSet == this)
		{
			Manager.TextContainer.DestroySelf();
		}

		var synchronize = new Synchronize();
		using (var sync = synchronize.Start())
		{
			foreach (var layer in layerSet.List())
			{
				// Force skips the name check so the reserved main name is accepted.
				var gameLayer = AddLayer(layer.Name ?? MainLayerName, false, true);
				
				// Loads sprites.
				foreach (var s in layer.Sprites)
				{
					// The record keeps the order; play sorts at three times it (Sprite.CreatePlay).
					var sprite = new SpriteAttribute(s.Name, s.SortingIndex * 3, gameLayer);
					sprite.Origin = s.Origin;
					s.WriteTo(sprite.Variables);
				
					var image = ObjectModel.ImageFactory.Create(s.Image, ImageManager);
					// Create=当該イメージタグがおかしいときにnull
					if (image != null)
					{
						// resource.Imageの処理では、画像のためにコールバックを返す。
						var callback = sprite.Show(image);
						if (callback != null)
						{
							// Image display is skipped to its end; loading waits through the sync
							// entry.
							callback.Skip();
							callback.AddCallBack(sync.Add());
						}
					}
				}

				// Loads effects.
				foreach (var e in layer.Effects)
				{
					e.LoadLayer(gameLayer);
				}
				
			}
			
			// Window照明処理。
			if (layerSet.Window != null && Manager.LayerSet == this)
			{
				var conCon = Prefab<BravonexTextContainer>
						.Create("Text Container", Manager.MainCanvas.gameObject);
				
				Manager.TextContainer = conCon;
				
				var style = table.FindWindowStyle(layerSet.Window.Style);
				conCon.Style = style; 
				
				var window = Manager.MainCanvas.Window;
				window.Variables = conCon.Variables;
				window.Opacity = Manager.WindowOpacity;
				window.WindowVisible = false;
				// sprite設定後にActiveTrueになる。

				if (style.Image != null)
				{
					var element = table.FindImage(style.Image);
					var image = ObjectModel.ImageFactory.CreateSpriteImage(element, Manager);
					
					var imageAsset = image.SpriteAsset;
					window.SetSprite(imageAsset);
					var asset = imageAsset.Create();
					// The window becomes visible only once the sprite has loaded.
					asset.Release();
					
					var callback = sync.Add();
					asset.AddLoadCallback((sprite) =>
					{
						window.WindowVisible = true;
						callback.Call();
					});
				}
				else
				{
					window.WindowVisible = true;
				}
				
				Manager.OnWindowOpen.Call(0);

				// The window opening is skipped to its final state; a saved set without a window
				// leaves it closed.
				var open = Manager.MainCanvas.Window.Open();
				open.Skip();
			}
		}

		// Cameras are re-enabled only after every image and window sprite has loaded, then
		// onFinish runs.
		synchronize.AddCallback(() =>
		{
			foreach (var r in GetComponentsInChildren<BravonexLayer>())
			{
				r.Camera.enabled = true;
			}
		});
		
		synchronize.AddCallback(onFinish);
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Init()
	{
		Utility.DestroyChildren(gameObject);
		
		if (Manager.TextContainer != null)
		{
			Manager.TextContainer.DestroySelf();
		}
		
		AddLayer(MainLayerName, true, true);
	}

	Camera ClearCamera
	{
		get
		{
			var cameraTransform = transform.Find("__clear_camera__");
			return cameraTransform != null ? cameraTransform.GetComponent<Camera>() : null;
		}
	}

	public void OnCreate()
	{
	}
	
	void OnEndLayer()
	{
		foreach (var r in GetComponentsInChildren<BravonexLayer>())
		{
			r.Camera.enabled = true;
		}
	}

	float depthGap = 1f / 32;
	float minDepth;
	int maxOrder;
	RenderTexture target;
}
