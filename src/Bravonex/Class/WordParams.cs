/*
 * Resolves the text style, character set and position for a run of text. Each can be given by name
 * or inherited from a parent.
 */
namespace Bravonex.Class {
	public struct WordParams {
		/// <summary>
		/// Each field is resolved on its own: a given name is looked up in the table, otherwise the
		/// parent's value is used, otherwise null. The table must be non-null whenever any name is
		/// passed.
		/// </summary>
		public WordParams(WordParams? parent = null, ConstantValueTable table = null, string style = null, string charset = null, string position = null) {
			if(style != null) {
				// A name the table does not know gives null rather than the parent's value. For
				// example, style "x" with no such entry yields null even if the parent has a
				// style.
				this.style = table.FindTextStyle(style);
			} else if(parent != null) {
				this.style = parent.Value.style;
			} else { this.style = null; }
			if(charset != null) {
				this.charset = table.FindCharStyle(charset);
			} else if(parent != null) {
				this.charset = parent.Value.charset;
			} else { this.charset = null; }
			if(position != null) {
				this.position = table.FindTextPosition(position);
			} else if(parent != null) {
				this.position = parent.Value.position;
			} else { this.position = null; }
		}

		private ITextStyle style;
		public ITextStyle Style { get { return style; } }

		private ICharacterStyle charset;
		public ICharacterStyle Charset { get { return charset; } }

		private ITextPosition position;
		public ITextPosition Position { get { return position; } }
	}
}
