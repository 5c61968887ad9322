using System;
using System.Collections;
using System.Collections.Concurrent;
using UnityEngine;

namespace Bravonex.Lib.Thread
{
	/// <summary>
	/// Work for one worker thread and work for the main thread. Each side runs its work in the order
	/// it was added; the main-thread side runs each frame through BravonexThreadTrigger.
	/// </summary>
	public class MainThreadQueue
	{
		static readonly MainThreadQueue instance = new MainThreadQueue();

		public static MainThreadQueue Instance { get { return instance; } }

		BlockingCollection<Action> subThread = new BlockingCollection<Action>();
		ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
		ConcurrentQueue<IEnumerator> coroutines = new ConcurrentQueue<IEnumerator>();

		MainThreadQueue()
		{
			var worker = new System.Threading.Thread(() =>
			{
				foreach (var action in subThread.GetConsumingEnumerable())
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						AddToMainThread(() => Debug.LogException(e));
					}
				}
			});
			worker.IsBackground = true;
			worker.Start();
		}

		public void AddToSubThread(Action action)
		{
			subThread.Add(action);
		}

		public void AddToMainThread(Action action)
		{
			mainThread.Enqueue(action);
		}

		public void AddCoroutine(IEnumerator routine)
		{
			coroutines.Enqueue(routine);
		}

		/// <summary>
		/// Runs the main-thread work queued so far, and starts the queued coroutines on the host.
		/// </summary>
		public void Update(MonoBehaviour host)
		{
			Action action;
			while (mainThread.TryDequeue(out action))
			{
				action();
			}

			IEnumerator routine;
			while (coroutines.TryDequeue(out routine))
			{
				host.StartCoroutine(routine);
			}
		}
	}
}
