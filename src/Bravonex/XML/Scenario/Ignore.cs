/*
 * Turns an ignore element into a span whose messages are all marked DisabledSplit. Text, speaker,
 * asset loading and step moves come unchanged from Span.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Class = Bravonex.Class;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Ignore : Span {
		public Ignore(XElement e) : base(e) {
		}

		public override ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new IgnoreStepContent(this, manager, table);
		}

		public new class IgnoreStepContent : Span.SpanStepContent{
			private string text;

			public IgnoreStepContent(Ignore content, NovelManager manager, Class.ConstantValueTable table) : base(content, manager, table){
			}


			/// <summary>
			/// Flags each message from the base span, including the messages from nested children,
			/// before it is passed on.
			/// </summary>
			public override IEnumerable<Class.IMessageComponentArray> SpanMessage(Class.WordParams param) {
				foreach (var message in base.SpanMessage(param)) {
					message.DisabledSplit = true;
					yield return message;
				}
			}
		}
	}
}
