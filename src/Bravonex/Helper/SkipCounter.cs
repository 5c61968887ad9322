using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravonex.Helper
{
	/// <summary>
	/// Holds plays that are made only when skipped: Skip creates them all and skips each one, and
	/// the counter ends when every one of them has ended.
	/// </summary>
	public class SkipCounter : ActionBehaviour
	{
		private List<Func<IEnumerable<ActionBehaviour>>> creators;
		private List<ActionBehaviour> plays;
		private Synchronize callback;

		public SkipCounter()
		{
			this.creators = new List<Func<IEnumerable<ActionBehaviour>>>();
			this.plays    = new List<ActionBehaviour>();
			this.callback = new Synchronize();
		}

		public void Add(Func<IEnumerable<ActionBehaviour>> creator)
		{
			this.creators.Add(creator);
		}

		public void AddCallBack(Action action)
		{
			this.callback.AddCallback(action);
		}

		public bool HasEnded
		{
			get { return this.callback.Status; }
		}

		/// <summary>
		/// Plays still waiting for something after their skip keep getting updated.
		/// </summary>
		public void Update()
		{
			foreach(ActionBehaviour play in this.plays.Where(p => !p.HasEnded).ToList())
			{
				play.Update();
			}
		}

		public void Skip()
		{
			using(Synchronize.Members members = this.callback.Start())
			{
				// Content without a play gives null, which is left out.
				foreach(ActionBehaviour play in this.creators.SelectMany(c => c()).Where(p => p != null).ToList())
				{
					this.plays.Add(play);
					play.AddCallBack(members.Add());
					play.Skip();
				}
			}
			this.creators.Clear();
		}
	}
}
