/*
 * Places a set of sprites as separate objects under a camera object. CreateSprites names them,
 * takes the union of their areas and creates one prefab instance per sprite on the given layer,
 * with sortingOrder equal to its list position. Every instance is moved to the union's centre, and
 * the bounding box is returned. OnCreate switches the material to the "Bravonex/Direct" shader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Bravonex.Helper;
using System.Linq;
using Bravonex;
using Bravonex.Lib.Asset;

[RequireComponent(typeof(SpriteRenderer))]
public class BravonexPartialSprite : MonoBehaviour, Prefabable {
	Material Material {get { return GetComponent<Renderer>().material; }}
	SpriteRenderer Renderer { get { return GetComponent<SpriteRenderer>(); } }
	public Sprite Sprite {
		get { return Renderer.sprite; }
		set {
			Renderer.sprite = value;
		}
	}
	public int Index {
		get { return Renderer.sortingOrder; }
		set { Renderer.sortingOrder = value; }
	}
	public void OnCreate() {
		Material.name = "Partial Sprite Material";
		Material.shader = Shader.Find("Bravonex/Direct");
	}
	
	public class NamedSprite{
		public Sprite sprite;
		public string name;
	}

	public static Rect CreateSprites(IEnumerable<Sprite> sprites, GameObject cam, int layerNumber, out List<BravonexPartialSprite> objects){
		// Names are zero-padded two-digit positions: "00", "01", and so on up to "10" and beyond.
		var nsprites = sprites.Select((spr, i) => new NamedSprite(){name = string.Format("{0:D2}", i), sprite = spr});
		return CreateSprites (nsprites.ToList (), cam, layerNumber, out objects);
	}


    public static Rect CreateSprites(List<NamedSprite> sprites, GameObject cam, int layerNumber, out List<BravonexPartialSprite> objects)
    {
		var area = Utility.SetSum (sprites.Select (spr => spr.sprite.Area ()));
		// When SetSum gives no area, an empty list and a default Rect are returned.
		if (area != null) {
			var bbox = area.Value;
			var center = bbox.center;
			// The centre's y is negated before use, and the returned rect keeps this flipped
			// centre; for example, centre (100, 50) becomes (100, -50) before dividing by
			// pixels-to-units.
			center.y = -center.y;
			bbox.center = center;
			var c = bbox.center / Utility.PixelsToUnits;
			var ret = sprites.Select ((nsprite, i) => {
				var spriteObj = Prefab<BravonexPartialSprite>.Create(nsprite.name, cam);
				spriteObj.gameObject.layer = layerNumber;
				spriteObj.Sprite = nsprite.sprite;
				spriteObj.Index = i;
				spriteObj.transform.AssignPosition(c);
				return spriteObj;
			}); 
			// ToList runs the lazy Select, so the objects are created here.
			objects = ret.ToList();
			return bbox;
		} else {
			objects = new List<BravonexPartialSprite>();
			return new Rect();
		}
    }
}
