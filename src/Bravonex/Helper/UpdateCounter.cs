using System;
using UnityEngine;

namespace Bravonex.Helper
{
	/// <summary>
	/// Frame timer: each Update passes Counter / Duration, shaped by Easing, to CallUpdate and then
	/// adds Time.deltaTime. CallFront runs on the first Update; once Counter reaches Duration the
	/// last update gets 1 and CallBack runs, so a Duration of 0 ends on the first Update.
	/// A plain counter waits for nothing, so it is always ready.
	/// </summary>
	public class UpdateCounter : IEventCounter
	{
		protected Callback callFront;
		protected Callback callBack;

		private float counter;
		private float duration;
		private Func<float, float> easing;

		public UpdateCounter()
		{
			this.callFront = new Callback();
			this.callBack  = new Callback();
			this.easing    = EasingBuilder.Linear();
		}

		public float Counter
		{
			get { return this.counter; }
			set { this.counter = value; }
		}

		public float Duration
		{
			get { return this.duration; }
			set { this.duration = value; }
		}

		public Func<float, float> Easing
		{
			set { this.easing = value; }
		}

		public Action<float> CallUpdate { get; set; }
		public Action CallFront { set { this.callFront.Action = value; } }
		public Action CallBack  { set { this.callBack.Action = value; } }

		public bool HasStarted { get { return this.callFront.Status; } }
		public bool HasEnded   { get { return this.callBack.Status; } }
		public bool IsReady    { get { return true; } }

		public void AddCallFront(Action action)
		{
			this.callFront.AddAction(action);
		}

		public void AddCallBack(Action action)
		{
			this.callBack.AddAction(action);
		}

		public void AddOnReady(Action action)
		{
			action.Call();
		}

		/// <summary>
		/// Runs CallFront if it has not run yet, then CallUpdate with the eased t.
		/// </summary>
		public void Call(float t)
		{
			this.callFront.Call();
			this.CallUpdate.Call(this.easing(t));
		}

		/// <summary>
		/// Lets CallFront and CallBack fire again, as for the next round of a RepeatCounter.
		/// </summary>
		public void ClearStatus()
		{
			this.callFront.Clear(true);
			this.callBack.Clear(true);
		}

		public void Update()
		{
			if(this.HasEnded) return;

			if(this.counter >= this.duration)
			{
				this.Call(1f);
				this.callBack.Call();
			}
			else
			{
				this.Call(this.counter / this.duration);
				this.counter += Time.deltaTime;
			}
		}

		/// <summary>
		/// Jumps to the end: CallFront, the update at 1, then CallBack.
		/// </summary>
		public virtual void Skip()
		{
			if(this.HasEnded) return;

			this.Call(1f);
			this.callBack.Call();
		}
	}
}
