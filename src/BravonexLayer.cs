/*
 * Manages one drawing layer. It owns a camera created in Init and keeps named sprites in a
 * dictionary, and it also treats unfrozen BravonexImage children as sprites, so lookups and name
 * checks cover both sources. Order sets both camera depth and z. The rain-style effects create a
 * prefab that renders into a texture and attach a material that reads that texture to the layer
 * camera. When the camera renders to a texture, Update lets it run for a few frames and then turns
 * it off.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Bravonex;
using Bravonex.Helper;

/* BravonexLayer
 * 絵画を管理するためのレイヤーです。
 * プライオリティ、カメラ及びそのサポートを含みます。
 * エフェクトを使用する場合は、軌道を実行中のスプライトというより、
 * スプライトを子に持つこのレイヤーごとに実行してください。
 * */

/// <summary>
/// レイヤー
/// </summary>
public class BravonexLayer : BravonexBehaviour, Prefabable
{
	/// <summary>
	/// 消去予定オブジェクトの名前
	/// </summary>
	public static readonly string trashedObjectName = "__trashed__";
	
	/// <summary>
	/// レイヤーの対応するカメラ
	/// </summary>
	public Camera Camera { get { return bravonexCamera.Camera; } }
	
	/// <summary>
	/// レイヤーの対応するカメラiface
	/// </summary>
	public BravonexCamera BravonexCamera { get { return bravonexCamera; } }

	/// <summary>
	/// カメラの深さ、順序
	/// </summary>
	public virtual int Order
	{
		get { return order; }
		set
		{
			order = value;
			// With minDepth 0 and a gap of 1/32, order 3 gives a depth of 0.09375.
			bravonexCamera.Camera.depth = minDepth + minDepthGap * order;
			transform.AssignZ(order);
		}
	}

	/// <summary>
	/// ウィンドウの不透明度をセットします。
	/// レイヤーはウィンドウを持たないため、常に1を返す。
	/// </summary>
	public virtual float WindowOpacity
	{
		get { return 1; }
		set { }
	}

	/// <summary>
	/// Combines the dictionary sprites with the unfrozen image children that AllImages finds.
	/// </summary>
	IEnumerable<SpriteInterface> AllSprites()
	{
		return objects.Values.Cast<SpriteInterface>().Concat(
			AllImages().Cast<SpriteInterface>());
	}
	
	/// <summary>
	/// 子に持つ全てのKotoriImageを得ます。
	/// </summary>
	/// <returns>The images.</returns>
	public IEnumerable<BravonexImage> AllImages()
	{
		// Enumerating transform covers direct children only, unlike GetComponentsInChildren, which
		// EachSprite and FindSprite use and which also reaches deeper descendants.
		return from t in transform.Cast<Transform>()
			select t.GetComponent<BravonexImage>() into im
			where im != null && !im.Freezed
				select im;
	}
	
	public IEnumerable<BravonexImageBase> AllImageBases()
	{
		return from t in transform.Cast<Transform>()
			select t.GetComponent<BravonexImageBase>() into im
			where im != null && !im.Freezed
				select im;
	}

	/// <summary>
	/// 管轄する全てのスプライトに対して各処理を実行します。
	/// </summary>
	/// <param name="function">Function.</param>
	void EachSprite(Action<SpriteInterface> function)
	{
		foreach (var spr in objects.Values)
		{
			function(spr);
		}
		
		var images = transform.GetComponentsInChildren<BravonexImage>();
		foreach (var spr in images.Where((spr) => { return !spr.Freezed; }))
		{
			function(spr);
		}
	}

	/// <summary>
	/// 名前を得てスプライトを返します。存在しない場合、nullを返します。
	/// </summary>
	/// <param name="name">スプライトの名前。</param>
	/// <returns>スプライト</returns>
	public SpriteInterface FindSprite(string name)
	{
		// The dictionary is checked first, then image components by Name, skipping frozen ones.
		SpriteAttribute sprite;
		if (objects.TryGetValue(name, out sprite))
		{
			return sprite;
		}
		else
		{
			var images = transform.GetComponentsInChildren<BravonexImage>();
			var image = images.FirstOrDefault((spr) => { return spr.Name == name && !spr.Freezed; });
			
			if (image != null)
			{
				return image;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// スプライトをレイヤーに追加します。
	/// </summary>
	/// <param name="sprite">スプライト。</param>
	public void AddSprite(SpriteAttribute sprite)
	{
		// Names must be unique across dictionary sprites and image children; a duplicate throws
		// before anything is added.
		if (FindSprite(sprite.Name) != null)
		{
			throw new Exception("Found duplicate named layers:" +  sprite.Name);
		}

		// The new sprite sorts above all others with the same Index: existing sorting indices 0
		// and 2 give 3, and none gives 0.
		var splist = AllSprites().Where((spr) => {
			return spr.Index == sprite.Index;
		}).ToList();

		if (splist.Count == 0)
		{
			sprite.SortingIndex = 0;
		}
		else
		{
			var sortingIndex = splist.Select(spr => spr.SortingIndex).Max();
			sprite.SortingIndex = sortingIndex + 1;
		}

		objects.Add(sprite.Name, sprite);

		// ActionVariables are registered once per name and remove themselves from sprites when
		// freed.
		if (!sprites.ContainsKey(sprite.Variables.Name))
		{
			var _name = sprite.Variables.Name;
			sprites.Add(_name, sprite.Variables);
			sprite.Variables.AddOnFree(() => sprites.Remove(_name));
		}
	}

	/// <summary>
	/// 画像をレイヤーに追加します。
	/// </summary>
	/// <param name="image"></param>
	public void AddImage(BravonexImage image)
	{
		image.transform.parent = transform;
		image.SortingIndex = image.SortingIndex;
	}

	/// <summary>
	/// スプライトをレイヤーから除去します。
	/// </summary>
	/// <param name="sprite">スプライト</param>
	public void RemoveSprite(SpriteAttribute sprite)
	{
		// Only the dictionary entry is removed; the variables registration stays until the
		// variables are freed.
		objects.Remove(sprite.Name);
	}

	void AddRain(string resourceName, string key, float angle, float amount, Color color)
	{
		Vector2 res = Manager.SaturatedScreenSize;
		// The texture matches SaturatedScreenSize and has no depth buffer.
		var texture = new RenderTexture((int)res.x, (int)res.y, 0, RenderTextureFormat.ARGB32);
		var src = Resources.Load<GameObject>(resourceName);

		var rainObj = Instantiate(src);
		rainObj.name = key;
		rainObj.transform.SetParent(Manager.transform);
		// The static counter is shared by all layers and never reset, so each new effect sits 500
		// units further back: 500, then 1000.
		rainObj.transform.localPosition = new Vector3(0, 0, 500 * ++specialFieldCount);

		// RainTextureCameraの設定
		var c = rainObj.GetComponentInChildren<Camera>();
		c.transform.localEulerAngles = new Vector3(angle, 0, 0);
		c.targetTexture = texture;

		// Rainfallの設定
		var p = rainObj.GetComponentInChildren<ParticleSystem>();
		p.emissionRate = amount;

		var mat = new Material(Shader.Find("Bravonex/Sprite/Rainfall"));
		mat.SetColor("_Color", color);
		mat.SetTexture("_RainTex", texture);
	
		// The cleanup passed for this key destroys the texture, the material and the effect
		// instance together.
		BravonexCamera.AddEffectMaterial(key, mat, (m) =>
		{
			Destroy(texture);
			Destroy(mat);
			
			Destroy(rainObj);
		});
	}

	public void AddRain(string key, float angle, float amount, Color color)
	{
		// The angle is negated and the amount scaled: angle 10 and amount 1.5 give -10 and 300
		// here, or -100 and 225 for Concentrated.
		AddRain("Rain", key, -angle, 200 * amount, color);
	}
	
	public void AddConcentrated(string key, float angle, float amount, Color color)
	{
		AddRain("Concentrated", key, -angle - 90, 150 * amount, color);
	}
	
	public void Mainize()
	{
		// After renaming, the set's FindLayer with the main name or null can return this layer.
		this.name = BravonexLayerSet.MainLayerName;
	}

	/// <summary>
	/// BravonexLayerを初期化します。
	/// </summary>
	/// <param name="order">レイヤーの順番。</param>
	/// <param name="minDepth">カメラの最も奥の深さ。</param>
	/// <param name="minDepthGap">カメラ間の深度の差。</param>
	/// <param name="resolution">スクリーンを保持する</param>
	/// <param name="target">レンダーの対象を入れます。</param>
	/// <param name="enableCamera">カメラの状態。</param>
	/// <param name="onDestroy">消去によるコールバック</param>
	public void Init(int order, float minDepth, float minDepthGap, Vector2 resolution, RenderTexture target, bool enableCamera, Action onDestroy)
	{
		this.minDepth = minDepth;
		this.minDepthGap = minDepthGap;
	
		this.onDestroy = onDestroy;
		// The camera is created before Order and InitCamera are set, because both setters go
		// through bravonexCamera.
		this.bravonexCamera = Prefab<BravonexCamera>.Create("__camera__", gameObject);
		this.bravonexCamera.AllowMask(ImageManager.ImageLayer);
	
		this.bravonexCamera.Camera.targetTexture = target;
		this.bravonexCamera.Camera.clearFlags = CameraClearFlags.SolidColor;
	
		InitCamera = enableCamera;
		Order = order;
	}

	/// <summary>
	/// 初期のカメラの状態を初期化する定数
	/// </summary>
	public bool InitCamera
	{
		get { return initCamera; }
		set
		{
			initCamera = value;
			SetEnableCameraInner();
		}
	}
	
	public bool EnableCamera
	{
		get { return enableCamera; }
		set
		{
			enableCamera = value;
			SetEnableCameraInner();
		}
	}
	
	void SetEnableCameraInner()
	{
		// The camera stays on whenever bravonexCamera is not needless, regardless of both flags.
		Camera.enabled = (initCamera && enableCamera) || !bravonexCamera.IsNeedless;
		bravonexCamera.enabled = Camera.enabled;
	}
	
	public void EnableRendering()
	{
		EnableCamera = true;
		// Update turns the camera off again on the seventh frame after this call.
		renderFrames = 6;
	}

	/// <summary>
	/// レイヤーを破棄する。
	/// 事前にonDestroyデリゲートが実行されます。
	/// </summary>
	public void DestroySelf()
	{
		// Destroy is deferred, so renaming first lets the set's reorder callback, run by
		// onDestroy, skip this layer.
		this.name = trashedObjectName;
		
		onDestroy.Call(); // onDestroyの実行
		Destroy(gameObject);
	}
	
	void Awake()
	{
		objects = new Dictionary<string, SpriteAttribute>();
		sprites = new Dictionary<string, ActionVariables>();

		renderFrames = 2;
		initCamera = false;
		enableCamera = true;
	}
	
	public void OnCreate()
	{
	}

	void Update()
	{
		// Only a camera with a target texture counts down: starting at 2, the third Update
		// disables it and the count ends at -1.
		if (Camera.targetTexture != null && renderFrames >= 0)
		{
			if (renderFrames == 0)
			{
				EnableCamera = false;
			}

			renderFrames--;
		}
	}

	void OnDestroy()
	{
		foreach (var _spr in objects.Values)
		{
			// Clears the variables of dictionary sprites only; image children are left as they
			// are.
			_spr.Variables = null;
		}
	}
	
	int order;
	float minDepth;
	float minDepthGap;
	
	int renderFrames;
	BravonexCamera bravonexCamera;
	
	Action onDestroy;
	Dictionary<string, SpriteAttribute> objects;
	Dictionary<String, ActionVariables> sprites;
	static int specialFieldCount;
	
	bool initCamera;
	bool enableCamera;
}
