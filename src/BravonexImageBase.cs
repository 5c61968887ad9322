/*
 * Applies values from an attached ActionVariables set to the object, acting as that set's setter.
 * Each value is combined with the object's own offset, scale, scale2, rotation or window opacity.
 * Assigning Variables registers this object and refreshes at once, and OnDestroy runs the destroy
 * callback and unregisters. DestroySelf renames the object, marks it freezed and destroys its game
 * object.
 */
using System;
using UnityEngine;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;

public class BravonexImageBase : BravonexBehaviour, ActionVariables.Setter {
	RefCounter<ActionVariables> variables;
	int sortingIndex;
	Vector2 offset;
	Vector2 scale;
	Vector2 scale2;
	Vector3 rotate;
	bool freezed;
	
	public bool Freezed {get { return freezed; }}

	Callback onDestroy;
	
	IGraphicController graphic;
	public virtual IGraphicController Graphic {
		get {
			if(graphic == null)
				graphic = GetComponent<BravonexGraphic>();
			// `this != null` is Unity's destroyed test, so a destroyed object yields null even if
			// the graphic is cached.
			if(this != null && graphic != null)
				return graphic;
			return null;
		}
	}
	
	public virtual void DestroySelf() {
		if(this != null){
			base.name = "__trashed__"; 
			freezed = true;
			BravonexBehaviour.Destroy (gameObject);
		}
	}
	public string Name {
		get { return name; }
		set { name = value; }
	}
	public int Index {
		get {
			if(Variables == null)
				return 0;
			return Variables.Index;
		}
	}
	public int SortingIndex {
		get { return sortingIndex; }
		set {
			sortingIndex = value;
			// Z moves by -0.001 per step, so index 3 gives z = -0.003.
			transform.AssignZ(sortingIndex * -0.001f);
		}
	}
	public Vector2 Offset {
		set { offset = value; }
	}
	public Vector2 Scale {
		get {return scale;}
		set { scale = value; }
	}
	public Vector2 Scale2 {
		get {return scale2;}
		set { scale2 = value; }
	}
	public Vector3 Rotate {
		set { rotate = value; }
	}
	float windowOpacity;
	public float WindowOpacity{
		set{
			windowOpacity = value;
			if(Variables != null)
				VariablesRefresh();
		}
	}
	public virtual ActionVariables Variables{
		get {
			return variables.Item;
		}
		set {
			variables.Item = value;
			Variables.SetCallback(this);
			VariablesRefresh();
		}
	}

	protected virtual void VariablesRefresh(){
		Variables.Refresh();
	}
	public BravonexLayer Parent {
		get {
			return transform.parent != null ? transform.parent.GetComponent<BravonexLayer>() : null;
		}
	}

	public Callback OnDestroyCallback{
		get{return onDestroy;}
		set{
			if(onDestroy != null)
				onDestroy.AddAction(() => value.Call());
			else
				onDestroy = value;
		}
	}

	public int Identifier {
		get { return GetInstanceID(); }
	}

	public virtual bool SetPosition (Vector2 pos)
	{
		transform.AssignPosition (pos + offset);
		return false;
	}

	public virtual bool SetScale (Vector2 size)
	{
		// Final scale is size times scale times scale2, component by component; for example (2,2)
		// times (0.5,1) times (1,3) gives (1,6).
		transform.AssignScale(Vector2.Scale(
		                      size, Vector2.Scale(scale, scale2)));
		return false;
	}

	public virtual bool SetRotate (Vector3 angle)
	{
		var q = Quaternion.identity;
		q.eulerAngles = angle + rotate;
		transform.localRotation = q;
		return false;
	}

	public virtual bool SetColor (Color col)
	{
		// Window opacity multiplies alpha, so alpha 0.8 with window opacity 0.5 becomes 0.4.
		col.a *= windowOpacity;
		Graphic.Color = col;
		return false;
	}

	public virtual bool SetIndex (int index)
	{
		Graphic.Index = index;
		return false;
	}

	public virtual void OnVariablesUpdate () {
		var p = this.Parent;
		if(p != null)
			p.EnableRendering();
	}

	protected virtual void Awake()
	{
		// Unit scales and full window opacity let incoming values pass through unchanged until
		// these are set.
		scale = Vector2.one;
		scale2 = Vector2.one;
		windowOpacity = 1;
		variables = new RefCounter<ActionVariables>();
		onDestroy = new Callback ();
	}
	
	protected virtual void OnDestroy()
	{
		onDestroy.Call ();
		if(Variables != null)
			Variables.RemoveCallback(this);
		variables.Item = null;
	}
}
