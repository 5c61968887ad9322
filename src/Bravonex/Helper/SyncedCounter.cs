using System;

namespace Bravonex.Helper
{
	/// <summary>
	/// A counter that waits: it is not ready, and neither updates nor skips, until every member
	/// added through Sync has been called. Everything else is the inner counter's, a plain
	/// UpdateCounter unless one is given.
	/// </summary>
	public class SyncedCounter : IEventCounter
	{
		private Synchronize sync;
		private IEventCounter counter;

		public SyncedCounter() : this(new UpdateCounter())
		{
		}

		public SyncedCounter(IEventCounter counter)
		{
			this.sync    = new Synchronize();
			this.counter = counter;
		}

		public Synchronize.Members Sync()
		{
			return this.sync.Start();
		}

		public float Counter
		{
			get { return this.counter.Counter; }
			set { this.counter.Counter = value; }
		}

		public float Duration
		{
			get { return this.counter.Duration; }
			set { this.counter.Duration = value; }
		}

		public Func<float, float> Easing
		{
			set { this.counter.Easing = value; }
		}

		public Action<float> CallUpdate
		{
			get { return this.counter.CallUpdate; }
			set { this.counter.CallUpdate = value; }
		}

		public Action CallFront { set { this.counter.CallFront = value; } }
		public Action CallBack  { set { this.counter.CallBack = value; } }

		public bool HasStarted { get { return this.counter.HasStarted; } }
		public bool HasEnded   { get { return this.counter.HasEnded; } }
		public bool IsReady    { get { return this.sync.Status && this.counter.IsReady; } }

		public void AddCallFront(Action action)
		{
			this.counter.AddCallFront(action);
		}

		public void AddCallBack(Action action)
		{
			this.counter.AddCallBack(action);
		}

		public void AddOnReady(Action action)
		{
			this.sync.AddCallback(() => this.counter.AddOnReady(action));
		}

		public void Update()
		{
			if(this.IsReady) this.counter.Update();
		}

		public void Skip()
		{
			this.AddOnReady(this.counter.Skip);
		}
	}
}
