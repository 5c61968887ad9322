/*
 * Turns an XML text node into a plain text piece. Line breaks in the source, together with any
 * indentation after them, are removed, so explicit breaks come from br elements.
 */
using System;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Class = Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Text : TextBase{
		string text;

		public Text(XText text) {
			this.text = text.Value;
		}
		
		public override Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new MyStepContent(this);
		}

		public new class MyStepContent : TextBase.StepContent {
			string text;
			public MyStepContent(Text _text) {
				// Removes each newline and all whitespace after it. For example, "Hello\n
				// world" becomes "Helloworld", and blank lines in between are removed too.
				this.text = Regex.Replace(_text.text, @"\n\s*", string.Empty);
			}

			public override string Text { get { return text; } }
		}
	}
}
