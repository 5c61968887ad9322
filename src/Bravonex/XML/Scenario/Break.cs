/*
 * Turns a br element into a word piece that reserves and loads nothing. Its step ignores forward
 * and back moves and renders as a BreakMessage sized to the current charset's line height.
 */
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario {
	public class Break : XAssetContent, XWordComponent {
		public Break() {}

		public Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new StepContent();
		}

		public void Reserve(int nest, NovelManager manager, Class.ConstantValueTable table) {}
		
		public void Load(bool isForward, bool isPlaying, NovelManager manager, Class.ConstantValueTable table) {}
		
		/// <summary>
		/// Returns true, unlike Img and the span types, which return false.
		/// </summary>
		public bool CullReserve() { return true; }
			
		public void Load(bool isForward, bool isPlaying) {}

		public class StepContent : Bravonex.Scenario.ITextStepContent {
			/// <summary>
			/// The C# literal is a backslash followed by n, not a newline character.
			/// </summary>
			public string Text { get {return "\\n"; } }
			public string Speaker { get { return null; } }

			public bool ForwardWrapper(bool onPlaying, Record.State state) {
				return true;
			}
			
			public bool BackwardWrapper(Record.State state) {
				return true;
			}

			public IEnumerable<Class.IMessageComponentArray> Message(Class.WordParams parent) {
				yield return new Class.BreakMessage(parent.Charset.LineHeight);
			}
		}
	}
}
