/*
 * Registers image elements by key. Children of an object element are stored under "name:key", and
 * every other child of the root is stored under its own key. A repeated key throws.
 */
using System.Linq;
using System.Collections.Generic;

using System.Xml.Linq;

namespace Bravonex.Class {
	/* Express predefined tables */
	public class ImageTable {
		private Dictionary<string, XElement> images;

		public ImageTable() {
			images = new Dictionary<string, XElement>();
		}

		public void Parse(XElement root) {
			var imageSets =
				from obj in root.Elements("object")
				select new {
					Name = obj.AttributeNNStrictString("name"),
					Images = obj.Elements()
				};
			foreach(var imageSet in imageSets) {
				foreach(var image in imageSet.Images) {
					// Example: an image with key smile inside an object named hero is stored as
					// "hero:smile".
					this.AddImage(image, imageSet.Name, image.AttributeNNString("key"));
				}
			}

			// Object elements are skipped here because their children were registered above.
			var outerImages = root.Elements().Where(e => e.Name != "object");
			foreach(var image in outerImages) {
				this.AddImage(image, image.AttributeNNString("key"));
			}
		}
		public XElement FindImage(string key) {
			if(key == null) {
				throw new System.Exception("Key must not be null on fetching image.");
			}
			XElement image;
			// A missing key yields null, which lets ConstantValueTable fall back to the parent
			// table.
			images.TryGetValue(key, out image);
			return image;
		}

		private void _AddImage(XElement image, string key) {
			if(images.ContainsKey(key)) {
				throw new System.Exception("Key:" + key + " of the image is already defined.");
			}
			images.Add(key, image);
		}
		private void AddImage(XElement image, string name) {
			if(image != null) {
				_AddImage(image, name);
			}
		}
		private void AddImage(XElement image, string objectName, string name) {
			if(image != null) {
				_AddImage(image, objectName + ":" + name);
			}
		}
	}
}
