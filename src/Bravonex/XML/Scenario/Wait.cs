/*
 * Pauses playback for a duration. Forward evaluates the duration in milliseconds into seconds, and
 * CreatePlay returns an UpdateCounter of that length. Record state is not changed.
 */
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;

namespace Bravonex.XML.Scenario
{
	public class Wait : XComponentBase
	{
		Evaluate<float> duration;

		public Wait(XElement e) : base(e)
		{
			duration = new EvaluateFloat(e.AttributeString("duration"));
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this);
		}

		/// <summary>
		/// Hands out the same step wherever an ITextStepContent is wanted.
		/// </summary>
		public ITextStepContent CreateWordStep(NovelManager manager, ConstantValueTable table)
		{
			return CreateStep(manager, table);
		}

		public override bool CullReserve()
		{
			return true;
		}

		public class StepContent : StepContentBase, ITextStepContent
		{
			Wait wait;
			float duration;

			public StepContent(Wait wait)
			{
				this.wait = wait;
			}


			public override bool Forward(bool onPlaying, Record.State state)
			{
				// CreatePlay uses the value computed by the latest Forward, so Forward must run
				// first; 250 becomes 0.25f seconds.
				duration = wait.duration.Eval() * 0.001f;
				return true;
			}
			public override bool Backward(Record.State state)
			{
				return true;
			}
			public override ActionBehaviour CreatePlay(Record.State state)
			{
				return new UpdateCounter(){ Duration = duration };
			}
		}
	}
}
