/*
 * Provides one-shot latches for handlers. The plain latch fires its handlers the first time it is
 * called; the generic latch fires them once with an item and keeps that item. On either latch, a
 * handler added after firing runs at once.
 */
using System;

namespace Bravonex.Helper
{
	public class Callback
	{
		#region Define
		private bool   status;
		private Action action;
		#endregion
		
		public Callback() {}
		public Callback(Action action) { this.action = action; }

		#region Properties
		/// <summary>
		/// Only a change from false to true fires the handlers. Assigning false does nothing, so
		/// Clear is the way to rearm.
		/// </summary>
		public bool   Status { get { return status; } set { if(!status && value) { status = value; action.Call(); } } }
		public Action Action /* none */ { set { action = value; } }
		#endregion

		public void AddAction(Action _action)
		{
			if(!status)
			{
				if(action == null)
				{
					action = _action;
				}
				else if(_action != null)
				{
					action += _action;
				}
			}
			else
			{
				// Once the latch has fired, a new handler runs immediately and is also kept.
				action += _action;
				_action.Call();
			}
		}

		public void Call()
		{
			this.Status = true;
		}

		public void Clear(bool onlyStatus = false)
		{
			status = false;
			if(!onlyStatus) action = null;
		}
	}
	
	public class Callback<Type> where Type : class
	{
		#region Define
		private Type   item;
		private Action<Type> action;
		#endregion
		
		public Callback() {}
		public Callback(Action<Type> action) { this.action = action; }
		
		#region Properties
		public Type         Item   { get { return item; } set { item = value; } }
		public bool         Status { get { return item != null; } }
		public Action<Type> Action /* none */ { set { action = value; } }
		#endregion
		
		public void AddAction(Action<Type> _action)
		{
			if(!Status)
			{
				if(action == null)
				{
					action = _action;
				}
				else if(_action != null)
				{
					action += _action;
				}
			}
			else
			{
				_action.Call(item);
			}
		}
		
		public void Call(Type item)
		{
			Action<Type> action = this.action;

			this.item = item;
			
			action.Call(item);
			// No handlers are kept after Call. With a non-null item stored, later handlers run
			// immediately with that item instead of waiting.
			this.action = null;
		}

		public void Clear()
		{
			item = null;
			action = null;
		}
	}
}
