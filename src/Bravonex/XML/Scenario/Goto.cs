/*
 * Switches the main thread to another scenario script, named by target, when an optional condition
 * expression is true. Reserve preloads the target script to a given nesting depth. At play time
 * CreatePlay checks the condition, stores the current position as the thread's Terminal and then
 * hands the thread the target parser. Forward and Backward leave record state untouched.
 */
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.Lib.Xkomachi;

namespace Bravonex.XML.Scenario
{
	public class Goto : XContentBase
	{
		string scriptId;
		string conditionKey;
		public string ScriptId {
			get {
				return scriptId;
			}
		}


		public Goto(XElement e) : base(e)
		{
			scriptId = e.AttributeNNStrictString("target");
			conditionKey = e.AttributeStrictString("condition");
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this, manager, table);
		}

		public override void Reserve(int nest, NovelManager manager, ConstantValueTable table)
		{
			// The target is loaded with nest - 1; at nest 0 nothing is loaded.
			if (nest >= 1) {
				ScriptParser parser = table.FindScenarioScript(scriptId, manager);
				parser.Load(nest - 1, null);
			}
		}


		public class StepContent : StepContentBase, ITextStepContent
		{
			Goto gt;
			NovelManager manager;
			ConstantValueTable table;
			
			public StepContent(Goto gt, NovelManager manager, ConstantValueTable table)
			{
				this.gt = gt;
				this.manager = manager;
				this.table = table;
			}


			public override bool Forward(bool onPlaying,  Record.State state)
			{
				return true;
			}

			public override bool Backward(Record.State state)
			{
				return true;
			}


			public bool DoJump(Record.State state)
			{
				// With no condition the jump always happens, and a condition key with no
				// expression also jumps after a warning.
				if (gt.conditionKey == null) {
					return true;
				}

				XElement condExp = table.FindExpression(gt.conditionKey);
				if (condExp == null) {
					UnityEngine.Debug.LogWarning("No expression key:" + gt.conditionKey + " was found.");
					return true;
				}
				XSystem machina = new XSystem(manager.GlobalState, state.LocalValues);
				Token token = machina.Parse(condExp);
				VariableBool eval = new VariableBool(token);
				return eval.Eval();
			}


			public override ActionBehaviour CreatePlay(Record.State state)
			{
				if (!DoJump(state)) {
					return null;
				}
				ScriptParser parser = table.FindScenarioScript(gt.scriptId, manager);
				BravonexMainThread mt = manager.MainThread;
				// Terminal takes the scenario id and script id from mt.Script before SetScenario
				// replaces it, so these two lines must stay in this order.
				mt.Terminal = new Point(mt.Script.Scenario.Id, mt.Script.Id, gt.ContentId);
				mt.SetScenario(parser);
				return null;
			}
		}
	}
}
