/*
 * Turns an img element into an inline image piece. Reserve and Load look the key up in the
 * constant table and go through ImageFactory. The step builds an ImageMessage at the current word
 * position and gives the alt text as its Text, so the alt text is joined into the enclosing span's
 * text.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario {
	public class Img : XAssetContent, XWordComponent {
		string key;
		string alt;
		float width;
		float height;
		public Img(XElement e) {
			key = e.AttributeNNStrictString("key");
			alt = e.AttributeString("alt", string.Empty);
			// Read as ints and stored as floats, so a fractional size in the XML cannot be
			// expressed.
			width = e.AttributeInt("width");
			height = e.AttributeInt("height");
		}

		public Bravonex.Scenario.ITextStepContent CreateWordStep(NovelManager manager, Class.ConstantValueTable table) {
			return new StepContent(this, manager, table);
		}

		public void Reserve(int nest, NovelManager manager, Class.ConstantValueTable table) {
			var xelem = table.FindImage(key);
			var image = ObjectModel.ImageFactory.Create(xelem, manager);
			// A key the factory cannot turn into an image is skipped here without an error.
			if (image != null) {
				image.Reserve();
			}
		}

		public bool CullReserve() {return false; }
		
		public void Load(bool isForward, bool isPlaying, NovelManager manager, Class.ConstantValueTable table) {
			// Skips loading when not playing. Reserve is the only preparation in that case.
			if (!isPlaying) return;
			var xelem = table.FindImage(key);
			var image = ObjectModel.ImageFactory.Create(xelem, manager);
			if (image == null) return;
			image.Load();
		}

		public class StepContent : Bravonex.Scenario.ITextStepContent {
			Img img;
			NovelManager manager;
			Class.ConstantValueTable table;
			public StepContent(Img img, NovelManager manager, Class.ConstantValueTable table) {
				this.img = img;
				this.manager = manager;
				this.table = table;
			}

			public string Speaker { get { return null; } }
			public string Text { get { return img.alt; } }

			public bool ForwardWrapper(bool onPlaying, Record.State state) {
				return true;
			}
			
			public bool BackwardWrapper(Record.State state) {
				return true;
			}

			public IEnumerable<Class.IMessageComponentArray> Message(Class.WordParams parent) {
				// The image is looked up and created again each time Message is enumerated, not
				// when the step is built.
				var xelem = table.FindImage(img.key);
				var image = ObjectModel.ImageFactory.Create(xelem, manager);
				yield return new Class.ImageMessage(image, img.width, img.height, parent.Position);
			}
		}
	}
}
