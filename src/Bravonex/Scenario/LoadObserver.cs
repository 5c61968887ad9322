/*
 * Preloads the contents around a content id, reaching a fixed number of word contents ahead of it
 * or behind it. Word ids must be pushed in ascending order because Load binary-searches them.
 */
namespace Bravonex.Scenario
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	using Bravonex.Helper;
	using XML.Scenario;
	
	public class LoadObserver<Type>
		where Type : class, IContent
	{
		private readonly int loadMargin = 3;
		private List<int> wordIds;
		private IStepProcedure<Type> steps;
		private NovelManager manager;
		private Class.ConstantValueTable table;
		
		public LoadObserver(
			IStepProcedure<Type> steps,
			NovelManager manager,
			Class.ConstantValueTable table)
		{
			this.steps = steps;
			this.manager = manager;
			this.table = table;
			this.wordIds = new List<int>();
		}
		
		public void PushWordId(int id)
		{
			wordIds.Add(id);
		}
		
		public void Load(int contentId, bool isForward, bool isPlaying)
		{
			int index = wordIds.BinarySearch(contentId);
			Func<int, int> shortest;
			Func<int, int> fitted;
			IEnumerable<int> outer;
			if(isForward)
			{
				// Example with words [2, 5, 9, 14, 20] and contentId 6: the search misses and
				// yields word 5, three words on is 20, so contents 7 to 20 load.
				shortest = (i) => i < 0 ? ~i - 1 : i;
				fitted = (i) => i + loadMargin < wordIds.Count ? wordIds[i + loadMargin] : steps.Count - 1;
				int fittedId = fitted(shortest(index));
				outer = Enumerable.Range(contentId + 1, Math.Max(fittedId - contentId, 0));
			}
			else
			{
				// Backward from 16, the miss yields word 20, three words back is 5, so contents 15
				// down to 5 load, nearest first.
				shortest = (i) => i < 0 ? ~i : i;
				fitted = (i) => i - loadMargin >= 0 ? wordIds[i - loadMargin] : 0;
				int fittedId = fitted(shortest(index));
				outer = Enumerable.Reverse(Enumerable.Range(fittedId, Math.Max(contentId - fittedId, 0)));
			}
			foreach(var i in outer)
				steps.Item(i).Content.Load(isForward, isPlaying, manager, table);
		}
	}
}
