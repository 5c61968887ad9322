/*
 * Turns a replace element into a text piece whose text is the value manager.GetReplace returns for
 * the key. The lookup happens once, when the step is created.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;
using Class = Bravonex.Class;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Replace : TextBase {
		private string key;

		public Replace(XElement e) {
			key = e.AttributeNNStrictString("key");
		}
		
		public override Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new MyStepContent(this, manager);
		}

		public new class MyStepContent : TextBase.StepContent {
			string str;
			public MyStepContent(Replace rep, NovelManager manager) {
				// The value is looked up at construction, so a later change to the value is not
				// seen by this step.
				str = manager.GetReplace(rep.key);
			}

			public override string Text { get { return str; } }
		}
	}
}
