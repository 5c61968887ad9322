/*
 * Maps keys to single XML expression elements read from "expression" children of a root element.
 */
using System.Linq;
using System.Collections.Generic;

using System.Xml.Linq;

namespace Bravonex.Class {
	public class ExpressionTable {
		private Dictionary<string, XElement> expressions;
		public ExpressionTable() {
			expressions = new Dictionary<string, XElement>();
		}
		public void Parse(XElement root) {
			var pairs = root.Elements("expression").Select(e => {
				// Single throws unless the expression element has exactly one child element.
				return new { Key = e.AttributeNNString("key"), Element = e.Elements().Single() };
			});
			foreach(var pair in pairs) {
				// Indexer assignment means a repeated key replaces the earlier entry instead of
				// throwing.
				expressions[pair.Key] = pair.Element;
			}
		}
		public XElement FindExpression(string key) {
			if(key == null) {
				throw new System.Exception("Key must not be null on fetching expression.");
			}
			XElement expression;
			expressions.TryGetValue(key, out expression);
			return expression;
		}
	}
}
