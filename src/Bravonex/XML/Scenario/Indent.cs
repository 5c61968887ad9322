/*
 * Turns an indent element into a span whose child messages are wrapped in one IndentOpenMessage
 * and one IndentCloseMessage. Everything else, including text joining and step moves, is inherited
 * from Span.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Helper;
using Class = Bravonex.Class;

namespace Bravonex.XML.Scenario {
	public class Indent : Span {
		public Indent(XElement e) : base(e) {
		}

		public override Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new IndentStepContent(this, manager, table);
		}

		public new class IndentStepContent : Span.SpanStepContent{
			public IndentStepContent(Indent content, NovelManager manager, Class.ConstantValueTable table) : base(content, manager, table){ }
			
			public override IEnumerable<Class.IMessageComponentArray> SpanMessage(Class.WordParams param) {
				yield return new Class.IndentOpenMessage();
				foreach (var message in base.SpanMessage(param)) {
					yield return message;
				}
				// Emitted even when the span has no children, so an empty indent still gives an
				// open and close pair.
				yield return new Class.IndentCloseMessage();
			}
		}
	}
}
