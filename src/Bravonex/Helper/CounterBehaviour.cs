/*
 * Combines counters into larger counters. The sequential form runs its children one at a time in
 * the order given. The parallel form updates every unfinished child each frame. The repeat form
 * replays one inner counter across a longer time span, and the simultaneous form also pushes its
 * time, duration and easing down to its children. Composites join their children's end and ready
 * callbacks through Synchronize, HasEnded and IsReady report those joins, and Skip waits until the
 * composite is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex.Helper
{
	public class CancelableUpdateCounter : UpdateCounter
	{
		public override void Skip()
		{
			// Skipping a counter that has not started swaps in empty front and back actions before
			// firing them, so it completes without running the handlers registered on it. A
			// started counter skips as usual, and an ended one is left alone.
			if(!this.HasEnded)
			{
				if(!this.HasStarted)
				{
					this.callFront.Action = () => {};
					this.callFront.Call(); 
			
					this.callBack.Action = () => {};
					this.callBack.Call();
				}
				else
				{
					base.Skip();
				}
			}
		}
	}

	public class ContinuousCounter : ActionBehaviour, SyncActionBehaviour
	{
		private SortedDictionary<uint, ActionBehaviour> counters;

		private Synchronize callback;
		private Synchronize onReady;

		private bool clear;

		public IEnumerable<ActionBehaviour> Counters
		{
			set
			{
				// Keys start at 1, so the 0 that FirstOrDefault returns can mean that no later
				// counter exists.
				uint sequence = 1;

				this.counters = new SortedDictionary<uint, ActionBehaviour>();

				using(Synchronize.Members callback = this.callback.Start())
				using(Synchronize.Members onReady  = this.onReady.Start())
				{
					foreach(ActionBehaviour cb in value)
					{
						uint index = sequence++;

						counters.Add(index, cb);
						
						if(cb is SyncActionBehaviour)
						{
							(cb as SyncActionBehaviour).AddOnReady(onReady.Add());
						}

						// When a child ends, it is removed and clear is set, so Update can move to
						// the next child within the same frame.
						cb.AddCallBack(() => { this.clear = true; counters.Remove(index); });
						cb.AddCallBack(callback.Add());

						if(cb is IEventCounter)
						{
							IEventCounter counter = cb as IEventCounter;

							cb.AddCallBack(() => {
								if(!this.callback.Status)
								{
									// Carries the overshoot forward: a child ending at Counter
									// 1.05 with Duration 1.0 starts the next event counter at
									// 0.05. The Status check skips this once the whole sequence
									// has ended.
									uint nextIndex = counters.Keys.FirstOrDefault(i => i > index);

									if(nextIndex != 0u)
									{
										var next = this.counters[nextIndex];

										if(next is IEventCounter)
										{
											(next as IEventCounter).Counter = counter.Counter - counter.Duration;
										}
									}
								}
							});
						}
					}
				}
			}
		}

		public ContinuousCounter()
		{
			this.callback = new Synchronize();
			this.onReady  = new Synchronize();
		}

		public void AddCallBack(Action action)
		{
			this.callback.AddCallback(action);
		}

		public void AddOnReady(Action action)
		{
			this.onReady.AddCallback(action);
		}

		public bool HasEnded
		{
			get { return this.callback.Status; }
		}

		public bool IsReady
		{
			get { return this.onReady.Status; }
		}

		public void Skip()
		{
			this.AddOnReady(() => { 
				// The list is copied first because each child's Skip can end that child and remove
				// it from the dictionary while the loop is running.
				var items = counters.Values.ToList();

				foreach(var counter in items)
				{
					counter.Skip();
				}
			});
		}

		public void Update()
		{
			if(!this.IsReady) return;

			// Only the first remaining child is updated. The loop continues only if that child
			// ended, so when A ends in this frame, B also gets its update at once.
			while(counters.Count > 0)
			{
				this.clear = false;

				counters.First().Value.Update();

				if(!clear) break;
			}
		}
	}
	
	public class MultiCounter : ActionBehaviour, SyncActionBehaviour
	{
		private List<ActionBehaviour> counters;
		
		private Synchronize callback;
		private Synchronize onReady;

		public IEnumerable<ActionBehaviour> Counters
		{
			set
			{
				using(Synchronize.Members callback = this.callback.Start())
				using(Synchronize.Members onReady  = this.onReady.Start())
				{
					// Null entries are dropped. Children that are not synchronised join only the
					// end join, not readiness.
					foreach(ActionBehaviour cb in value.Where(a => a != null))
					{
						counters.Add(cb);

						if(cb is SyncActionBehaviour)
						{
							(cb as SyncActionBehaviour).AddOnReady(onReady.Add());
						}

						cb.AddCallBack(callback.Add());
					}
				}
			}
		}

		public MultiCounter() 
		{
			this.counters = new List<ActionBehaviour>();
			
			this.callback = new Synchronize();
			this.onReady  = new Synchronize();
		}

		public void AddCallBack(Action action)
		{
			this.callback.AddCallback(action);
		}

		public void AddOnReady(Action action)
		{
			this.onReady.AddCallback(action);
		}

		public bool HasEnded
		{
			get { return this.callback.Status; }
		}

		public bool IsReady
		{
			get { return this.onReady.Status; }
		}

		public void Skip()
		{
			this.AddOnReady(() => {
				foreach(ActionBehaviour counter in counters)
				{
					counter.Skip();
				}
			});
		}

		public void Update()
		{
			if(this.IsReady)
			{
				foreach(ActionBehaviour counter in counters.Where(c => !c.HasEnded))
				{
					counter.Update();
				}
			}
		}
	}
	
	public class RepeatCounter : ActionBehaviour, SyncActionBehaviour, ICounter
	{
		
		/// <summary>
		/// Number of inner repetitions already completed.
		/// </summary>
		private int count;
		private UpdateCounter counter;
		
		private float     current;
		private float     duration;
		
		private Callback  callFront;
		private Callback  callBack;

		public RepeatCounter(UpdateCounter counter)
		{
			this.counter = counter;
			this.count   = 0;
			this.current = 0;
			this.duration    = 0f;

			this.callFront = new Callback();
			this.callBack  = new Callback();
		}

		public bool IsReady
		{
			get { return true; }
		}
		public bool HasEnded
		{
			get { return this.callBack.Status; }
		}

		public float Counter
		{
			get { return this.current; }
			set { this.current = value; }
		}

		public float Duration
		{
			get { return this.duration; }
			set { this.duration = value; }
		}

		public Func<float, float> Easing
		{
			set { }
		}

		public void AddOnReady(Action action)
		{
			// This counter is always ready, so the action runs at once.
			action.Call();
		}

		public void AddCallBack(Action action)
		{
			this.callBack.AddAction(action);
		}

		private void OnEnd()
		{
			// The inner counter is skipped first so it completes before the end handlers run.
			this.counter.Skip();
			this.callBack.Call();
		}

		public void Update()
		{
			// Time starts at 0, so the first Update only advances the clock; the front fires from the
			// second frame on.
			if(this.current >= this.duration)
			{
				this.OnEnd();
			}
			else if(this.current > 0f)
			{
				this.callFront.Call();

				// Crossing a repetition boundary first drives the inner counter to its full
				// duration at progress 1, and ClearStatus then lets it fire again. Example: with
				// inner Duration 2 and current 4.1 at count 1, the repetition ends, count becomes
				// 2, and the inner counter gets Counter 0.1 and progress 0.05.
				if(this.current >= (this.count + 1) * counter.Duration)
				{
					this.counter.Counter = this.counter.Duration;
					this.counter.Call(1f);

					this.count++;

					this.counter.ClearStatus();
				}

				this.counter.Counter = this.current - this.count * counter.Duration;
				this.counter.Call((this.current / counter.Duration) - this.count);
			}

			this.current += Time.deltaTime;
		}

		public void Skip()
		{
			this.OnEnd();
		}
	}

	public class SimultaneousCounter : ActionBehaviour, SyncActionBehaviour, ICounter
	{
		private List<ICounter> counters;
		
		private Synchronize callback;
		private Synchronize onReady;

		private float count;
		private float duration;
		

		public IEnumerable<ICounter> Counters
		{
			set
			{
				using(Synchronize.Members callback = this.callback.Start())
				using(Synchronize.Members onReady  = this.onReady.Start())
				{
					foreach(ICounter cb in value.Where(a => a != null))
					{
						counters.Add(cb);

						// Every child joins both the ready join and the end join, unlike the
						// sequential and parallel forms, where only synchronised children affect
						// readiness.
						cb.AddOnReady(onReady.Add());

						cb.AddCallBack(callback.Add());
					}
				}
			}
		}

		public SimultaneousCounter() 
		{
			this.counters = new List<ICounter>();
			
			this.callback = new Synchronize();
			this.onReady  = new Synchronize();
		}

		public void AddCallBack(Action action)
		{
			this.callback.AddCallback(action);
		}

		public void AddOnReady(Action action)
		{
			this.onReady.AddCallback(action);
		}

		public bool HasEnded
		{
			get { return this.callback.Status; }
		}

		public bool IsReady
		{
			get { return this.onReady.Status; }
		}

		public void Skip()
		{
			this.AddOnReady(() => {
				foreach(ActionBehaviour counter in counters)
				{
					counter.Skip();
				}
			});
		}

		/// <summary>
		/// The value is pushed only to the children present now, so set Counters before Counter,
		/// Duration or Easing; children added later keep their own values.
		/// </summary>
		public float Counter
		{
			get { return this.count; }
			set { 
				count = value;

				foreach(ICounter counter in counters)
				{
					counter.Counter = count;
				}
			}
		}

		public float Duration
		{
			get { return this.duration; }
			set {
				duration = value;

				foreach(ICounter counter in counters)
				{
					counter.Duration = duration;
				}
			}
		}

		public Func<float, float> Easing
		{
			set {
				foreach(ICounter counter in counters)
				{
					counter.Easing = value;
				}
			}
		}

		public void Update()
		{
			if(this.IsReady)
			{
				foreach(ICounter counter in counters.Where(c => !c.HasEnded))
				{
					counter.Update();
				}
			}
		}
	}

}
