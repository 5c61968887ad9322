/*
 * Calls the manager's OnAutoSave with a target and a caption when stepped forward. Backward undoes
 * nothing and no behaviour plays.
 */
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
	public class Save : XContentBase
	{
		string target;
		string caption;

		public Save(XElement e) : base(e)
		{
			target = e.AttributeString("target");
			// The caption defaults to an empty string, but target has no default.
			caption = e.AttributeString("caption", string.Empty);
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this, manager);
		}

		public override bool CullReserve()
		{
			return true;
		}

		public class StepContent : StepContentBase, ITextStepContent
		{
			Save save;
			NovelManager manager;

			public StepContent(Save save, NovelManager manager)
			{
				this.save = save;
				this.manager = manager;
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				// The save is skipped when target is null, and it runs whether or not onPlaying is
				// set.
				if (save.target != null) {
					manager.OnAutoSave.Call(save.target, save.caption);
				}
				return true;
			}
			public override bool Backward(Record.State state)
			{
				return true;
			}
			public override ActionBehaviour CreatePlay(Record.State state)
			{
				return null;
			}
		}
	}
}
