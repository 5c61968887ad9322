/*
 * Turns a speaker element into a span whose children's text becomes the speaker name instead of
 * text. Because its Text is null, an enclosing span adds nothing from it to its text and takes the
 * name as its own speaker.
 */
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Asset;
using Bravonex.Helper;
using Class = Bravonex.Class;

namespace Bravonex.XML.Scenario {
	public class Speaker : SpanBase, XAssetContent, XWordComponent {
		public Speaker(XElement e) : base(e) {}

		public Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new MyStepContent(this, manager, table);
		}

		bool XAssetContent.CullReserve() { return CullReserve(); }
		
		void XAssetContent.Load(bool isForward, bool isPlaying, NovelManager manager, Class.ConstantValueTable table) { Load(isForward, isPlaying, manager, table); }

		public class MyStepContent : SpanBase.StepContent, Bravonex.Scenario.ITextStepContent {
			string speaker;
			public MyStepContent(Speaker content, NovelManager manager, Class.ConstantValueTable table) : base(content, manager, table) {
				// Aggregate has no seed here, so at least one child must have non-null text. With
				// none, Aggregate throws InvalidOperationException.
				speaker = Steps.Select(c=>c.Text).Where(s=>s != null).Aggregate((a,b) => a+b);
			}

			public string Speaker { get { return speaker; } }
			public string Text { get { return null; } }

			IEnumerable<Class.IMessageComponentArray> Bravonex.Scenario.ITextStepContent.Message(Class.WordParams parent) {
				return Message(parent);
			}
		}
	}
}
