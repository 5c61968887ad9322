/*
 * Holds the named definitions of a scenario set in a tree of tables: one root table and one child
 * table per script. Only the root parses scripts, and each child is created for one script id with
 * the root's current Resolution copied in. Image, style and expression lookups try the asked table
 * first and then walk up through the parents. Table and script lookups always go to the root. The
 * root also keeps the two most recently used script parsers.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace Bravonex.Class {
	/* Express predefined tables */
	public class ConstantValueTable {
		/// <summary>
		/// Upper bound on cached parsers; once a lookup adds an entry beyond this, the entry with
		/// the oldest stamp is evicted.
		/// </summary>
		private static readonly int parserCacheSize = 2;

		/// <summary>
		/// Counter that is incremented on every parser cache lookup and stored on the entry it
		/// touches, so a higher value means more recently used.
		/// </summary>
		private int cacheCount;
		private struct ParserCache {
			public int lastReferenceAt;
			public XML.Scenario.ScriptParser parser;
		}
		/// <summary>
		/// A null parent marks the root. Only the root allocates scripts, children and
		/// parserCaches, so each method that uses them forwards to the parent first.
		/// </summary>
		private ConstantValueTable parent;
		private ScriptTable scripts;
		private Dictionary<string, ConstantValueTable> children;
		private Dictionary<string, ParserCache> parserCaches;
		private ImageTable images;
		private StyleTable styles;
		private ExpressionTable expressions;

		public ConstantValueTable(ConstantValueTable parent) {
			this.parent = parent;
			if(parent == null) {
				scripts = new ScriptTable();
				children = new Dictionary<string, ConstantValueTable>();
				parserCaches = new Dictionary<string, ParserCache>();
				cacheCount = 0;
			}
			images = new ImageTable();
			styles = new StyleTable();
			expressions = new ExpressionTable();
		}

		public Vector2 Resolution {
			get;
			set;
		}

		/// <summary>
		/// Children copy Resolution when they are created, so Resolution must be set before this
		/// call for their style parsing to use the right screen size. The keys are the script ids
		/// returned by ScriptTable.Parse.
		/// </summary>
		public void ParseScript(XElement e) {
			if(parent != null) {
				throw new Exception("Definition of scenario is forbidden in except index file.");
			}
			var scenarios = scripts.Parse(e);
			foreach(var scenario in scenarios) {
				var table = new ConstantValueTable(this);
				table.Resolution = Resolution;
				this.children.Add(scenario, table);
			}
		}
		public void ParseImage(XElement e) {
			images.Parse(e);
		}
		public void ParseStyle(XElement e) {
			styles.Parse(e, Resolution);
		}
		public void ParseExpression(XElement e) {
			expressions.Parse(e);
		}

		/// <summary>
		/// Always answers from the root, so a child table resolves any script's table the same way
		/// the root does.
		/// </summary>
		private ConstantValueTable FindTable(string key) {
			if(parent != null) {
				return parent.FindTable(key);
			}
			ConstantValueTable table;
			children.TryGetValue(key, out table);
			return table;
		}
		private ScriptTable.Script FindScript(string key) {
			if(parent != null) {
				return parent.FindScript(key);
			}
			return scripts.FindScript(key);
		}

		public XML.Scenario.ScriptParser FindScenarioScript(string key, NovelManager manager) {
			if(parent != null) {
				return parent.FindScenarioScript(key, manager);
			}
			ParserCache cache;
			if(parserCaches.TryGetValue(key, out cache)) {
				// ParserCache is a struct, so the copy with the new stamp must be written back to
				// the dictionary or the stamp is lost.
				cache.lastReferenceAt = ++cacheCount;
				parserCaches[key] = cache;
				return cache.parser;
			}

			var script = FindScript(key);
			var table = FindTable(key);
			// A key with either a script or a table is enough to build a parser.
			if(script == null && table == null) {
				throw new Exception("No such scenario:" + key);
			}

			var parser = new XML.Scenario.ScriptParser(script, table, manager);
			cache = new ParserCache();
			cache.parser = parser;
			cache.lastReferenceAt = ++cacheCount;
			parserCaches.Add(key, cache);

			// Example: A is stamped 1, B is stamped 2, A is looked up again and stamped 3, then C
			// is added with stamp 4. The count is now three, so B (stamp 2) is removed.
			while(parserCaches.Count > parserCacheSize) {
				var lowestReferencedItem = parserCaches
					.OrderBy(pc => pc.Value.lastReferenceAt).First();
				parserCaches.Remove(lowestReferencedItem.Key);
			}

			return parser;
		}

		public XElement FindImage(string key) {
			var val = images.FindImage(key);
			if(val == null && parent != null) {
				return parent.FindImage(key);
			} else {
				return val;
			}
		}
		/// <summary>
		/// Builds the "object:key" form under which ImageTable registers images nested in an object
		/// element.
		/// </summary>
		public XElement FindImage(string key, string objectName) {
			if(objectName == null) {
				return FindImage(key);
			} else {
				return FindImage(objectName + ":" + key);
			}
		}

		public ITextStyle FindTextStyle(string key) {
			var val = styles.FindTextStyle(key);
			if(val == null && parent != null) {
				return parent.FindTextStyle(key);
			} else {
				return val;
			}
		}
		public ICharacterStyle FindCharStyle(string key) {
			var val = styles.FindCharStyle(key);
			if(val == null && parent != null) {
				return parent.FindCharStyle(key);
			} else {
				return val;
			}
		}
		public ITextPosition FindTextPosition(string key) {
			var val = styles.FindTextPosition(key);
			if(val == null && parent != null) {
				return parent.FindTextPosition(key);
			} else {
				return val;
			}
		}
		public IWindowStyle FindWindowStyle(string key) {
			var val = styles.FindWindowStyle(key);
			if(val == null && parent != null) {
				return parent.FindWindowStyle(key);
			} else {
				return val;
			}
		}

		public XElement FindExpression(string key) {
			var val = expressions.FindExpression(key);
			if(val == null && parent != null) {
				return parent.FindExpression(key);
			} else {
				return val;
			}
		}
	}
}
