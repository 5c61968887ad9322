/*
 * Runs the element's single child as an XSystem expression over the global state and the record's
 * LocalValues. A named condition expression can guard it. Forward saves LocalValues as XML just
 * before the expression runs, and Backward reloads that copy.
 */
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Class;
using Bravonex.Record;
using Bravonex.Lib.Xkomachi;

namespace Bravonex.XML.Scenario
{
	public class Eval : XContentBase
	{
		XElement content;
		string conditionKey;

		public Eval(XElement e) : base(e)
		{
			// SingleOrDefault gives null when there is no child and throws when there is more than
			// one, so an eval holds at most one expression.
			content = e.Elements().SingleOrDefault();
			conditionKey = e.AttributeStrictString("if");
		}

		public override IStepContent CreateStep(NovelManager manager, ConstantValueTable table)
		{
			return new StepContent(this, manager, table);
		}

		public override bool CullReserve()
		{
			return true;
		}

		public class StepContent : StepContentBase, ITextStepContent
		{
			Eval eval;
			NovelManager manager;
			ConstantValueTable table;

			XElement prevValues;
			
			public StepContent(Eval eval, NovelManager manager, ConstantValueTable table)
			{
				this.eval = eval;
				this.manager = manager;
				this.table = table;
			}




			public override bool Forward(bool onPlaying,  Record.State state)
			{
				XSystem machina = new XSystem(manager.GlobalState, state.LocalValues);
				Token token = null;
				if(eval.content != null) {
					token = machina.Parse(eval.content);
				}

				Evaluate<bool> condition = null;
				if (eval.conditionKey != null) {
					XElement condExp = table.FindExpression(eval.conditionKey);
					if (condExp == null) {
						Debug.LogWarning("No expression key:" + eval.conditionKey + " was found.");
					}
					// A missing key only logs a warning, and condExp is still handed to Parse.
					condition = new VariableBool(machina.Parse(condExp));
				}

				// This is reset on every Forward, so Backward restores nothing when the expression
				// did not run, whether there was no content or the condition was false.
				this.prevValues = null;
				if (token != null) {
					if (condition == null || condition.Eval()) {
						this.prevValues = state.LocalValues.ToXML();
						token.Eval();
					}
				}
				
				return true;
			}

			public override bool Backward(Record.State state)
			{
				if (prevValues != null) {
					state.LocalValues.Load(prevValues);
				}
				return true;
			}

			public override ActionBehaviour CreatePlay(Record.State state)
			{
				return null;
			}
		}
	}
}
