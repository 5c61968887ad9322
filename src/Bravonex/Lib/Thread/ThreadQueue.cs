using System;

namespace Bravonex.Lib.Thread
{
	public static class ThreadQueue
	{
		/// <summary>
		/// Runs the work on the worker thread, then the action it returns on the main thread. The
		/// main-thread queue is first in first out, so that action runs after every Sync the work
		/// made.
		/// </summary>
		public static void Exec(Func<Action> work)
		{
			MainThreadQueue.Instance.AddToSubThread(() =>
			{
				Sync(work());
			});
		}

		/// <summary>
		/// Queues the action for the main thread without waiting for it.
		/// </summary>
		public static void Sync(Action action)
		{
			MainThreadQueue.Instance.AddToMainThread(action);
		}
	}
}
