/*
 * Plays contents one at a time on demand. ToNext starts a play for the next content if needed,
 * updates it and skips it to completion, while automatic Skip is rejected.
 */
using System;

namespace Bravonex.Scenario
{
	using Helper;
	using XML.Scenario;
	
	class IterativeStepPlay : NonStepPlay
	{
		public IterativeStepPlay(IStepProcedure<IContent> step) : base(step) {}
		
		protected override ActionBehaviour GetPlay()
		{
			return step.GetPlay(false);
		}
		
		public override void Skip()
		{
			throw new InvalidOperationException();
		}
		
		public void ToNext()
		{
			if(Freezed || interrupted)
				return;
			if(step.RecordIndex < step.Count)
			{
				if(play == null)
					AssignPlayAndSetCallback();
				if(play != null)
				{
					play.Update();
					// Checked again because Update can leave play null.
					if(play != null)
						play.Skip();
				}
				
				proceeded = true;
			}
			CheckIfAllContentsCalled();
		}
	}
}
