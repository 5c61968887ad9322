using System;

namespace Bravonex.Helper
{
	/// <summary>
	/// Waits for a set of actions: the callbacks run once every action handed out by Members.Add
	/// has been called and every Members scope has been disposed. Callbacks added after that run at
	/// once.
	/// </summary>
	public class Synchronize
	{
		private int pending;
		private bool status;
		private Action callback;

		public bool Status { get { return status; } }

		public Members Start()
		{
			pending++;
			return new Members(this);
		}

		public void AddCallback(Action action)
		{
			if(status)
			{
				action.Call();
			}
			else
			{
				callback += action;
			}
		}

		private void Done()
		{
			if(--pending == 0)
			{
				status = true;
				Action action = callback;
				callback = null;
				action.Call();
			}
		}

		public class Members : IDisposable
		{
			private Synchronize owner;

			internal Members(Synchronize owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Each returned action counts once, however often it is called.
			/// </summary>
			public Action Add()
			{
				owner.pending++;
				bool called = false;
				return () => {
					if(!called)
					{
						called = true;
						owner.Done();
					}
				};
			}

			public void Dispose()
			{
				owner.Done();
			}
		}
	}
}
