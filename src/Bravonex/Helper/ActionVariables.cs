/*
 * Keeps a base position, scale, rotation, colour and index for one target, plus named layers that
 * other code adds on top. Each Set method folds every layer into the base and offers the result to
 * the registered setters in order until one returns true, then notifies every setter. Positions
 * and rotations are combined by adding, scales by per-axis multiplying and colours by multiplying.
 * The Add methods each return a closure that rewrites its own layer and recomputes that channel at
 * once. OnFree runs the handlers added through AddOnFree, and handlers added after that run
 * immediately.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Bravonex.Helper
{
	public class ActionVariables : RefItem
	{

		/// <summary>
		/// Boxes a value in a class so the dictionary entry and the closure returned by an Add
		/// method share one mutable slot, which a struct stored directly in the dictionary could
		/// not offer.
		/// </summary>
		private class Container<Type>
		{
			public Type value;
		}

		public interface Setter
		{
			int Identifier { get; }
			bool SetPosition(Vector2 pos);
			bool SetScale(Vector2 size);
			bool SetRotate(Vector3 angle);
			bool SetColor(Color col);
			bool SetIndex(int index);
			void OnVariablesUpdate();
		}
		
		private string name;
		
		private Vector2 positionInit;
		private Vector2 scaleInit;
		private Vector3 rotateInit;
		private Color colorInit;

		private int index;
		
		private Callback onFree;
		
		/// <summary>
		/// Layers are keyed by name, and a null name is stored under DefaultName, so all unnamed
		/// layers of one channel share a single slot.
		/// </summary>
		private Dictionary<string, Container<Vector2>> positions;
		private Dictionary<string, Container<Vector2>> scales;
		private Dictionary<string, Container<Vector3>> rotates;
		private Dictionary<string, Container<Color>> colors;

		private List<Setter> setters;

		public static string DefaultName = "__default__";

		public string Name
		{
			get { return name; }
		}

		public ActionVariables(string name)
		{
			this.name         = name;
			this.positionInit = Vector2.zero;
			this.scaleInit    = Vector2.one;
			this.rotateInit   = Vector3.zero;
			this.colorInit    = Color.white;
			
			this.index = 0;
			
			this.onFree = new Callback();
			
			this.positions = new Dictionary<string, Container<Vector2>>();
			this.scales    = new Dictionary<string, Container<Vector2>>();
			this.rotates   = new Dictionary<string, Container<Vector3>>();
			this.colors    = new Dictionary<string, Container<Color>>();
			
			this.setters = new List<Setter>();
		}

		public int RefCount
		{
			get;
			set;
		}

		public void OnFree()
		{
			this.onFree.Call();
		}

		public void AddOnFree(Action action)
		{
			this.onFree.AddAction(action);
		}

		#region Properties

		public Vector2 PositionOrigin { get { return this.positionInit; } set { this.positionInit = value; } }
		public Vector2 ScaleOrigin    { get { return this.scaleInit; }    set { this.scaleInit = value; } }
		public Vector3 RotateOrigin   { get { return this.rotateInit; }   set { this.rotateInit = value; } }
		public Color   ColorOrigin    { get { return this.colorInit; }    set { this.colorInit = value; } }
		public int Index              { get { return this.index; }        set { this.index = value; } }

		#endregion

		public void SetCallback(Setter setter)
		{
			this.setters.Add(setter);
		}

		public void RemoveCallback(Setter setter)
		{
			// Removal goes by Identifier, so every registered setter with the same id is removed,
			// not just this instance.
			int id = setter.Identifier;

			this.setters.RemoveAll(vs => vs.Identifier == id);
		}

		#region Variables

		/// <summary>
		/// Example: origin (1, 2) with layers (0, 1) and (2, 0) gives (3, 3). If no setter returns
		/// true, the value is applied nowhere, but the update event still fires.
		/// </summary>
		public void SetPosition()
		{
			Vector2 val = this.positionInit;

			foreach(Container<Vector2> v in this.positions.Values) val += v.value;

			foreach(Setter setter in setters)
			{
				if(setter.SetPosition(val)) break;
			}

			this.InvokeUpdateEvent();
		}

		public void SetScale()
		{
			Vector2 val = this.scaleInit;
			
			// Per-axis product: origin (1, 1) with layers (2, 1) and (1, 3) gives (2, 3).
			foreach(Container<Vector2> v in this.scales.Values) val = Vector2.Scale(val, v.value);
			
			foreach(Setter setter in setters)
			{
				if(setter.SetScale(val)) break;
			}
			
			this.InvokeUpdateEvent();
		}
		

		public void SetRotate()
		{
			Vector3 val = this.rotateInit;

			foreach(Container<Vector3> v in this.rotates.Values) val += v.value;

			foreach(Setter setter in setters)
			{
				if(setter.SetRotate(val)) break;
			}

			this.InvokeUpdateEvent();
		}

		public void SetColor()
		{
			Color val = this.colorInit;

			// The colour product is per channel, so a white origin with a layer of alpha 0.5
			// yields alpha 0.5 and unchanged RGB.
			foreach(Container<Color> c in this.colors.Values) val *= c.value;

			foreach(Setter setter in setters)
			{
				if(setter.SetColor(val)) break;
			}

			this.InvokeUpdateEvent();
		}

		public void SetIndex()
		{
			foreach(Setter setter in setters)
			{
				if(setter.SetIndex(this.index)) break;
			}

			this.InvokeUpdateEvent();
		}

		/// <summary>
		/// Every Set call fires the update event, so each Refresh notifies the setters five times.
		/// </summary>
		public void Refresh()
		{
			SetPosition();
			SetScale();
			SetRotate();
			SetColor();
			SetIndex();
		}
		#endregion

		#region Container

		public Action<Vector2> AddPosition(string name, out Vector2 value)
		{
			name = name ?? DefaultName;

			Container<Vector2> cont = null;

			// Re-adding a name keeps its current value but swaps in a new container. A closure
			// handed out earlier for that name then writes to the removed container, which no
			// longer counts toward the result.
			if(this.positions.TryGetValue(name, out cont))
			{
				value = cont.value;
				this.positions.Remove(name);
			}
			else
			{
				value = Vector2.zero;
			}

			cont = new Container<Vector2>();
			cont.value = value;

			this.positions.Add(name, cont);

			return val => { cont.value = val; this.SetPosition(); };
		}
		
		public Action<Vector2> AddScale(string name, out Vector2 value)
		{
			name = name ?? DefaultName;
			
			Container<Vector2> cont = null;
			
			if(this.scales.TryGetValue(name, out cont))
			{
				value = cont.value;
				this.scales.Remove(name);
			}
			else
			{
				value = Vector2.one;
			}
			
			cont = new Container<Vector2>();
			cont.value = value;
			
			this.scales.Add(name, cont);
			
			return val => { cont.value = val; this.SetScale(); };
		}
		
		public Action<Vector3> AddRotate(string name, out Vector3 value)
		{
			name = name ?? DefaultName;

			Container<Vector3> cont = null;
			
			if(this.rotates.TryGetValue(name, out cont))
			{
				value = cont.value;
				this.rotates.Remove(name);
			}
			else
			{
				value = Vector3.zero;
			}
			
			cont = new Container<Vector3>();
			cont.value = value;
			
			this.rotates.Add(name, cont);
			
			return val => { cont.value = val; this.SetRotate(); };
		}
		
		public Action<Color> AddBlend(string name, out Color value)
		{
			name = name ?? DefaultName;
			
			Container<Color> cont = null;
			
			if(this.colors.TryGetValue(name, out cont))
			{
				value = cont.value;
				this.colors.Remove(name);
			}
			else
			{
				value = Color.white;
			}
			
			cont = new Container<Color>();
			cont.value = value;
			
			this.colors.Add(name, cont);
			
			return val => { cont.value = val; this.SetColor(); };
		}

		public Action<float> AddAlpha(string name, out float value)
		{
			name = name ?? DefaultName;
			
			// Alpha layers share the colour dictionary with blend layers, so an alpha layer and a
			// blend layer under the same name occupy one slot.
			Container<Color> cont = null;
			
			if(this.colors.TryGetValue(name, out cont))
			{
				value = cont.value.a;
				this.colors.Remove(name);
			}
			else
			{
				value = 1f;
			}
			
			// Only the old alpha carries over: the new layer is white with that alpha, so RGB from
			// an earlier blend under this name no longer applies.
			cont = new Container<Color>();
			
			Color c = Color.white;
			c.a = value;
			cont.value = c;
			
			this.colors.Add(name, cont);
			
			// Writing only the alpha works because value is a field of a class instance reached
			// through the closure.
			return val => { cont.value.a = val; this.SetColor(); };
		}
		#endregion

		public void InvokeUpdateEvent()
		{
			foreach(Setter setter in setters)
			{
				setter.OnVariablesUpdate();
			}
		}
	}
}
